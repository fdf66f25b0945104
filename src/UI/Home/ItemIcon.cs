/*
 * Displays one furniture item as an icon for either the furniture-change list or the furniture
 * shop. Start hides the tags, hooks pointer click and pointer down through an EventTrigger, and
 * spins the image as a loading indicator. A Setup overload records its owner, loads the item's
 * sprite asynchronously and then shows the tags for that mode; loading the sprite stops the spin.
 * Clicks and presses are forwarded to whichever owner was set, with the furniture-change owner
 * checked first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

namespace UI.Home {
    public class ItemIcon : MonoBehaviour {
        private FurnitureChange furnitureChange;
        private FurnitureShop furnitureShop;

        public int Id;
        public Image image;

        public Transform frameRoot;

        public GameObject tagPlaced;
        public TextMeshProUGUI placedText;

        public GameObject tagPrice;
        public GameObject[] priceRoot;
        public TextMeshProUGUI[] priceText;
        public Image[] priceIcon;
        public Sprite[] priceIconSprite;

        public GameObject tagCategory;
        public TextMeshProUGUI categoryText;

        public TextMeshProUGUI expText;

        private Coroutine coRot;
        // Start is called before the first frame update
        private void Start() {
            tagPlaced.SetActive(false);
            tagPrice.SetActive(false);
            tagCategory.SetActive(false);

            // Reuses an existing EventTrigger if the object has one, and appends both entries to
            // it.
            EventTrigger trigger = GetComponent<EventTrigger>();
            if (trigger == null) {
                trigger = gameObject.AddComponent<EventTrigger>();
            }
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(OnPointerClick);
            trigger.triggers.Add(entry);
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback.AddListener(OnPointerDown);
            trigger.triggers.Add(entry);

            coRot = StartCoroutine(rot());
        }

        private IEnumerator rot() {
            // Random.Range with ints excludes the upper bound, so the start angle is a whole
            // degree from 0 to 359.
            float rz = Random.Range(0, 360);
            while (true) {
                // 300 degrees per second whatever the frame rate; at 60 fps that is 5 degrees per
                // frame.
                rz += 300f * Time.deltaTime;
                image.transform.localRotation = Quaternion.Euler(0, 0, rz);
                yield return null;
            }
        }

        public IEnumerator Setup(FurnitureChange _furnitureChange, int item_id, bool placed = false) {
            // Only the first owner given is kept; later calls with a different owner leave it
            // unchanged.
            if (furnitureChange == null) {
                furnitureChange = _furnitureChange;
            }
            yield return Setup(item_id);

            ActivatePlaceTag(placed);
        }
        public IEnumerator Setup(FurnitureShop _furnitureShop, int item_id, System.Action<int> act = null) {
            if (furnitureShop == null) {
                furnitureShop = _furnitureShop;
            }
            yield return Setup(item_id);

            ActivatePriceTag(true);
            ActivateCategoryTag(true);

            // By this point the base Setup has made Id equal item_id, so the price and category
            // tags above describe the same item as the experience text.
            ItemInfo info = ResourceManager.ItemDatabase.GetInfo(item_id);
            expText.text = info.MansionExp.ToString();

            if (act != null) {
                act(item_id);
            }
        }

        /// <summary>
        /// Finishes only after the sprite load completes and image is assigned; the owner overloads
        /// yield to it, so their tags are set after the sprite.
        /// </summary>
        public IEnumerator Setup(int item_id) {
            string name = ResourceManager.ItemDatabase.GetIconName(item_id);
            ResourceWrapper res = ResourceManager.LoadAssetAsync<Sprite>(name);
            yield return new WaitUntil(() => res.IsDone);

            Sprite spr = res.GetAsset<Sprite>();

            yield return new WaitUntil(() => image != null);
            setId(item_id, spr);
        }

        /// <summary>
        /// Always stops the spin and resets the rotation; the sprite is replaced only when item_id
        /// differs from the current Id, and the return value tells whether it was.
        /// </summary>
        private bool setId(int item_id, Sprite spr) {
            StopCoroutine(coRot);
            image.transform.localRotation = Quaternion.identity;

            if (Id != item_id) {
                Id = item_id;
                image.sprite = spr;
                return true;
            }
            return false;
        }

        public void ActivatePlaceTag(bool active) {
            if (tagPlaced != null) {
                tagPlaced.SetActive(active);
            }
        }

        public void ActivatePurchasedTag(bool active) {
            // The purchased state reuses the placed tag with different text and hides the price;
            // passing false changes nothing.
            if (active) {
                if (tagPlaced != null) {
                    tagPlaced.SetActive(true);
                    placedText.text = ResourceManager.TextDatabase.GetCommonText("DecoPuchased");
                }
                if (tagPrice != null) {
                    tagPrice.SetActive(false);
                }
            }
        }

        public void ActivatePriceTag(bool active) {
            if (tagPrice != null) {
                tagPrice.SetActive(active);

                ItemInfo info = ResourceManager.ItemDatabase.GetInfo(Id);
                // Price index 0 is always shown; the second price is index 2 when positive,
                // otherwise index 1. For Price {100, 0, 3} type is 2 and the two-price layout
                // shows 100 and 3 with priceIconSprite[1]; for {100, 0, 0} type is 1, Price[1] is
                // 0, and the single-price layout shows only 100.
                int type = (info.Price[2] > 0) ? 2 : 1;  // 2：配置チケット 1：ジェム
                if (info.Price[type] > 0) {
                    priceRoot[0].SetActive(false);
                    priceRoot[1].SetActive(true);
                    priceText[1].text = info.Price[0].ToString("N0");    // type==0：無料石
                    priceText[2].text = info.Price[type].ToString("N0");
                    priceIcon[2].sprite = priceIconSprite[type - 1];
                } else {
                    priceRoot[0].SetActive(true);
                    priceRoot[1].SetActive(false);
                    priceText[0].text = info.Price[0].ToString("N0");
                }
            }
        }


        public void ActivateCategoryTag(bool active) {
            if (tagCategory != null) {
                tagCategory.SetActive(active);
            }
            // Category text is written even when tagCategory is null.
            if (active) {
                ItemInfo info = ResourceManager.ItemDatabase.GetInfo(Id);
                categoryText.text = info.CategoryText;
            }
        }

        public void OnPointerDown(BaseEventData eventData) {
            // If neither owner is set the press is ignored.
            if (furnitureChange != null) {
                furnitureChange.OnPointerDown(eventData);
            } else if (furnitureShop != null) {
                furnitureShop.OnPointerDown(eventData);
            }
        }
        public void OnPointerClick(BaseEventData eventData) {
            if (furnitureChange != null) {
                furnitureChange.SetSelected(Id);
            } else if (furnitureShop != null) {
                furnitureShop.SetSelected(Id);
            }
        }
    }
}

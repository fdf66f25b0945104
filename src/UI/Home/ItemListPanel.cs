/*
 * Lays out a page of furniture icons for either placement (FurnitureChange) or the furniture shop.
 * A Setup overload stores the owner, item ids and room and shows one of two slot layouts; enabling
 * the panel then runs loadIcons, which instantiates an icon per item in that layout's slots, loads
 * them in parallel, sets placed or purchased tags and raises IsReady. Disabling the panel stops
 * loading and destroys the icons, so each enable rebuilds them. SetSelected draws selection
 * frames: one shared frame moved between icons in placement mode, and a frame per icon kept in
 * frameObjs in shop mode.
 */
using System.Collections.Generic;
using System.Collections;
using Mansion3d;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI.Home {
    public class ItemListPanel : MonoBehaviour {
        private FurnitureChange furnitureChange;
        private FurnitureShop furnitureShop;
        private MansionRoom room;

        public bool IsReady { get; private set; }
        /// <summary>
        /// 10 uses slots 0 to 9 of trs; 5 uses the slots from index 10 on.
        /// </summary>
        private int max_items;

        public Image bgImage;
        public Transform[] trs;
        private List<ItemIcon> listIcons;
        public TextMeshProUGUI[] cateText;

        public GameObject frameObj;
        /// <summary>
        /// Shop mode only: frame instances keyed by index into listIcons.
        /// </summary>
        private Dictionary<int, GameObject> frameObjs;

        private int[] items;

        /// <summary>
        /// Set at the end of Start. Unity calls OnEnable before Start, so loadIcons waits on this
        /// before using listIcons and frameObjs.
        /// </summary>
        private bool ready;

        private void Start() {
            if (bgImage != null) {
                bgImage.color = Color.clear;
            }

            // frameObj is both the template and the placement-mode frame; its image ignores
            // raycasts so it does not take clicks meant for the icon beneath.
            frameObj.SetActive(false);
            Image image = frameObj.GetComponentInChildren<Image>();
            if (image != null) {
                image.raycastTarget = false;
            }
            listIcons = new List<ItemIcon>();

            for (int i = 0; i < cateText.Length; i++) {
                cateText[i].text = ItemInfo.GetCategoryText(i);
            }
            frameObjs = new Dictionary<int, GameObject>();
            ready = true;
        }

        /// <summary>
        /// Activating runs OnEnable, which rebuilds the icons, and deactivating runs OnDisable,
        /// which destroys them; the check skips the call when the state already matches.
        /// </summary>
        public void SetActive(bool active) {
            if (active) {
                if (!gameObject.activeSelf) {
                    gameObject.SetActive(true);
                }
            } else {
                if (gameObject.activeSelf) {
                    gameObject.SetActive(false);
                }
            }
        }

        private void OnEnable() {
            StartCoroutine(loadIcons());
        }

        private void OnDisable() {
            // Stops an unfinished loadIcons before its icons are destroyed; listIcons is emptied
            // so the next enable fills it from index 0 again.
            StopAllCoroutines();

            if (listIcons != null) {
                int len = listIcons.Count;
                for (int i = 0; i < len; i++) {
                    if (listIcons[i] != null) {
                        Destroy(listIcons[i].gameObject);
                    }
                }
                listIcons.Clear();
            }
            if (frameObjs != null) {
                frameObjs.Clear();
            }
        }

        /// <summary>
        /// 設置用
        /// </summary>
        /// <param name="_furnitureChange"></param>
        /// <param name="items"></param>
        /// <param name="room"></param>
        public void Setup(FurnitureChange _furnitureChange, int[] items, MansionRoom room, int max_items) {
            furnitureChange = _furnitureChange;
            this.items = items;
            this.room = room;
            this.max_items = max_items;
            // trs needs at least ten entries. max_items 10 shows slots 0 to 9 and hides the rest,
            // 5 does the reverse, and any other value hides every slot.
            for (int i = 0; i < 10; i++) {
                trs[i].gameObject.SetActive(max_items == 10);
            }
            for (int i = 10; i < trs.Length; i++) {
                trs[i].gameObject.SetActive(max_items == 5);
            }
        }

        /// <summary>
        /// 通販用
        /// </summary>
        /// <param name="_furnitureShop"></param>
        /// <param name="items"></param>
        /// <param name="room"></param>
        public void Setup(FurnitureShop _furnitureShop, int[] items, MansionRoom room) {
            furnitureShop = _furnitureShop;
            this.items = items;
            this.room = room;
            // Shop mode always uses the five-slot layout.
            max_items = 5;
            for (int i = 0; i < 10; i++) {
                trs[i].gameObject.SetActive(false);
            }
            for (int i = 10; i < trs.Length; i++) {
                trs[i].gameObject.SetActive(true);
            }
        }

        private IEnumerator loadIcons() {
            // Without a prior Setup there is nothing to show, and IsReady stays as it was.
            if (items == null) {
                yield break;
            }
            yield return new WaitUntil(() => ready);

            frameObj.SetActive(false);

            string iconName = (furnitureShop != null) ? "FurnitureShopIcon" : "FurnitureIcon";

            GameObject iconObj = HomeScene.Instance.GetCharacterIconObj(iconName);

            int len = items.Length;
            // With max_items 5, ofs is 10 and item 2 goes into trs[12]; with 10, item 2 goes into
            // trs[2].
            int ofs = (max_items == 10) ? 0 : 10;
            for (int i = 0; i < len; i++) {
                GameObject obj = Instantiate(iconObj, trs[ofs + i], false);
                listIcons.Add(obj.GetComponent<ItemIcon>());
                if (furnitureShop != null && ofs == 10) {
                    Transform tr = trs[ofs + i].Find("Category");
                    if (tr != null) {
                        tr.gameObject.SetActive(false);
                    }
                }
            }

            len = listIcons.Count;
            List<Coroutine> coLoad = new List<Coroutine>();
            // Entries with id 0 or below get no icon: it is destroyed and its listIcons slot set
            // to null, so listIcons indices still match items and the frame keys, and later loops
            // skip the nulls.
            for (int i = 0; i < len; i++) {
                if (furnitureChange != null) {
                    if (items[i] > 0) {
                        bool placed = room.furnitureList.FindIndex(c => c.id == listIcons[i].Id) >= 0;
                        coLoad.Add(StartCoroutine(listIcons[i].Setup(furnitureChange, items[i], placed)));
                    } else {
                        Destroy(listIcons[i].gameObject);
                        listIcons[i] = null;
                    }
                } else if (furnitureShop != null) {
                    if (items[i] > 0) {
                        // Each shop icon calls postProc with its id once its setup finishes.
                        coLoad.Add(StartCoroutine(listIcons[i].Setup(furnitureShop, items[i], item_id => postProc(item_id))));
                    } else {
                        Destroy(listIcons[i].gameObject);
                        listIcons[i] = null;
                    }
                }
            }

            len = coLoad.Count;
            // Waits for every load in turn; the loop ends once the slowest has finished.
            for (int i = 0; i < len; i++) {
                yield return coLoad[i];
            }

            // Tags are computed here from the loaded icon ids, after all Setup coroutines have
            // assigned them.
            if (furnitureChange != null) {
                UpdatePlaceTag();
            }
            if (furnitureShop != null) {
                UpdatePurchasedTag();
            }

            IsReady = true;
            yield break;
        }

        private void postProc(int item_id) {
        }
        /// <summary>
        /// 設置済みタグON/OFF
        /// </summary>
        public void UpdatePlaceTag() {
            int len = listIcons.Count;
            for (int i = 0; i < len; i++) {
                if (listIcons[i] != null) {
                    // An icon counts as placed when room.furnitureList holds an entry with its Id;
                    // room must already be set by Setup.
                    bool placed = room.furnitureList.FindIndex(c => c.id == listIcons[i].Id) >= 0;
                    listIcons[i].ActivatePlaceTag(placed);
                }
            }
        }
        /// <summary>
        /// 購入済みタグON/OFF
        /// </summary>
        public void UpdatePurchasedTag() {
            int len = listIcons.Count;
            for (int i = 0; i < len; i++) {
                if (listIcons[i] != null) {
                    // Owned means a count above zero from AppClient.GetPlayerItem; for unowned
                    // items ActivatePurchasedTag(false) leaves the tags untouched.
                    bool purchased = AppClient.GetPlayerItem(listIcons[i].Id) > 0;
                    listIcons[i].ActivatePurchasedTag(purchased);
                }
            }
        }

        /// <summary>
        /// どのボタンが押されたかのフラグを1つ作ります
        /// </summary>
        public void SetSelected(int item_id) {
            // Null slots are skipped; an id not in the list gives -1 and takes the else branch,
            // which only brings the frames back in line with placement.
            int Selected = listIcons.FindIndex(c => (c != null) && c.Id == item_id);
            if (Selected >= 0 && Selected < listIcons.Count) {
                if (frameObj != null) {
                    if (furnitureShop != null) {
                        // 枠の表示切り替え
                        GameObject obj;
                        // Selecting an index that has a frame removes it; selecting one without
                        // adds a frame under its frameRoot. Destroy with 0 delay still takes
                        // effect at the end of the frame.
                        if (frameObjs.TryGetValue(Selected, out obj)) {
                            Destroy(obj, 0f);
                            frameObjs.Remove(Selected);
                        } else {
                            obj = Instantiate(frameObj, listIcons[Selected].frameRoot, false);
                            obj.transform.localPosition = Vector3.zero;
                            obj.SetActive(true);
                            frameObjs.Add(Selected, obj);
                        }

                        // 一応全部更新
                        int len = listIcons.Count;
                        // After the toggle, frames are made to follow placement: placed icons gain
                        // a frame unless they are the selected one, and any icon not placed has
                        // its frame removed.
                        for (int i = 0; i < len; i++) {
                            if (listIcons[i] == null) {
                                continue;
                            }
                            bool placed = room.furnitureList.FindIndex(c => c.id == listIcons[i].Id) >= 0;
                            if (placed) {
                                if (!frameObjs.TryGetValue(i, out obj)) {
                                    if (i != Selected) {
                                        GameObject f = Instantiate(frameObj, listIcons[i].frameRoot, false);
                                        f.transform.localPosition = Vector3.zero;
                                        f.SetActive(true);
                                        frameObjs.Add(i, f);
                                    }
                                }
                            } else {
                                if (frameObjs.TryGetValue(i, out obj)) {
                                    Destroy(obj, 0f);
                                    frameObjs.Remove(i);
                                }
                            }
                        }
                    } else {
                        // Placement mode moves the one shared frame to the icon and shows it only
                        // if that item is not yet placed in the room.
                        bool placed = room.furnitureList.FindIndex(c => c.id == listIcons[Selected].Id) >= 0;

                        frameObj.SetActive(!placed);
                        frameObj.transform.position = listIcons[Selected].transform.position;
                    }
                }
            } else {
                if (frameObj != null) {
                    // With no matching icon, shop mode gives every placed icon a frame and removes
                    // the rest; placement mode hides the shared frame.
                    if (furnitureShop != null) {
                        // 一応全部更新
                        int len = listIcons.Count;
                        for (int i = 0; i < len; i++) {
                            if (listIcons[i] == null) {
                                continue;
                            }
                            bool placed = room.furnitureList.FindIndex(c => c.id == listIcons[i].Id) >= 0;
                            if (placed) {
                                GameObject obj;
                                if (!frameObjs.TryGetValue(i, out obj)) {
                                    GameObject f = Instantiate(frameObj, listIcons[i].frameRoot, false);
                                    f.transform.localPosition = Vector3.zero;
                                    f.SetActive(true);
                                    frameObjs.Add(i, f);
                                }
                            } else {
                                GameObject obj;
                                if (frameObjs.TryGetValue(i, out obj)) {
                                    Destroy(obj, 0f);
                                    frameObjs.Remove(i);
                                }
                            }
                        }
                    } else {
                        if (frameObj.activeSelf) {
                            frameObj.SetActive(false);
                        }
                    }
                }
            }
        }

        public int GetTop() {
            // An empty items array gives -1; GetSeriesText passes this id to the item database.
            return (items.Length > 0) ? items[0] : -1;
        }

        public int[] GetItems() {
            return items;
        }

        public string GetSeriesText() {
            ItemInfo info = ResourceManager.ItemDatabase.GetInfo(GetTop());
            // A null lookup result yields an empty string.
            if (info != null) {
                return info.SeriesText;
            }
            return string.Empty;
        }
    }
}

/*
 * Confirmation panel for buying furniture. Open fills in either the item details or a multi-item
 * count, along with the current balances and the negative costs. OK, Cancel or the device back
 * button sets Result and plays the OUT animation, after which the object is deactivated, so
 * IsActive turning false signals that Result is final.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace UI.Home
{
    public class FurnitureShopDetail : MonoBehaviour
    {
        public Animator anim;
        public TextMeshProUGUI groupText;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI cateText;
        public TextMeshProUGUI sideText;
        public TextMeshProUGUI expText;
        public GameObject sideObj;
        public Transform iconRoot;
        public Image pointIcon;
        public Image ticketIcon;
        public TextMeshProUGUI[] pointText;
        public TextMeshProUGUI[] ticketText;
        public Sprite[] iconSprite;
        public Button[] buttons;

        /// <summary>
        /// Set at the end of Start so that open does not fill the panel before the listeners exist;
        /// Open can be called right after Instantiate.
        /// </summary>
        bool isReady = false;

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }
        public bool Result { get; private set; }

        void Start()
        {
            for (int i = 0; i < buttons.Length; ++i)
            {
                // Copies the index so each listener gets its own value instead of sharing the loop
                // variable.
                int id = i;
                buttons[i].onClick.AddListener(() => { onClicked(id); });
            }

            isReady = true;
        }
        void Update()
        {
            // The device back button acts as Cancel.
            if (AppClient.IsBackButton()) { onClicked(1); }
        }

        public void Open(int[] items, int gold, int silver, int point)
        {
            StartCoroutine(open(items, gold, silver, point));
        }

        IEnumerator open(int[] items, int gold, int silver, int point)
        {
            yield return new WaitUntil(() => { return isReady; });

            if (items.Length == 1)
            {
                //get icon object
                GameObject iconObj = HomeScene.Instance.GetCharacterIconObj("FurnitureIcon");
                GameObject obj = Instantiate(iconObj, iconRoot, false);
                ItemIcon itemIcon = obj.GetComponent<ItemIcon>();
                yield return itemIcon.Setup(items[0]);

                //change text
                var itemInfo = ResourceManager.ItemDatabase.GetInfo(items[0]);
                groupText.text = itemInfo.SeriesText;
                nameText.text = itemInfo.Name;
                cateText.text = itemInfo.CategoryText;
                sideText.text = itemInfo.PlaceSideText;
                expText.text = itemInfo.MansionExp.ToString();

                // The side row is shown only when the item has placement-side text.
                sideObj.SetActive(sideText.text.Length > 0);

            }
            else
            {
                nameText.text = string.Format(ResourceManager.TextDatabase.GetCommonText("DecoMultiBuy"), items.Length);
                sideObj.SetActive(false);
            }
            //change price
            var playerData = ResourceManager.PlayerData;

            //point
            pointText[0].text = playerData.ShoppingPoint.ToString();
            // The second text shows the cost as a negative number; a point cost of 200 shows -200.
            pointText[1].text = (-point).ToString();

            // The ticket row shows gold when any gold is due, otherwise silver, otherwise zeros.
            if (gold > 0)
            {
                ticketIcon.sprite = iconSprite[0];
                ticketText[0].text = playerData.GoldTicket.ToString();
                ticketText[1].text = (-gold).ToString();
            }
            else if (silver > 0)
            {
                ticketIcon.sprite = iconSprite[1];
                ticketText[0].text = playerData.SilverTicket.ToString();
                ticketText[1].text = (-silver).ToString();
            }
            else
            {
                //point only
                ticketText[0].text = ticketText[1].text = 0.ToString();
            }
        }

        void onClicked(int id)
        {
            switch (id)
            {
                case 0:     // OK
                    HomeScene.PlaySound(SoundId.SE_0010_OK);
                    Result = true;
                    break;
                case 1:     // Cancel
                    HomeScene.PlaySound(SoundId.SE_0030_Cancel);
                    Result = false;
                    break;
            }

            // Runs for either button, after Result has been set.
            StartCoroutine(close());
        }

        IEnumerator close()
        {
            // begin closing
            anim.Play("OUT");

            // wait
            yield return null;
            // The one-frame wait lets the animator enter the OUT state before its normalized time
            // is read.
            yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);

            // inactivate
            gameObject.SetActive(false);
        }
    }
}

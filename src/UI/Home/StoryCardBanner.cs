/*
 * Shows one story card as a banner. The banner has selected and cleared tags, the card level, a
 * date range for non-permanent cards, the card's position within its group, and a banner sprite
 * that loads asynchronously. Setup runs the work as a coroutine on this component, while CoSetup
 * hands the same work to a caller that yields on it. SetClickedEvent attaches a Button to the
 * banner image once.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;


namespace UI.Home {
    /// <summary>
    /// ストーリーカードのバナー表示
    /// </summary>
    public class StoryCardBanner : MonoBehaviour {

        public GameObject selectedTag;

        public GameObject clearedTag;

        public GameObject levelTag;

        /// <summary>
        /// For permanent cards every element of this array is hidden.
        /// </summary>
        public GameObject[] durationTag;

        public Image bannerImage;

        public TextMeshProUGUI levelText;

        public TextMeshProUGUI durationText;

        public TextMeshProUGUI progressText;

        private StoryCardInfo card;

        /// <summary>
        /// SetSelectedTag reads this field and card, which is why setup stores both before calling
        /// it.
        /// </summary>
        private bool withSelectedTag;
        
        private Button eventButton	= null;

        /// <summary>
        /// 通信しないで表示更新のみ.
        /// </summary>
        public void Setup(StoryCardInfo card, bool withSelectedTag) {
            StartCoroutine(setup(card, withSelectedTag));
        }

        /// <summary>
        /// 更新コルーチン取得.
        /// </summary>
        public IEnumerator CoSetup(StoryCardInfo card, bool withSelectedTag = false)
        {
            yield return setup(card, withSelectedTag);
        }

        /// <summary>
        /// 更新処理.
        /// </summary>
        private IEnumerator setup(StoryCardInfo card, bool withSelectedTag) {

            this.card = card;
            this.withSelectedTag = withSelectedTag;

            // The cleared tag mirrors the card's progress flag.
            SetClearTag(card.progress.card_clear);
            SetSelectedTag();

            levelText.text = string.Format(ResourceManager.TextDatabase.GetCommonText("StoryCardLevel"), card.CardLevel);

            // The level tag always starts hidden after setup; callers show it through SetLevelTag.
            SetLevelTag(false);

            if (card.CardType == StoryCardType.Permanent) {
                foreach (var tag in durationTag ) {
                    tag.SetActive(false);
                }
            } else {

                // StartTime and EndTime are seconds after AppClient.BaseUnixTime; e.g. 86400 gives
                // one day after that base.
                DateTime startDate = AppClient.BaseUnixTime + TimeSpan.FromSeconds(card.StartTime);
                DateTime endDate = AppClient.BaseUnixTime + TimeSpan.FromSeconds(card.EndTime);

                string format = ResourceManager.TextDatabase.GetCommonText("StoryCardDateFormat");
                durationText.text = string.Format(
                    ResourceManager.TextDatabase.GetCommonText("StoryCardDateRange"),
                    startDate.ToString(format),
                    endDate.ToString(format)
                );
            }
            SetCardIndex(card);
            var res = card.LoadBannerSprite();

            // The sprite is assigned only after loading completes, so the image keeps its previous
            // sprite until then.
            yield return new WaitUntil(() => res.IsDone);

            bannerImage.sprite = res.GetAsset<Sprite>();
        }

        public void SetSelectedTag() {
            if (withSelectedTag) {
                var currentCard = ResourceManager.StoryCardDatabase.GetCurrentCard();
                if (currentCard != null) {
                    // The tag shows when this card shares its group with the database's current
                    // card.
                    selectedTag.SetActive(card.GroupId == currentCard.GroupId);
                } else {
                    selectedTag.SetActive(false);
                }
            } else {
                selectedTag.SetActive(false);
            }
        }

        public void SetLevelTag(bool active) {
            levelTag.SetActive(active);
        }
        
        public void SetClearTag(bool active) {
            clearedTag.SetActive(active);
        }

        public void SetCardIndex(StoryCardInfo card) {
            var cardList = ResourceManager.StoryCardDatabase.GetCardAllByGroupId(card.GroupId);
            // Position within the group is the card's index plus one; e.g. index 2 in a five-card
            // group passes 3 and 5 to the format. A card not in the list gives -1, shown as 0.
            var index = Array.FindIndex<StoryCardInfo>(cardList, (StoryCardInfo c) => c.Id == card.Id);
            progressText.text = string.Format(ResourceManager.TextDatabase.GetCommonText("StoryCardProgress"), index + 1, cardList.Length);
        }
        
        /// <summary>
        /// バナー画像クリック.
        /// </summary>
        public void SetClickedEvent(Action<StoryCardInfo> onClicked) {

            // Only the first call adds the button and listener, so a handler passed later is never
            // registered.
            if (this.eventButton == null) {
                this.eventButton	= this.bannerImage.gameObject.AddComponent<Button>();

                // The lambda reads this.card at click time, so it reports whichever card the
                // latest setup stored.
                this.eventButton.onClick.AddListener(
                    () => onClicked.Invoke(this.card)
                );
            }
        }
    }
}

/*
 * Builds, animates and updates one story card page. Setup waits until Start has hidden the object,
 * then places the card at its page offset and fills the texts from StoryCardInfo and the
 * databases. It decides IsPlayable, loads the background and the slot icon at the same time, and
 * starts the IN animation, which sets opened. ClearMission waits for opened, then shows reward
 * windows and lets the StoryCardIcon play the slot clear. It updates progress through the database
 * and may save the current card. SetMissionText is also called from StoryCardIcon.OnClicked to
 * refresh the mission panel when another slot is chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
    public class StoryCardCard : MonoBehaviour
    {
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI modeText;
        public TextMeshProUGUI missionText;
        public TextMeshProUGUI progressText;
        public TextMeshProUGUI enemyLevelText;
        public TextMeshProUGUI cardSelfNoText;
        public TextMeshProUGUI cardTotalNoText;
        public TextMeshProUGUI cardRewardText;
        public Image cardRewardIcon;
        public GameObject cardClearTag;
        public TextMeshProUGUI missionRewardText;
        public Image missionRewardIcon;
        public GameObject missionClearTag;
        public Image bgImage;
        public Animator anim;

        public TextMeshProUGUI lockedText;
        public GameObject lockedTextObj;

        public GameObject storyCardRewardWindowPrefab;
        StoryCardRewardWindow storyCardRewardWindow;

        StoryCardInfo cardInfo;
        int cardId;
        StoryCardMode cardMode;
        int missionCount;
        int page;

        StoryCardIcon icon;
        bool opened;

        /// <summary>
        /// True only after the icon exists and its own Setup coroutine has finished.
        /// </summary>
        public bool IsReady { get { return icon != null && icon.IsReady; } }
        public StoryCardInfo StoryCardInfo { get { return cardInfo; } }
        public int PageNo { get { return page; } }
        public bool IsOpened { get { return opened; } }
        public bool IsPlayable { get; private set; }

        /// <summary>
        /// Write-only; setting true cancels pending taps on every slot so a drag is not taken as a
        /// selection, and setting false does nothing.
        /// </summary>
        public bool IsMoved { set {
                if (icon != null && value)
                    icon.CancelClick();
            } }

        void Awake()
        {
        }

        void Start()
        {
            // The animator stays frozen and the card hidden until Setup reactivates it and open
            // sets the speed back to 1.
            anim.speed = 0;
            gameObject.SetActive(false);
        }

		public IEnumerator Setup(int page, StoryCardInfo card, int totalCards)
		{
            missionCount = card.GetMissionCount();
            // Holds Setup until the object is inactive, so a card that is still showing waits for
            // Start to hide it before it is rebuilt.
            yield return new WaitUntil(() => !gameObject.activeSelf);
            gameObject.SetActive(true);

            this.page = page;
            var pos = transform.localPosition;
            // Only x changes; for example page 2 sits at 2 * PAGE_WIDTH, with y and z kept.
            pos.x = page * StoryCardWindow.PAGE_WIDTH;
            transform.localPosition = pos;

            cardInfo = card;
            cardId = card.Id;

            
            titleText.text = cardInfo.Text;
            cardMode = card.CardMode;
            // The mode label is the enum member name in upper case.
            modeText.text = System.Enum.GetName(typeof(StoryCardMode), cardMode).ToUpper();

            var groupCards = ResourceManager.StoryCardDatabase.GetCardAllByGroupId(card.GroupId);
            // idx is zero-based within the card's group, so the third card of five shows 3 and 5;
            // a card missing from its group gives -1 and shows 0.
            var idx = Array.FindIndex(groupCards, c => c.Id == card.Id);
            cardSelfNoText.text = (idx + 1).ToString();
            cardTotalNoText.text = groupCards.Length.ToString();
            
            // Only the first reward id is previewed; a null array or a first id of 0 or less
            // clears the text and hides the icon.
            if (cardInfo.RewardId != null && cardInfo.RewardId[0] > 0)
            {
                var reward = ResourceManager.RewardDatabase.GetReward(cardInfo.RewardId[0]);
                var text = ResourceManager.TextDatabase.GetCommonText("StoryCardRewardInfo");
                cardRewardText.text = HomeScene.Instance.GetRewardText(text, reward);
                HomeScene.Instance.SetRewardIcon(cardRewardIcon, reward);
            }
            else
            {
                cardRewardText.text = string.Empty;
                cardRewardIcon.gameObject.SetActive(false);
            }
            

            cardClearTag.SetActive(cardInfo.progress.card_clear);

            var mission_idx = card.progress.mission_idx;
            MissionInfo mission = ResourceManager.StoryCardDatabase.GetMission(card, mission_idx);
            SetMissionText(mission);

            // Both loads are started before any wait, so they run side by side; the loop further
            // down waits for each in turn.
            List<Coroutine> coLoad = new List<Coroutine>();
            coLoad.Add(StartCoroutine(setupBg(card)));

            
            IsPlayable = true;
            // A card with a predecessor is locked until the enemy of that card's last mission is
            // cleared; PrevId of 0 or less means no predecessor.
            if (card.PrevId > 0)
            {
                var prevName = ResourceManager.StoryCardDatabase.GetCardById(card.PrevId);
                var mass = ResourceManager.StoryCardDatabase.GetLastMission(prevName);
                if (!mass.progress.enemy_clear)
                {
                    IsPlayable = false;
				}
            }

            // Started after IsPlayable is final, because StoryCardIcon.Setup passes
            // cardCard.IsPlayable on to every slot it builds.
            coLoad.Add(StartCoroutine(setupIcon(mission_idx)));

            if (!IsPlayable)
            {
                lockedText.text = string.Format(ResourceManager.TextDatabase.GetCommonText("StoryCardOpenInfo"), idx);
                lockedTextObj.SetActive(true);
            }

            int len = coLoad.Count;
            for (int i = 0; i < len; ++i)
                yield return coLoad[i];

            // Not awaited, so Setup returns before the IN animation ends; ClearMission waits on
            // opened instead.
            StartCoroutine(open(pos));
        }

        IEnumerator setupBg(StoryCardInfo card)
        {
            var res = card.LoadBackgroundSprite();
            yield return new WaitUntil(() => res.IsDone);
            bgImage.sprite = res.GetAsset<Sprite>();

        }

        IEnumerator setupIcon(int mission_idx) {
            var res = ResourceManager.LoadAssetAsync<GameObject>("StoryCardIcon", false);
            yield return new WaitUntil(() => res.IsDone);

            // The icon goes under the child named Mass, keeping its local layout rather than its
            // world position.
            var obj = Instantiate(res.GetAsset<GameObject>(), transform.Find("Mass"), false);
            icon = obj.GetComponent<StoryCardIcon>();
            yield return icon.Setup(this, mission_idx);
        }

        public void SetMissionText(MissionInfo mission)
        {
            missionText.text = mission.Desc;
            missionClearTag.SetActive(mission.progress.mission_clear);
            // Once the mission is cleared, the clear tag replaces the progress text.
            if (missionClearTag.activeSelf)
            {
                progressText.text = string.Empty;
            }
            else
            {
                progressText.text = mission.ProgressText;
            }

            if (mission.RewardId != null && mission.RewardId[0] > 0)
            {
                var reward = ResourceManager.RewardDatabase.GetReward(mission.RewardId[0]);
                HomeScene.Instance.SetRewardIcon(missionRewardIcon, reward);
                missionRewardIcon.gameObject.SetActive(true);
                // The reward text is the shared prefix text followed directly by the reward count.
                missionRewardText.text = ResourceManager.TextDatabase.GetCommonText("TimesPrefix") + reward.Num;
                missionRewardText.gameObject.SetActive(true);
            }
            else
            {
                missionRewardIcon.gameObject.SetActive(false);
                missionRewardText.gameObject.SetActive(false);
            }

            // The enemy level is taken from the card's own MissionIds entry only when that entry
            // has an enemy and a level of at least 1; otherwise the card level is shown.
            var missionIndex = Array.Find(cardInfo.MissionIds, c => c.Id == mission.Id);
            if (missionIndex != null && missionIndex.EnemyId != 0 && missionIndex.EnemyLevel >= 1)
            {
                enemyLevelText.text = missionIndex.EnemyLevel.ToString();
            }
            else
            {
                enemyLevelText.text = cardInfo.CardLevel.ToString();
            }
        }

        public void ResetTags()
        {
        }

        /// <summary>
        /// Plays IN at normal speed and polls layer 0 once per frame until normalizedTime reaches
        /// 1, then marks the card opened.
        /// </summary>
        IEnumerator open(Vector3 pos)
        {
            anim.Play("IN");
            anim.speed = 1;
            while (true)
            {
                yield return null;

                var state = anim.GetCurrentAnimatorStateInfo(0);
                if (state.normalizedTime < 1f)
                    continue;

                break;
            }

            opened = true;
        }

        /// <summary>
        /// Same polling as open, but for OUT; opened is left unchanged.
        /// </summary>
        public IEnumerator Close()
        {
            var pos = transform.localPosition;
            anim.Play("OUT");
            while (true)
            {
                yield return null;

                var state = anim.GetCurrentAnimatorStateInfo(0);
                if (state.normalizedTime < 1f)
                    continue;

                break;
            }

        }

		/// <summary>
		/// nextCard is read as a card id at index 0 and a mission id at index 1, so it needs at
		/// least two elements.
		/// </summary>
		public IEnumerator ClearMission(bool isVictory, int[] nextCard)
        {
            yield return new WaitUntil(() => opened);

            MissionInfo mission = ResourceManager.StoryCardDatabase.GetCurrentMission(cardInfo);

            // Each positive mission reward id opens its own reward window (type 0), one after
            // another.
            if (cardInfo.progress.mission_clear)
            {
                if (mission.RewardId != null)
                {
                    yield return new WaitForSeconds(0.2f);
                    for (int i = 0; i < mission.RewardId.Length; ++i)
                    {
                        if (mission.RewardId[i] > 0)
                        {
                            yield return getReward(ResourceManager.RewardDatabase.GetReward(mission.RewardId[i]), "MissionClear", 0);
                        }
                    }
                }
            }

            var move = 0;
            // Only the card that AppClient reports as current plays the slot clear and records the
            // enemy clear.
            if (cardInfo.Id == AppClient.GetCurrentStoryCardId())
            {
                // The slot clear is skipped only when the played mission is already the next
                // mission and the battle was lost; move takes the next mission id only when that
                // mission is on this card.
                if (mission.Id != nextCard[1] || isVictory)
                {
                    yield return icon.ClearMission(cardInfo.progress.mission_clear, nextCard[1]);

                    if (cardInfo.Id == nextCard[0])
                        move = nextCard[1];
                }
                if(isVictory)
                    mission.progress.enemy_clear = true;
            }
            
            ResourceManager.StoryCardDatabase.UpdateMission(cardInfo, isVictory);

            // Keeps mission_idx on the last slot; with 5 missions an index of 5 becomes 4.
            if (cardInfo.progress.mission_idx >= missionCount)
            {
                cardInfo.progress.mission_idx = missionCount - 1;
            }


            HomeScene.PlaySound(SoundId.SE_0090_SlideUI);
            mission = ResourceManager.StoryCardDatabase.GetMission(cardInfo, cardInfo.progress.mission_idx);
            SetMissionText(mission);

            // The card is marked cleared when it is not yet cleared and the current card differs
            // from the next card id; card rewards follow only when mission_idx is on the last
            // slot.
            if (!cardInfo.progress.card_clear && AppClient.GetCurrentStoryCardId() != nextCard[0])
            {
                cardInfo.progress.card_clear = true;
                cardClearTag.SetActive(cardInfo.progress.card_clear);
                if (cardInfo.RewardId != null && cardInfo.progress.mission_idx >= missionCount - 1)
                {
                    yield return new WaitForSeconds(0.2f);
                    for (int i = 0; i < cardInfo.RewardId.Length; ++i)
                    {
                        if (cardInfo.RewardId[i] > 0)
                        {
                            yield return getReward(ResourceManager.RewardDatabase.GetReward(cardInfo.RewardId[i]), "StoryCardClear", 1);
                        }
                    }
                }
            }

            // Reset so a later ClearMission does not grant the mission rewards again.
            cardInfo.progress.mission_clear = false;

            // move holds a mission id, and GetMissionMass turns it into a slot index. If that slot
            // is past the unlocked range, one more slot is unlocked; for example, an unlock count
            // of 3 and index 3 gives 4.
            if (move > 0)
            {
                cardInfo.progress.mission_idx = cardInfo.GetMissionMass(move);
                if (cardInfo.progress.mission_idx > cardInfo.progress.mission_unlock_count - 1)
                    cardInfo.progress.mission_unlock_count++;

                AppClient.SetCurrentStoryCard(cardInfo);
                AppClient.SaveOptions();
            }

            yield return null;
        }

        /// <summary>
        /// Each reward gets a fresh window under this card, which is destroyed once its Open
        /// coroutine ends; the field keeps the latest one.
        /// </summary>
        IEnumerator getReward(RewardInfo reward, string textHeader, int type)
        {
            var obj = Instantiate(storyCardRewardWindowPrefab, transform, false);
            storyCardRewardWindow = obj.GetComponent<StoryCardRewardWindow>();
            yield return storyCardRewardWindow.Open(type, reward);
            Destroy(obj);
        }
    }
}

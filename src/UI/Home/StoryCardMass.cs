/*
 * One slot on a story card. Setup records the card and mission and adds a tap button when the slot
 * is reachable. It resets the clear and new tags, picks the colour animation, and spawns an enemy
 * icon when the card is playable and the mission has an enemy. SetCurrent scales the slot and
 * brings the enemy in or out. EnemyClear plays the defeat animation. StoryCardIcon drives all of
 * these and keeps track of which slot is current.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

namespace UI.Home
{
    public class StoryCardMass : MonoBehaviour
    {
        StoryCardIcon       storycardIcon;
        StoryCardCard       cardCard;
        StoryCardInfo       card;
        MissionInfo mission;
        int                 id;
        bool                isPlayable;
        
        /// <summary>
        /// Null when the card is not playable or the mission has no enemy; the enemy coroutines
        /// then do nothing.
        /// </summary>
        public GameObject   enemy { get; private set; }
        public bool         IsBoss { get; private set; }

        /// <summary>
        /// Index 0 is the gold mission-clear tag, 1 the silver enemy-clear tag, and 2 the New tag.
        /// </summary>
        GameObject[]        tags;
        /// <summary>
        /// Indexes follow hierarchy order: 0 plays scale and normal, 1 the colour states, and 2 the
        /// enemy states.
        /// </summary>
        Animator[]          anim;

        StoryCardButton     storycardButton;

        public int missionId { get { return mission.Id; } }

        public void Setup(StoryCardIcon storycardIcon, StoryCardCard cardCard, StoryCardInfo card, MissionInfo mission, int id, bool isPlayable)
        {
            this.storycardIcon = storycardIcon;
            this.cardCard = cardCard;
            this.card = card;
            this.mission = mission;
            this.id = id;
            this.isPlayable = isPlayable;

			// A button is added only on a playable card, outside the battle result page, and for
			// slots below mission_unlock_count.
			if (isPlayable && HomeScene.Instance.CurrentId != PageId.BattleResult)
			{
				if (id < card.progress.mission_unlock_count)
				{
					var obj = transform.Find("Image");
					storycardButton = obj.gameObject.AddComponent<StoryCardButton>();
					storycardButton.Setup(storycardIcon, id);
				}
			}

            tags = new GameObject[3];
            tags[0] = transform.Find("MissionClear/Gold").gameObject;
            tags[1] = transform.Find("MissionClear/Silver").gameObject;
            tags[2] = transform.Find("New").gameObject;
            ResetTags();

            anim = GetComponentsInChildren<Animator>();

            var missionIndex = ResourceManager.StoryCardDatabase.GetMissionIndex(card, id);
            IsBoss = ResourceManager.StoryCardDatabase.IsEnemyBoss(card, missionIndex);
            if (IsBoss)
            {
                // Red or yellow marks a slot that is playable and unlocked; gray marks every other
                // slot.
                anim[1].Play(isPlayable && id < card.progress.mission_unlock_count ? "Boss_red" : "Boss_gray");
            }
            else
            {
                anim[1].Play(isPlayable && id < card.progress.mission_unlock_count ? "yellow" : "gray");
            }

            if (isPlayable && missionIndex.EnemyId > 0)
            {
                var icon = HomeScene.Instance.GetCharacterIconObj("CharacterIconS");

                enemy = Instantiate(icon, transform.Find("Icon"), false);
                float s = 1.5f;
                enemy.transform.localScale = new Vector3(s, s, 1f);

                var ch = enemy.GetComponent<CharacterIcon>();
                ch.ActivateLevelText(false);
                // Raycasts are off so taps pass through the enemy icon to the slot's button Image.
                ch.RaycastTarget = false;

                EnemyData data = ResourceManager.CharacterDatabase.GetEnemyData(missionIndex.EnemyId);
                StartCoroutine(ch.Setup(data.VisualId1, false, 0));
            }
            // direct is true here, so the starting slot shows its final state without playing the
            // animation.
            SetCurrent(id == card.progress.mission_idx, true);
        }

        public void SetCurrent(bool current, bool direct = false)
        {
            if (current)
            {
                anim[0].Play("scale");
                StartCoroutine(EnemyIn(direct));

                // On the first page, a locked slot that becomes current is shown in its active
                // colour with the New tag, without changing the unlock count.
                if (cardCard.PageNo == 0 && id >= card.progress.mission_unlock_count)
                {
                    var index = ResourceManager.StoryCardDatabase.GetMissionIndex(card, id);
                    anim[1].Play(IsBoss ? "Boss_red" : "yellow");
                    tags[2].SetActive(true);
                }
            }
            else
            {
                anim[0].Play("normal");
                StartCoroutine(EnemyOut(direct));
            }
        }

        public void ResetTags(bool force_mission_clear=false)
        {
            for(int i = 0; i < tags.Length; ++i)
            {
                tags[i].SetActive(false);
            }

            // Non-playable slots keep every tag hidden; otherwise gold beats silver, and silver
            // beats New.
            if (!isPlayable) return;

            if (mission.progress.mission_clear || force_mission_clear)
            {
                tags[0].SetActive(true);
            }
            else if (mission.progress.enemy_clear)
            {
                tags[1].SetActive(true);
            }
            else if (id < card.progress.mission_unlock_count)
            {
                tags[2].SetActive(true);
            }
        }

        IEnumerator EnemyOut(bool direct)
        {
            if (enemy != null)
            {
                // With direct the clip starts at its end; the one-frame yield lets the state
                // change apply before polling.
                anim[2].Play(IsBoss ? "BossOUT" : "EnemyOUT", -1, direct ? 1 : 0);
                yield return null;
                yield return new WaitUntil(() => anim[2].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
                enemy.SetActive(false);
            }
        }

        IEnumerator EnemyIn(bool direct)
        {
            if (enemy != null)
            {
                enemy.SetActive(true);
                anim[2].Play(IsBoss ? "BossIN" : "EnemyIN", -1, direct ? 1 : 0);
                if (!direct)
                {
                    HomeScene.PlaySound(SoundId.SE_0195_TitleChara);
                }
                yield return null;
                yield return new WaitUntil(() => anim[2].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
            }
        }

		public IEnumerator EnemyClear()
		{
            if (enemy != null)
			{
				anim[2].Play(IsBoss ? "BossClear" : "EnemyClear");
				// Plays the defeat animation and sound, waits for it to finish, then hides the
				// enemy icon.
				HomeScene.PlaySound(SoundId.SE_0570_EnemyBang);
				yield return null;
				yield return new WaitUntil(() => anim[2].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
                enemy.SetActive(false);
			}
		}

        public void CancelClick()
        {
            if (storycardButton != null)
            {
                storycardButton.CancelClick();
            }
        }
    }
}

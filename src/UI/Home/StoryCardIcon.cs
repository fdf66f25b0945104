/*
 * Manages the slot markers of one card and which slot holds the team marker, team_mass_id. Setup
 * finds up to ten Mass children under the card, keeps the leading ones that have an icon holder,
 * hides the rest, and attaches a StoryCardMass to each kept slot. Taps, via OnClicked, and mission
 * clears, via ClearMission, both move the marker through MoveTo, which turns off the old slot and
 * turns on the new one.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace UI.Home
{
    public class StoryCardIcon : MonoBehaviour
    {
        StoryCardCard cardCard;
        StoryCardInfo cardInfo;

        Transform[] masstr;
        Transform[] parent;
        Vector3[] offset;

        GameObject team;

        int team_mass_id;
        int missionCount;
        StoryCardMass[] storycardMass;

        Vector3[] pos;
        const float DEFAULT_SPEED = 8f;

        float bound;
        float move;
        float speed;

        public bool IsReady { get; private set; }

        public IEnumerator Setup(StoryCardCard storyCard, int mass_id)
        {
            cardCard = storyCard;
            cardInfo = storyCard.StoryCardInfo;
            team_mass_id = mass_id;

            // Paths use two digits, so i = 0 looks for Mass/Mass01 and i = 9 for Mass/Mass10; the
            // mission loop below needs missionCount to be 10 or less.
            masstr = new Transform[10];
            for(int i = 0; i < 10; ++i)
            {
                masstr[i] = storyCard.transform.Find(string.Format("Mass/Mass{0:00}", i + 1));
            }



            missionCount = cardInfo.GetMissionCount();
            parent = new Transform[missionCount];
            offset = new Vector3[missionCount];

            int len = missionCount;
            int max = 0;

            // Stops at the first slot without Mass/Icon, so max counts only the leading usable
            // slots and can be smaller than missionCount.
            for (int i = 0; i < len; ++i)
            {
                var o = masstr[i].Find("Mass/Icon");
                if (o == null)
                {
                    break;              //進められる最大値をチェック
                }
                parent[i] = o;
                max++;
            }

            for (int i = max; i < 10; ++i)
            {
                masstr[i].gameObject.SetActive(false);
            }

            // Slot index i doubles as the mission index passed to the database and to each slot.
            storycardMass = new StoryCardMass[max];
            for (int i = 0; i < max; ++i)
            {
                var index = ResourceManager.StoryCardDatabase.GetMissionIndex(cardInfo, i);
                var mission = ResourceManager.StoryCardDatabase.GetMission(index.Id);
                storycardMass[i] = masstr[i].Find("Mass").gameObject.AddComponent<StoryCardMass>();
                storycardMass[i].Setup(this, cardCard, cardInfo, mission, i, cardCard.IsPlayable);
            }

            List<Coroutine> coSetup =new List<Coroutine>();

            setupMassOffset();

            len = coSetup.Count;
            for (int i = 0; i < len; ++i)
            {
                yield return coSetup[i];
            }

            bound = 0f;
            move = 1f;
            speed = DEFAULT_SPEED;

            IsReady = true;
        }

        /// <summary>
        /// Slots with an enemy get an x offset of +50 when first or right of the previous slot, and
        /// -50 otherwise; a previous x of 100 and an own x of 200 give +50.
        /// </summary>
        void setupMassOffset()
        {
            for (int i = 0; i < storycardMass.Length; ++i)
            {
                offset[i] = Vector3.zero;
                if (storycardMass[i].enemy != null)
                {
                    if (i == 0 || parent[i - 1].position.x < parent[i].position.x)
                    {
                        offset[i].x = 50;
                    }
                    else
                    {
                        offset[i].x = -50;
                    }
                }
            }
        }

        void Update()
        {
        }
        
        public void MoveTo(int id, float spd = 8f)
        {
            // Both calls animate (direct false), so the old enemy slides out while the new one
            // slides in.
            storycardMass[team_mass_id].SetCurrent(false, false);
            team_mass_id = id;
            storycardMass[team_mass_id].SetCurrent(true, false);
        }

		public IEnumerator ClearMission(bool mission_clear, int next_mission_id)
		{
			yield return storycardMass[team_mass_id].EnemyClear();
            storycardMass[team_mass_id].ResetTags(mission_clear);
            // The marker stays when the slot already holds the next mission or the id is 0.
            // Otherwise it steps to the following slot if one exists. Failing that, it jumps to
            // the slot whose mission matches, and stays if none does.
            if (storycardMass[team_mass_id].missionId == next_mission_id || next_mission_id == 0)
            {

            }
            else if (team_mass_id + 1 < storycardMass.Length)
            {
                MoveTo(team_mass_id + 1, 4);
            }
            else if (Array.FindIndex(storycardMass, c => c.missionId == next_mission_id) >= 0)
            {
                MoveTo(Array.FindIndex(storycardMass, c => c.missionId == next_mission_id), 4);
            }

            yield return new WaitUntil(()=> move >= 1f);
		}

        /// <summary>
        /// Tapping the slot the marker is already on does nothing; any other slot moves the marker,
        /// refreshes the card's mission panel and becomes mission_idx.
        /// </summary>
        public void OnClicked(int id)
        {
            if (team_mass_id != id)
            {
                HomeScene.PlaySound(SoundId.SE_0010_OK);
                MoveTo(id);
                var mission = ResourceManager.StoryCardDatabase.GetMission(cardInfo, id);
                cardCard.SetMissionText(mission);
                cardInfo.progress.mission_idx = id;
            }
        }

        /// <summary>
        /// Passes the cancel to every slot, each of which forwards it to its button if it has one.
        /// </summary>
        public void CancelClick()
        {
            for(int i = 0; i < storycardMass.Length; ++i)
            {
                storycardMass[i].CancelClick();
            }
        }
    }
}

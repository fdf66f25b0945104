/*
 * Plays a reward popup as one coroutine. anim[1] shows the mission-clear or card-clear effect,
 * chosen by type, and the reward text is split at '/' into the name and amount fields. The "IN"
 * animation on anim[0] starts only after the icon load callback sets ready. The popup then stays
 * up for up to five seconds, or until a touch ends, and Open returns once "OUT" has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System;

namespace UI.Home
{
	public class StoryCardRewardWindow : MonoBehaviour
	{
		public Image icon;
		public TextMeshProUGUI name, num;
		public Animator[] anim;

		private bool ready;

		private void Start() 
		{
			anim [0].speed = 0;
		}

		public IEnumerator Open(int type, RewardInfo reward)
		{
			anim [1].Play (type == 0 ? "MissionClear" : "CardClear");

			var text = HomeScene.Instance.GetRewardText("{1}/{0}", reward, !HomeScene.IsWebApi);
			var texts = text.Split('/');
			name.text = texts[0];
			num.text = texts[1];
			HomeScene.Instance.SetRewardIcon(icon, reward, () => ready = true);
			yield return new WaitUntil(() => ready);
				
			HomeScene.PlaySound (SoundId.SE_0150_Happy);
			anim[0].speed = 1;
			anim[0].Play("IN");
			yield return null;

			yield return new WaitUntil(() => anim[0].GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
			float wait = 5;
			while ((wait -= Time.deltaTime) > 0) {
				if (isClickedAny()) {
					HomeScene.PlaySound (SoundId.SE_0010_OK);
					break;
				}
				yield return null;
			}

			HomeScene.PlaySound (SoundId.SE_0060_Close);
			anim[0].Play("OUT");
			yield return null;
			yield return new WaitUntil(() => anim[0].GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
		}

		private bool isClickedAny()
		{
			for (var n = 0; n < Input.touchCount; n++) {
				// Only a touch ending in this frame counts; mouse input is not read here.
				if (Input.touches [n].phase == TouchPhase.Ended) return true;
			}
			return false;
		}

		private void onClicked(int id)
		{
		}
	}
}

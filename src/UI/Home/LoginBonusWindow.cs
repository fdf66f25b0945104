using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// ログインボーナス. Lists the bonus's rewards day by day and stamps the days received, the day
	/// received at this login last.
	/// </summary>
	public class LoginBonusWindow : MonoBehaviour
	{
		public Animator anim;
		public TextMeshProUGUI titleText;
		/// <summary>Per day, day 1 first: reward text, reward icon and received stamp.</summary>
		public TextMeshProUGUI[] rewardTexts;
		public Image[] rewardIcons;
		public GameObject[] stamps;
		public Button closeButton;

		public bool IsReady { get; private set; }

		void Start()
		{
			closeButton.onClick.AddListener(() =>
			{
				HomeScene.PlaySound(SoundId.SE_0030_Cancel);
				StartCoroutine(HomeScene.Instance.CloseLoginBonus());
			});
		}

		public IEnumerator Open(int login_bonus_id)
		{
			var table = WebApiManager.GetLoginBonusTable(login_bonus_id);
			var state = System.Array.Find(WebApiManager.LoginBonusState, c => c.login_bonus_id == login_bonus_id);
			var format = ResourceManager.TextDatabase.GetCommonText("LoginBonusReward");

			titleText.text = table.login_bonus_name;
			var days = table.reward_management_ids;
			for (int i = 0; i < rewardTexts.Length; i++)
			{
				bool exists = i < days.Length;
				rewardTexts[i].transform.parent.gameObject.SetActive(exists);
				if (!exists)
				{
					continue;
				}
				var reward = ResourceManager.RewardDatabase.GetManagementReward(days[i]);
				rewardTexts[i].text = HomeScene.Instance.GetRewardText(format, reward);
				HomeScene.Instance.SetRewardIcon(rewardIcons[i], reward);
				// Days before today were stamped at earlier logins.
				stamps[i].SetActive(i < state.login_count - 1);
			}

			HomeScene.PlaySound(SoundId.SE_0050_Open);
			anim.Play("IN");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);

			// Today's stamp.
			var today = state.login_count - 1;
			if (today >= 0 && today < stamps.Length)
			{
				stamps[today].SetActive(true);
				HomeScene.PlaySound(SoundId.SE_0010_OK);
			}
			// Shown once: the scene pops up only flagged bonuses, also on a later return to the mansion.
			state.pop_up_flag = false;
			IsReady = true;
		}

		public IEnumerator Close()
		{
			IsReady = false;
			HomeScene.PlaySound(SoundId.SE_0060_Close);
			anim.Play("OUT");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
			Destroy(gameObject);
		}
	}
}

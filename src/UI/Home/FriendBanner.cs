using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// A player in the follow or follower list. Tapping it opens the player's profile.
	/// </summary>
	public class FriendBanner : MonoBehaviour
	{
		public TextMeshProUGUI nameText;
		public TextMeshProUGUI levelText;
		public Image charaIcon;
		/// <summary>Shown when the player follows back.</summary>
		public GameObject followerMark;
		public Button button;

		public FriendList friendList { get; private set; }

		WebApiManager.VisitPlayer player;
		FriendProfileWindow profileWindow;

		/// <param name="mode">friendModeId of the list the banner is in.</param>
		public void Setup(FriendList list, WebApiManager.VisitPlayer player, int mode)
		{
			friendList = list;
			this.player = player;

			nameText.text = player.player_name;
			levelText.text = player.mansion_level.ToString();
			// Everyone in the follower list follows the player.
			followerMark.SetActive(mode == (int)friendModeId.follower || list.CheckFollowerList(player.public_id));
			button.onClick.AddListener(() => { openProfile(); });
			StartCoroutine(loadIcon());
		}

		IEnumerator loadIcon()
		{
			var unitInfo = ResourceManager.CharacterDatabase.GetUnitData(player.unit_id);
			if (unitInfo == null)
			{
				yield break;
			}
			var res = ResourceManager.LoadAssetAsync<Sprite>(unitInfo.CharaIconNameC);
			yield return new WaitUntil(() => res.IsDone);
			charaIcon.sprite = res.GetAsset<Sprite>();
		}

		void openProfile()
		{
			if (profileWindow != null || EngineSingleton<AppClient>.Instance.IsDialogActive)
			{
				return;
			}
			HomeScene.PlaySound(SoundId.SE_0010_OK);
			// Placed under the list, so Back on the list finds it first.
			var obj = Instantiate(friendList.friendProfilePrefab, friendList.transform, false);
			profileWindow = obj.GetComponent<FriendProfileWindow>();
			profileWindow.Open(this, player);
		}
	}
}

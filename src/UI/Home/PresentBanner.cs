using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// A present in the present box: its reward and the reason it was sent. The window shows copies
	/// of the banner, so what a copy needs is kept in serialized fields and its button is wired in
	/// Start.
	/// </summary>
	public class PresentBanner : MonoBehaviour
	{
		public TextMeshProUGUI rewardText;
		public TextMeshProUGUI messageText;
		public Image icon;
		public Button receiveButton;

		public PresentBoxWindow window;
		public ulong box_no;
		/// <summary>The unit of a unit present, else 0.</summary>
		public ulong unit_id;
		/// <summary>The item of an item present, else 0.</summary>
		public int item_id;
		/// <summary>Message shown once this present is received.</summary>
		public string ReceivedMessage;
		public bool IsReady;

		void Start()
		{
			receiveButton.onClick.AddListener(() =>
			{
				if (window != null && !window.IsBusy)
				{
					window.StartCoroutine(window.ReceiveBoxList(new ulong[] { box_no }, this));
				}
			});
		}

		public void Setup(PresentBoxWindow window, WebApiManager.U_Box box)
		{
			this.window = window;
			box_no = box.box_no;
			unit_id = box.reward_type == RewardTypeId.Unit ? box.misc_id : 0UL;
			item_id = box.reward_type == RewardTypeId.Item ? (int)box.misc_id : 0;

			var reward = new RewardInfo();
			reward.RewardType = box.reward_type;
			reward.Num = box.num;
			reward.MiscId = box.misc_id;

			var home = HomeScene.Instance;
			var textDb = ResourceManager.TextDatabase;
			rewardText.text = home.GetRewardText(textDb.GetCommonText("StoryCardRewardInfo"), reward);
			messageText.text = box.message;
			ReceivedMessage = home.GetRewardText(textDb.GetCommonText("RewardGet"), reward);

			IsReady = false;
			home.SetRewardIcon(icon, reward, () => { IsReady = true; });
		}
	}
}

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	public class UIHeader : MonoBehaviour
	{
		public TextMeshProUGUI charaName;
		public TextMeshProUGUI itemName;
		public TextMeshProUGUI itemSide;
		public TextMeshProUGUI itemType;
		public UICoin UIHeaderCoin;
		public UIPoint UIHeaderPoint;
		public UIDiamond diamond;
		public UIRank rank;
		public Image storyCardBanner;
		public TextMeshProUGUI storyCardProgress;

		public GameObject presentBadge;
		public GameObject challengeBadge;

		/// <summary>Bene count ticker; its Animator has the states IN and OUT.</summary>
		public Animator beneCountTicker;
		public TextMeshProUGUI beneCountText;

		/// <summary>Friend list tabs, indexed by listKindId; the selected one is not clickable.</summary>
		public Button[] friendTabs;

		public bool IsActivePresentBadge { get { return presentBadge.activeSelf; } }
		public bool IsActiveChallengeBadge { get { return challengeBadge.activeSelf; } }

		public void ActivatePresentBadge(bool active)
		{
			presentBadge.SetActive(active);
		}

		public void ActivateChallengeBadge(bool active)
		{
			challengeBadge.SetActive(active);
		}

		/// <summary>
		/// Shows or hides the number of benes received; immediate jumps to the end of the clip.
		/// </summary>
		public void ActivateBeneCountTicker(bool active, bool immediate)
		{
			if (active)
			{
				beneCountText.text = WebApiManager.BeneCount.ToString();
			}
			beneCountTicker.Play(active ? "IN" : "OUT", 0, immediate ? 1f : 0f);
		}

		public void ActivateFriendTab(int tabId)
		{
			for (int i = 0; i < friendTabs.Length; i++)
			{
				friendTabs[i].interactable = (i != tabId);
			}
		}

		public void EnableDiaPurchaseButton(bool enable)
		{
			diamond.EnablePlusButton(enable);
		}
	}
}

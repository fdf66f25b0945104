using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UI;
using UI.Home;
using Mansion3d;

namespace UI.Home
{
	public partial class UIHeader : MonoBehaviour
	{
		public void ActivateBeneCountTicker(bool arg0, bool arg1) { throw new System.NotImplementedException(); }
		public void ActivateChallengeBadge(bool arg0) { throw new System.NotImplementedException(); }
		public void ActivateFriendTab(int tabId) { throw new System.NotImplementedException(); }
		public void ActivatePresentBadge(bool arg0) { throw new System.NotImplementedException(); }
		public TextMeshProUGUI charaName { get; set; }
		public void EnableDiaPurchaseButton(bool arg0) { throw new System.NotImplementedException(); }
		public bool IsActiveChallengeBadge { get; set; }
		public bool IsActivePresentBadge { get; set; }
		public TextMeshProUGUI itemName { get; set; }
		public TextMeshProUGUI itemSide { get; set; }
		public TextMeshProUGUI itemType { get; set; }
		public UICoin UIHeaderCoin { get; set; }
		public UIPoint UIHeaderPoint { get; set; }
		public UIRank rank { get; set; }
		public Image storyCardBanner { get; set; }
		public TextMeshProUGUI storyCardProgress { get; set; }
	}
}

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
	public partial class PageBase : MonoBehaviour
	{
		public static float PAGE_WIDTH { get; set; }
		public bool DiscardCache { get; set; }
		public bool IsReady { get; set; }
		public bool IsSelected { get; set; }
		public PageId Selected { get; set; }
		public PageId Previous { get; set; }
		public virtual void SetActive(bool active) { throw new System.NotImplementedException(); }
		public virtual void Leave() { throw new System.NotImplementedException(); }
		public virtual void OnClicked(HomeScene.ButtonId id) { throw new System.NotImplementedException(); }
		public virtual void OpenSpotTutorial() { throw new System.NotImplementedException(); }
		protected virtual void OnEnable() { throw new System.NotImplementedException(); }
		public int GetButtonId(string[] buttonNames, string name) { throw new System.NotImplementedException(); }
	}
}

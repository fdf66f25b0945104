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

namespace UI
{
	public partial class TutorialPopup : MonoBehaviour
	{
		public bool IsShowing { get; set; }
		public void SetImage(Sprite sprite) { throw new System.NotImplementedException(); }
		public void ShowMenu(string text) { throw new System.NotImplementedException(); }
	}
}

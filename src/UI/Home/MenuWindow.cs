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
	public partial class MenuWindow : MonoBehaviour
	{
		public void Close() { throw new System.NotImplementedException(); }
		public IEnumerator CloseInputWindow() { throw new System.NotImplementedException(); }
		public bool IsOpenInputWindow { get; set; }
		public bool IsReady { get; set; }
		public IEnumerator Open() { throw new System.NotImplementedException(); }
		public MenuWindow.Menu Id { get; set; }
		public enum Menu
		{
			Main,
		}
	}
}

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
	public partial class UIRank : MonoBehaviour
	{
		public void ForceUpdate() { throw new System.NotImplementedException(); }
		public void ZoomIn(float arg0) { throw new System.NotImplementedException(); }
		public void ZoomOut(float arg0) { throw new System.NotImplementedException(); }
		public Transform Center { get; set; }
	}
}

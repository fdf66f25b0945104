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

namespace Mansion3d
{
	public partial class MansionCamera : MonoBehaviour
	{
		public void ConvergeZoom() { throw new System.NotImplementedException(); }
		public bool IsZoom { get; set; }
		public bool IsZoomed { get; set; }
		public bool Zoom(MansionRoom room) { throw new System.NotImplementedException(); }
		public Camera camera { get; set; }
	}
}

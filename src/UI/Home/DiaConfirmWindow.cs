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
	public partial class DiaConfirmWindow : MonoBehaviour
	{
		public IEnumerator Close() { throw new System.NotImplementedException(); }
		public IEnumerator Open(string text, int diac, int heartc) { throw new System.NotImplementedException(); }
		public static int Result { get; set; }
	}
}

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
	public partial class LoginBonusWindow : MonoBehaviour
	{
		public IEnumerator Close() { throw new System.NotImplementedException(); }
		public bool IsReady { get; set; }
		public IEnumerator Open(int login_bonus_id) { throw new System.NotImplementedException(); }
	}
}

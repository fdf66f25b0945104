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
	public partial class FadeController : MonoBehaviour
	{
		public FadeController.EState CurrentState { get; set; }
		public void StartState(FadeController.EState black, bool arg1, float arg2) { throw new System.NotImplementedException(); }
		public void StartState(FadeController.EState fadeOut, bool arg1) { throw new System.NotImplementedException(); }
		public enum EState
		{
			FadeIn,
			FadeOut,
			Black,
			BlackAndLoading,
			None,
		}
	}
}

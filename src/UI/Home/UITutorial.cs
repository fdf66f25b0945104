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
	public partial class UITutorial : MonoBehaviour
	{
		public void ActivateFxBackButton(bool arg0) { throw new System.NotImplementedException(); }
		public void ActivateFxNextButton(bool arg0) { throw new System.NotImplementedException(); }
		public void ActivateFxRoom(bool arg0) { throw new System.NotImplementedException(); }
		public IEnumerator CoSetStep(UITutorial.StepId battle3) { throw new System.NotImplementedException(); }
		public bool IsActiveFx { get; set; }
		public bool IsBattle3 { get; set; }
		public bool IsGacha { get; set; }
		public bool IsMansion { get; set; }
		public bool IsStart { get; set; }
		public IEnumerator PopupAndWait(int arg0) { throw new System.NotImplementedException(); }
		public void SetStep(UITutorial.StepId mansion) { throw new System.NotImplementedException(); }
		public enum StepId
		{
			Completed,
			Gacha,
			Battle3,
			Battle1,
			Battle2,
			Start,
			Mansion,
		}
	}
}

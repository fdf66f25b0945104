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

public partial class ComboPopup : MonoBehaviour
{
	public float HideAnimDuration { get; set; }
	public bool IsPlayingHide { get; set; }
	public void ShowCombo(int comboCount, Vector3 position) { throw new System.NotImplementedException(); }
	public void StartHide() { throw new System.NotImplementedException(); }
	public void StartHide(float comboTimer) { throw new System.NotImplementedException(); }
}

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

public partial class DamagePopup : MonoBehaviour
{
	public bool IsVisible { get; set; }
	public void SetBasePos(Vector3 position) { throw new System.NotImplementedException(); }
	public void ShowBlue(ulong damage) { throw new System.NotImplementedException(); }
	public void ShowYellow(int coin) { throw new System.NotImplementedException(); }
}

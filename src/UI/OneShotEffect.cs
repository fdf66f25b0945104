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

public partial class OneShotEffect : MonoBehaviour
{
	public bool IsComplete { get; set; }
	public void PlayEffect() { throw new System.NotImplementedException(); }
	public void PlayEffect(float arg0) { throw new System.NotImplementedException(); }
	public void SetLockPos(bool arg0, Vector3 arg1) { throw new System.NotImplementedException(); }
}

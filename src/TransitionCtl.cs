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

public partial class TransitionCtl
{
	public TransitionCtl(Transform fadeRoot) { }
	public void In() { throw new System.NotImplementedException(); }
	public bool IsInCompleted { get; set; }
	public bool IsNone { get; set; }
	public bool IsOut { get; set; }
	public bool IsOutCompleted { get; set; }
	public void Out() { throw new System.NotImplementedException(); }
	public void OutSlow() { throw new System.NotImplementedException(); }
	public void Reset(bool arg0) { throw new System.NotImplementedException(); }
	public void Reset() { throw new System.NotImplementedException(); }
	public void SetFadeRoot(Transform fadeRoot) { throw new System.NotImplementedException(); }
	public void Update() { throw new System.NotImplementedException(); }
}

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

public partial class UICutIn : MonoBehaviour
{
	public void Activate(CharaController model, CharacterTalk talk, float delay, float duration, Func<bool> endCondition = null) { throw new System.NotImplementedException(); }
	public void Activate(CharaController model, string text, ECharaMotion motion, string face, float delay, float duration, Func<bool> endCondition = null) { throw new System.NotImplementedException(); }
	public void Deactivate() { throw new System.NotImplementedException(); }
	public bool ForceSkip { get; set; }
	public bool IsIn { get; set; }
	public bool IsInCompleted { get; set; }
	public bool IsPlaying { get; set; }
	public void SetAllowSkip(bool arg0) { throw new System.NotImplementedException(); }
	public void SetCanvasOverride(bool arg0) { throw new System.NotImplementedException(); }
	public void SetName(string name) { throw new System.NotImplementedException(); }
}

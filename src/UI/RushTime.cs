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

public partial class RushTime : MonoBehaviour
{
	public void EndRushEffects() { throw new System.NotImplementedException(); }
	public float EndRushTime() { throw new System.NotImplementedException(); }
	public bool IsIntroDone { get; set; }
	public void PlayHitEffect() { throw new System.NotImplementedException(); }
	public void StartRushTime() { throw new System.NotImplementedException(); }
	public void StartRushTimeIntro(ModelControl arg0, ModelControl arg1, PuzzleBoss bossPortrait, float battleTimer) { throw new System.NotImplementedException(); }
	public void PauseLoopSE() { throw new System.NotImplementedException(); }
	public void ResumeLoopSE() { throw new System.NotImplementedException(); }
}

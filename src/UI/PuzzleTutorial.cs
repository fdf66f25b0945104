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

public partial class PuzzleTutorial : MonoBehaviour
{
	public void AddMatchCount(int arg0) { throw new System.NotImplementedException(); }
	public bool AllowRot { get; set; }
	public bool AllowRush { get; set; }
	public bool BlockControl { get; set; }
	public bool BlockSkills { get; set; }
	public bool BossImmunity { get; set; }
	public HexSpace FixedSwapSpace { get; set; }
	public float FollowUpMult { get; set; }
	public bool NoBombs { get; set; }
	public bool NoSkills { get; set; }
	public float OverrideRushTime { get; set; }
	public bool PauseGame { get; set; }
	public void Setup(PuzzleStage arg0, StageInfo stageInfo) { throw new System.NotImplementedException(); }
	public int[] SpawnList { get; set; }
}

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

public partial class PuzzleChara
{
	public float AttackMultiplier { get; set; }
	public EPanelColor ColorType { get; set; }
	public int PopCount { get; set; }
	public PuzzleSkillBase Skill { get; set; }
	public GameObject SkillPrefab { get; set; }
	public bool UseSecondaryColor { get; set; }
	public UnitInfo Chara { get; set; }
}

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

public partial class CharaController : MonoBehaviour
{
	public void LoadModelForMotion(ECharaMotion atk) { throw new System.NotImplementedException(); }
	public void PlayMotion(ECharaMotion atk) { throw new System.NotImplementedException(); }
	public bool IsPlayingSuccessfully { get; set; }
	public CharaModel GetModelData(ECharaMotion motion) { throw new System.NotImplementedException(); }
	public partial class MotionData
	{
		public Vector3 CutinOffset { get; set; }
	}
}

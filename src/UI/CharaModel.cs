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

public partial class CharaModel : MonoBehaviour
{
	public void AddMotionData(CharaController.MotionData arg0) { throw new System.NotImplementedException(); }
	public void PlayMotion(ECharaMotion type, float start) { throw new System.NotImplementedException(); }
	public CharaController.MotionData GetMotionData(ECharaMotion motion) { throw new System.NotImplementedException(); }
}

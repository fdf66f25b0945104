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

public partial class PieceVisualData : MonoBehaviour
{
	public Sprite CharaTexture { get; set; }
	public GameObject EraseEffect { get; set; }
	public bool UseBoss1Tex { get; set; }
	public bool UseBoss2Tex { get; set; }
	public Sprite BaseTexture { get; set; }
	public Sprite OverlayTexture { get; set; }
}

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

public partial class GachaKindInfo
{
	public GachaKindInfo(GachaKind kind, int num) { }
	public GachaKindInfo(GachaKind kind, int num, int id) { }
	public int id { get; set; }
	public bool IsPaidDia { get; set; }
	public int num { get; set; }
	public GachaKind kind { get; set; }
}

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

public partial class PrizeInfo
{
	public PrizeInfo() { }
	public bool boxget { get; set; }
	public PrizeGroup Group { get; set; }
	public int Id { get; set; }
	public int Num { get; set; }
	public float rate { get; set; }
	public int Remain { get; set; }
	public ulong UnitId { get; set; }
	public ulong order { get; set; }
	public int BoxId { get; set; }
	public bool PickupFlag { get; set; }
}

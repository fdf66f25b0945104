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

public partial class GachaConsumeTicket
{
	public GachaConsumeTicket() { }
	public int Id { get; set; }
	public int Num { get; set; }
	public int Num10 { get; set; }
}

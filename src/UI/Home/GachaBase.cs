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

public partial class GachaBase : UI.Home.PageBase
{
	public bool IsBusy { get; set; }
	public Sprite[] priceIcon { get; set; }
	public virtual void OpenConfirm(GachaInfo info, GachaKindInfo kind) { throw new System.NotImplementedException(); }
	public virtual void OpenDetail(GachaInfo info) { throw new System.NotImplementedException(); }
}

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

public partial class PurchasingManager : EngineSingleton<PurchasingManager>
{
	public static bool IsDone { get; set; }
	public static bool IsError { get; set; }
	public void Setup(WebApiManager.M_Product[] info) { throw new System.NotImplementedException(); }
	public static PurchasingManager.Receipt[] CheckUnverifiedReceipt() { throw new System.NotImplementedException(); }
	public static PurchaseFailureReason FailureReason { get; set; }
	public static Product Purchase(string product_key, string payload) { throw new System.NotImplementedException(); }
	public static List<PurchasingManager.Receipt> PurchasingReceipt { get; set; }
	public partial class Receipt
	{
	}
}

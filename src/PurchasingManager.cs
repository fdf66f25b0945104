using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 課金管理. Purchases go to the store; a paid purchase leaves a receipt, kept in the saved
/// receipt file until the server has verified it.
/// </summary>
public class PurchasingManager : EngineSingleton<PurchasingManager>
{
	[Serializable]
	public class Receipt
	{
		public string product_key;
		public string transaction_id;
		public string payload;
		public string receipt;
	}

	/// <summary>False while a purchase waits for the store.</summary>
	public static bool IsDone { get; private set; } = true;
	public static bool IsError { get; private set; }
	public static PurchaseFailureReason FailureReason { get; private set; }
	/// <summary>The receipts of this session's paid purchases, the last one last.</summary>
	public static List<Receipt> PurchasingReceipt { get; private set; } = new List<Receipt>();

	/// <summary>
	/// Registers the products with the store.
	/// </summary>
	public void Setup(WebApiManager.M_Product[] info)
	{
		Store.Initialize(Array.ConvertAll(info, c => c.product_key));
	}

	/// <summary>
	/// Starts buying product_key; null when the store cannot sell now. IsDone turns true with the
	/// store's answer.
	/// </summary>
	public static Product Purchase(string product_key, string payload)
	{
		if (!Store.IsInitialized || !IsDone)
		{
			return null;
		}
		IsDone = false;
		IsError = false;
		Store.Purchase(product_key, payload, (transactionId, receipt, failure) =>
		{
			if (failure.HasValue)
			{
				IsError = true;
				FailureReason = failure.Value;
			}
			else
			{
				var r = new Receipt();
				r.product_key = product_key;
				r.transaction_id = transactionId;
				r.payload = payload;
				r.receipt = receipt;
				PurchasingReceipt.Add(r);
				saveUnverified(r);
			}
			IsDone = true;
		});
		return new Product();
	}

	/// <summary>
	/// Receipts paid for but not yet verified by the server, or null when there are none.
	/// </summary>
	public static Receipt[] CheckUnverifiedReceipt()
	{
		var saved = AppSettings.tempReceipt.receipt;
		if (saved == null || saved.Length == 0)
		{
			return null;
		}
		return Array.ConvertAll(saved, c => JsonUtility.FromJson<Receipt>(c));
	}

	/// <summary>
	/// Called once the server has accepted receipt; it is no longer kept.
	/// </summary>
	public static void Verified(Receipt receipt)
	{
		var saved = new List<string>(AppSettings.tempReceipt.receipt ?? new string[0]);
		saved.RemoveAll(c => JsonUtility.FromJson<Receipt>(c).transaction_id == receipt.transaction_id);
		AppSettings.tempReceipt.receipt = saved.ToArray();
		AppSettings.tempReceipt.Save();
	}

	static void saveUnverified(Receipt receipt)
	{
		var saved = new List<string>(AppSettings.tempReceipt.receipt ?? new string[0]);
		saved.Add(JsonUtility.ToJson(receipt));
		AppSettings.tempReceipt.receipt = saved.ToArray();
		AppSettings.tempReceipt.Save();
	}
}

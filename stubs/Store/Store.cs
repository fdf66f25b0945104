// Stand-in for the app store that Unity IAP talks to. It knows the products it was given and
// answers every purchase unpaid (PaymentDeclined).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class Store
	{
		static HashSet<string> products = new HashSet<string>();

		public static bool IsInitialized { get; private set; }

		public static void Initialize(IEnumerable<string> productIds)
		{
			products = new HashSet<string>(productIds);
			IsInitialized = true;
		}

		/// <summary>
		/// Answers through done: a transaction id and a receipt when paid, else the failure.
		/// </summary>
		public static void Purchase(string productId, string payload, Action<string, string, PurchaseFailureReason?> done)
		{
			if (!IsInitialized)
			{
				done(null, null, PurchaseFailureReason.PurchasingUnavailable);
			}
			else if (!products.Contains(productId))
			{
				done(null, null, PurchaseFailureReason.ProductUnavailable);
			}
			else
			{
				done(null, null, PurchaseFailureReason.PaymentDeclined);
			}
		}
	}
}

// Stand-in for the app store that Unity IAP talks to. It knows the products it was given and
// answers every purchase unpaid (PaymentDeclined); only a test's own call to PayNextPurchase makes
// the next purchase succeed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class Store
	{
		static HashSet<string> products = new HashSet<string>();
		static bool payNext;
		static int transactions;

		public static bool IsInitialized { get; private set; }

		public static void Initialize(IEnumerable<string> productIds)
		{
			products = new HashSet<string>(productIds);
			IsInitialized = true;
		}

		/// <summary>Test use only: the next purchase of a known product is paid.</summary>
		public static void PayNextPurchase()
		{
			payNext = true;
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
			else if (!payNext)
			{
				done(null, null, PurchaseFailureReason.PaymentDeclined);
			}
			else
			{
				payNext = false;
				var transactionId = "T" + (++transactions);
				done(transactionId, "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"" + payload + "\"}", null);
			}
		}
	}
}

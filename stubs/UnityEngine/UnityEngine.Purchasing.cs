using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public partial class Product
	{
	}
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
}

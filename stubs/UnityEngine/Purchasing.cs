// Stand-in for the Unity engine's in-app purchasing types that the game names; no store is here.
namespace UnityEngine.Purchasing
{
	public class Product { }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
}

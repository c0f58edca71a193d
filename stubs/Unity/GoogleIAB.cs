// Stand-in for Prime31 Google In-App Billing (GoogleIAB, GooglePurchase, namespace P31.AliceDefine).
// It answers unpaid: the account owns nothing unless a test puts a purchase in (testAddOwnedPurchase);
// queryInventory finds the owned ones, consumeProduct succeeds only for an owned sku and removes it.
using System;
using System.Collections.Generic;

namespace P31.AliceDefine {
	// The game only imports this namespace; a namespace with no type is not visible from another assembly.
	internal class AliceDefinePlaceholder {
	}
}

public class GooglePurchase {
	public string productId { get; private set; }

	public GooglePurchase(string productId) {
		this.productId = productId;
	}
}

public static class GoogleIAB {
	static readonly List<GooglePurchase> s_owned = new List<GooglePurchase>();

	// the results, for the billing event manager (not joined yet: nobody listens)
	internal static event Action<List<GooglePurchase>> inventoryQueried;
	internal static event Action<bool, string> productConsumed;

	public static void init(string publicKey) {
	}

	public static void queryInventory(string[] skus) {
		List<GooglePurchase> found = s_owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
		if (inventoryQueried != null)
			inventoryQueried(found);
	}

	public static void consumeProduct(string sku) {
		int i = s_owned.FindIndex(p => p.productId == sku);
		if (i >= 0)
			s_owned.RemoveAt(i);
		if (productConsumed != null)
			productConsumed(i >= 0, sku);
	}

	// Test hook: the account now owns one purchase of sku.
	public static void testAddOwnedPurchase(string sku) {
		s_owned.Add(new GooglePurchase(sku));
	}
}

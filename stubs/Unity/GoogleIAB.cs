// Stand-in for Prime31 Google In-App Billing (GoogleIAB, GooglePurchase, GoogleIABManager, namespace Prime31).
// It answers unpaid: every purchase fails; the account owns nothing unless a test puts a purchase in (testAddOwnedPurchase);
// queryInventory finds the owned ones, consumeProduct succeeds only for an owned sku and removes it. As from the store,
// the answers come later: GoogleIABManager raises its events 15 frames (half a second) after the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	// The game only imports this namespace; a namespace with no type is not visible from another assembly.
	internal class Placeholder {
	}
}

public class GooglePurchase {
	/// <summary>
	/// Only the sku is kept. Prime31's purchase also carries the order id, token, signature and
	/// state.
	/// </summary>
	public string productId { get; private set; }

	public GooglePurchase(string productId) {
		this.productId = productId;
	}
}

public static class GoogleIAB {
	static readonly List<GooglePurchase> s_owned = new List<GooglePurchase>();

	public static void init(string publicKey) {
	}

	public static void queryInventory(string[] skus) {
		List<GooglePurchase> found = s_owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
		GoogleIABManager.answer(() => GoogleIABManager.raise(GoogleIABManager.queryInventorySucceededEvent, found));
	}

	public static void purchaseProduct(string sku) {
		GoogleIABManager.answer(() => GoogleIABManager.raise(GoogleIABManager.purchaseFailedEvent, "Purchase failed: unpaid (" + sku + ")"));
	}

	public static void consumeProduct(string sku) {
		GooglePurchase p = s_owned.Find(o => o.productId == sku);
		s_owned.Remove(p);
		if (p != null)
			GoogleIABManager.answer(() => GoogleIABManager.raise(GoogleIABManager.consumePurchaseSucceededEvent, p));
		else
			GoogleIABManager.answer(() => GoogleIABManager.raise(GoogleIABManager.consumePurchaseFailedEvent, "Item not owned: " + sku));
	}

	// Test hook: the account now owns one purchase of sku.
	public static void testAddOwnedPurchase(string sku) {
		s_owned.Add(new GooglePurchase(sku));
	}
}

// Prime31's event manager: a kept object made on first use; the store's answers reach the listeners through its events.
public class GoogleIABManager : MonoBehaviour {
	/// <summary>
	/// Prime31's query event also passes the sku details; here only the owned purchases are passed.
	/// </summary>
	public static Action<List<GooglePurchase>> queryInventorySucceededEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager s_instance;
	readonly List<KeyValuePair<int, Action>> m_answers = new List<KeyValuePair<int, Action>>();

	internal static void answer(Action a) {
		if (s_instance == null) {
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<GoogleIABManager>();
		}
		s_instance.m_answers.Add(new KeyValuePair<int, Action>(Engine.FrameCount + 15, a));
	}

	// listeners whose object is gone (an engine reset between tests) are skipped
	internal static void raise<T>(Action<T> e, T arg) {
		if (e != null)
			foreach (Action<T> d in e.GetInvocationList())
				if (!(d.Target is UnityEngine.Object) || (UnityEngine.Object)d.Target != null)
					d(arg);
	}

	void Update() {
		List<KeyValuePair<int, Action>> due = m_answers.FindAll(a => a.Key <= Engine.FrameCount);
		m_answers.RemoveAll(a => a.Key <= Engine.FrameCount);
		foreach (KeyValuePair<int, Action> a in due)
			a.Value();
	}
}

/*
 * Routes GoogleIABManager events for as long as the component is enabled. A purchase success only
 * requests consumption. A consume result goes to an open restore panel when one is found, and
 * otherwise to the GameBasic on the GameState object. Inventory results go to the lobby, and
 * purchase failures go to GameBasic. Each target is looked up when its event arrives, and a
 * missing target makes the handler do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

// 구글 결제 리스너 (GameLobby.m_objPurchaseListener[0]) : Prime31 GoogleIABManager 의 이벤트를 로비와 복구창 (panel/PanelQueryInvetory) 에 전한다.
// 결제가 끝나면 바로 소모 (consume) 시키고, 소모 결과로 골드/캣닢을 준다.
public class GooglePurchaseListener : MonoBehaviour
{
	void OnEnable()
	{
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}

	/// <summary>
	/// Removing the same handlers stops the static events from calling a disabled or destroyed
	/// listener.
	/// </summary>
	void OnDisable()
	{
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

	GameBasic get_gamestate()
	{
		GameObject obj = GameObject.FindWithTag("GameState");
		return obj != null ? obj.GetComponent<GameBasic>() : null;
	}

	// 복구창이 열려 있으면 소모 결과는 복구창이 받는다
	UIPanelQueryInvetory get_queryinventory()
	{
		// FindObjectsOfType skips inactive objects, so an inactive restore panel doesn't take the
		// result, and it goes to GameBasic instead.
		Object[] panels = FindObjectsOfType(typeof(UIPanelQueryInvetory));
		return panels.Length > 0 ? (UIPanelQueryInvetory)panels[0] : null;
	}

	void queryInventorySucceededEvent(List<GooglePurchase> purchases)
	{
		GameLobby lobby = GameLobby.GetLobby();
		if (lobby != null)
			lobby.success_queryinventory_purchase(purchases);
	}

	void purchaseSucceededEvent(GooglePurchase purchase)
	{
		// No reward is given here; the grant follows the consume result, and a consume that fails
		// arrives at consumePurchaseFailedEvent.
		GoogleIAB.consumeProduct(purchase.productId);
	}

	void purchaseFailedEvent(string error)
	{
		GameBasic gs = get_gamestate();
		if (gs != null)
			gs.failed_purchase(error);
	}

	void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		UIPanelQueryInvetory panel = get_queryinventory();
		if (panel != null) {
			panel.ResultConsumeProduct(true, purchase.productId);
			return;
		}
		GameBasic gs = get_gamestate();
		if (gs != null)
			gs.success_purchase(true, purchase.productId);
	}

	void consumePurchaseFailedEvent(string error)
	{
		UIPanelQueryInvetory panel = get_queryinventory();
		if (panel != null) {
			// On failure, the error text is passed where the product id goes on success, with
			// false marking it as a failure.
			panel.ResultConsumeProduct(false, error);
			return;
		}
		GameBasic gs = get_gamestate();
		if (gs != null)
			gs.success_purchase(false, error);
	}
}

/*
 * Consumes pending Google in-app purchases one at a time. The static _Purchases list is filled
 * elsewhere, and Start sends the first consume request. Each ResultConsumeProduct call credits the
 * lobby on success or shows an error box, then requests the next purchase or hides the panel once
 * the list is empty. Disabling the panel clears the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPanelQueryInvetory:MonoBehaviour {
    public static List<GooglePurchase> _Purchases = new List<GooglePurchase>();

	public GameObject m_objLoading;
    
    void Awake() {
    }
    
    void OnDisable() {
        _Purchases.Clear();
    }
	// Use this for initialization
	void Start () {
        if ( _Purchases.Count == 0 ) {
            gameObject.SetActive(false);
            return;
        }
		m_objLoading.SetActive(true);
        
		GoogleIAB.consumeProduct(_Purchases[0].productId);
        // Each entry is removed as soon as its request is sent, so the list holds only purchases
        // not yet requested.
        _Purchases.RemoveAt(0);       
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void ResultConsumeProduct(bool isSuccess, string productID) {
		if (isSuccess) {
			GameObject obj = GameObject.FindWithTag("GameState");
			GameLobby lobby = obj.GetComponent<GameLobby>();
            if ( lobby != null )
				lobby.processPurcaseProduct(productID);
		}
		else {
			UIPanelMessagebox.ShowMessagebox(GameLobby.GetLobby().m_cameras[0].transform, "Purchase Failed!\nPlease restart game.");
		}
        
        if ( _Purchases.Count > 0 ) {
            GoogleIAB.consumeProduct(_Purchases[0].productId);
            _Purchases.RemoveAt(0);            
        }
        else
            gameObject.SetActive(false);
    }
}

using UnityEngine;

// 은행 (panel/PanelCash, GameLobby.m_panels[1]) : 골드와 캣닢을 보여주고, 상품 버튼을 누르면 로딩창을 띄우고 구글 결제를 요청한다.
// 결과는 결제 리스너가 GameLobby.success_purchase / failed_purchase 로 알려준다. 닫기는 butBackToWorld (GameLobby).
public class UIPanelCash : MonoBehaviour
{
	public UILabel m_strGold = null;
	public UILabel m_strCatnib = null;
	public GameObject[] m_BtnGold = null;		// com.wildcats.gold00 ~ gold04
	public GameObject[] m_BtnCatnip = null;		// com.wildcats.catnip00 ~ catnip04

	void Awake()
	{
		for (int i=0; i<m_BtnGold.Length; i++) { define.Instance.AddClickEventListener(m_BtnGold[i], onClickBuy); }
		for (int i=0; i<m_BtnCatnip.Length; i++) { define.Instance.AddClickEventListener(m_BtnCatnip[i], onClickBuy); }
	}

	void OnEnable()
	{
		set_shoptext();
	}

	void set_shoptext()
	{
		// Only the display is clamped, to 999999 gold and 9999 catnip; the stored amounts are
		// untouched.
		m_strGold.text = Mathf.Clamp(define._coin,0,999999).ToString();
		m_strCatnib.text = Mathf.Clamp(define._catnip,0,9999).ToString();
	}

	void onClickBuy(GameObject go)
	{
		GameLobby lobby = GameLobby.GetLobby();
		lobby.play_wave(0);

		int idx = System.Array.IndexOf(m_BtnGold, go);
		// The button's array position becomes the two-digit product suffix: gold button index 3
		// buys com.wildcats.gold03. Buttons not in m_BtnGold are looked up in m_BtnCatnip.
		string productID = idx >= 0 ? string.Format("com.wildcats.gold{0:00}", idx) : string.Format("com.wildcats.catnip{0:00}", System.Array.IndexOf(m_BtnCatnip, go));

		// Nothing here hides the loading panel again.
		lobby.m_panelLoading.SetActive(true);
		GoogleIAB.purchaseProduct(productID);
	}
}

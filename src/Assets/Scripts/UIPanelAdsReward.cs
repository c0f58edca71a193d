using UnityEngine;

// 동영상 광고 보상창 (panel/PanelAdsReward) : GameLobby 가 initialize 를 보내면 골드를 주고 저장한다. 확인 버튼으로 닫는다.
public class UIPanelAdsReward : MonoBehaviour
{
	public const int CONST_REWARD_GOLD = 300;

	public UILabel m_strGold = null;
	public GameObject m_BtnOK = null;

	void Awake()
	{
		define.Instance.AddClickEventListener(m_BtnOK, onClickOK);
	}

	/// <summary>
	/// Every call adds 300 coins and saves, so sending initialize twice pays twice.
	/// </summary>
	void initialize()
	{
		define._coin += CONST_REWARD_GOLD;
		define.Instance.save_information();
		m_strGold.text = "+" + CONST_REWARD_GOLD.ToString();

		GameLobby lobby = GameLobby.GetLobby();
		if (lobby != null) {
			lobby.play_wave(4);
			lobby.set_shoptext();
		}
	}

	void onClickOK(GameObject go)
	{
		Destroy(gameObject);
	}
}

using UnityEngine;

// 이벤트 지역 안내창 (panel/PanelEvent) : 홀수 이벤트는 3분 제한 미션, 짝수는 특별 전투. 이기면 보상 아이템을 준다.
// 확인은 butMissonYES / butMissonNO 버튼이 GameLobby 로 보낸다.
public class UIPanelEvent : MonoBehaviour
{
	static readonly int[] m_rewards = { 118, 119, 117, 116, 114, 115, 113, 150, 120 };	// eventno 1..9

	public UISysFontLabel m_strMission;
	public UISysFontLabel m_strReward;

	public bool initialize(int worldno, aArea area)
	{
		int no = area.eventno;
		// Odd eventno gives type 1, even gives type 2.
		GameLobby._Eventtype = (no % 2 == 1) ? 1 : 2;
		// eventno starts at 1. Event 1 gets item 118, event 9 gets 120, and event 10 wraps back to
		// 118.
		GameLobby._Reward = ItemSlot.create(m_rewards[(no - 1) % m_rewards.Length]);

		m_strMission.Text = define.Instance.get_string(584 + no);
		m_strReward.Text = define.Instance.get_string(GameLobby._Reward.idx);
		return true;
	}
}

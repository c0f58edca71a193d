using UnityEngine;
using System.Collections.Generic;

// 이벤트 지역 안내창 (panel/PanelEvent) : 3분 안에 깨면 보상 아이템을 준다.
// 확인은 butMissonYES / butMissonNO 버튼이 GameLobby 로 보낸다.
public class UIPanelEvent : MonoBehaviour
{
	const int MagicTicketIdx = 153;		// UIPanelForge 와 같은 값

	public UISysFontLabel m_strMission;
	public UISysFontLabel m_strReward;

	public bool initialize(int worldno, aArea area)
	{
		GameLobby._Eventtype = 1;		// 3분 제한 미션
		GameLobby._Reward = null;

		int reward = get_rewardidx(worldno, area.eventno);
		if (reward > 0)
			GameLobby._Reward = ItemSlot.create(reward);

		string mission = define.Instance.get_string(623);
		if (mission.Length == 0)
			mission = "Defeat every enemy within 3 minutes!";
		string title = define.Instance.get_string(624);
		if (title.Length == 0)
			title = "Reward: ";

		if (m_strMission != null)
			m_strMission.Text = mission;
		if (m_strReward != null)
			m_strReward.Text = (reward > 0) ? title + define.Instance.get_string(reward) : "";
		return true;
	}

	// 보상 : 희귀 장비 (rank 8 이상) 중에서 월드와 이벤트 번호로 고른다. 없으면 매직티켓.
	int get_rewardidx(int worldno, int eventno)
	{
		List<aItem> rares = new List<aItem>();
		foreach (aItem it in ItemData.arrays)
		{
			if (it.kind < GameDefine.ITEM_TYPE.MagicTicket && it.rank >= 8)
				rares.Add(it);
		}
		if (rares.Count > 0)
		{
			int n = (worldno * 4 + eventno - 1) % rares.Count;
			if (n < 0) n += rares.Count;
			return rares[n].idx;
		}
		if (ItemData.arrays.Count >= MagicTicketIdx)
			return MagicTicketIdx;
		return 0;
	}
}

// Stand-in for the prefab files of the bank, the purchase restore and the video reward (panel/PanelCash,
// panel/PanelQueryInvetory, panel/PanelAdsReward); with UNITY_INTERNET=1 it starts the web server stand-in and maps www.games-server.example to it.
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterOnline()
	{
		Engine.RegisterPrefab("panel/PanelCash", PanelCash);
		Engine.RegisterPrefab("panel/PanelQueryInvetory", () => {
			UIPanelQueryInvetory p = Kit.Obj<UIPanel>("PanelQueryInvetory", null).gameObject.AddComponent<UIPanelQueryInvetory>();
			p.m_objLoading = Kit.Obj("Loading", p.transform);
			return p.gameObject;
		});
		Engine.RegisterPrefab("panel/PanelAdsReward", () => {
			UIPanelAdsReward p = Kit.Obj<UIPanel>("PanelAdsReward", null).gameObject.AddComponent<UIPanelAdsReward>();
			p.m_strGold = Kit.Obj<UILabel>("labAdsRewardGold", p.transform);
			p.m_BtnOK = Clickable("BtnAdsRewardOK", p.transform, 0, -100);
			return p.gameObject;
		});
		if (Application.internetReachability == NetworkReachability.NotReachable) return;
		ResourceServer.Start();
		Engine.MapHost("www.games-server.example", ResourceServer.Address);
	}

	static GameObject PanelCash()
	{
		UIPanelCash p = Kit.Obj<UIPanel>("PanelCash", null).gameObject.AddComponent<UIPanelCash>();
		p.m_strGold = Kit.Obj<UILabel>("labBankGold", p.transform, -200, 250);
		p.m_strCatnib = Kit.Obj<UILabel>("labBankCatnip", p.transform, 200, 250);
		p.m_BtnGold = new GameObject[5];
		p.m_BtnCatnip = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			p.m_BtnGold[i] = Clickable(string.Format("BtnGold{0:00}", i), p.transform, -400 + i * 200, 100);
			p.m_BtnCatnip[i] = Clickable(string.Format("BtnCatnip{0:00}", i), p.transform, -400 + i * 200, -100);
		}
		Kit.Button("butBackToWorld", p.transform, 400, 250);
		return p.gameObject;
	}
}

// Stand-in for the Unity scene GameLobby and the prefabs it loads (panel/PanelEvent, prefabs/fightstart).
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterLobby()
	{
		Engine.RegisterScene("GameLobby", GameLobby);
		Engine.RegisterPrefab("panel/PanelEvent", PanelEvent);
		Engine.RegisterPrefab("prefabs/fightstart", () => Kit.Obj<UISprite>("fightstart", null).gameObject);
	}

	static void GameLobby()
	{
		GameLobby s = Kit.Root<GameLobby>("GameLobby");
		Camera cam = UICamera(s.transform);
		Transform ui = cam.transform;
		s.m_cameras = new Camera[] { cam };
		s.m_uicamera = cam.gameObject.AddComponent<UICamera>();
		s.m_panels = new UIPanel[9];
		s.m_panels[0] = Kit.Obj<UIPanel>("World", ui);
		Transform w = s.m_panels[0].transform;
		s.m_worldtitle = Kit.Obj<UISysFontLabel>("labWorldTitle", w, 0, 280);
		s.m_strGold = Kit.Obj<UILabel>("labGold", w, 300, 280);
		s.m_strCatnib = Kit.Obj<UILabel>("labCatnip", w, 400, 280);
		s.m_waveselect = new UIAnchor[4];
		for (int i = 0; i < 4; i++) {
			s.m_waveselect[i] = Kit.Obj<UIAnchor>("World" + i, w);
			RegenData r = new RegenData();
			r.read_areainfo(i);
			for (int j = 0; j < r.areas.Count; j++)
				Kit.ImageButton(string.Format("butWave{0:00}", j), s.m_waveselect[i].transform, -405 + j % 10 * 90, 180 - j / 10 * 100);
		}
		s.m_wavechoice = Kit.Obj<UISprite>("WaveChoice", w);
		s.m_butGoBattle = Kit.ImageButton("butGoBattle", w, 380, -160, 160, 80);
		string[] bottom = { "BtnGoTitle", "BtnGoShop", "BtnGoArmory", "BtnGoSkills", "BtnGoHeros", "BtnGoBank" };
		GameObject[] b = new GameObject[6];
		for (int i = 0; i < 6; i++) b[i] = Clickable(bottom[i], w, -400 + i * 100, -270);
		s.m_BtnGoTitle = b[0]; s.m_BtnGoShop = b[1]; s.m_BtnGoArmory = b[2]; s.m_BtnGoSkills = b[3]; s.m_BtnGoHeros = b[4]; s.m_BtnGoBank = b[5];
		s.m_BtnQueryInventory = Clickable("BtnQueryInventory", w, 300, -270);
		s.m_BtnShowAdsVideo = Clickable("BtnShowAdsVideo", w, 400, -270);
		Transform ads = s.m_BtnShowAdsVideo.transform;
		s.m_strRemainAdsVideoTime = Kit.Obj<UILabel>("labRemainAdsVideoTime", ads);
		s.m_objAdsVideoGoldFree = Kit.Obj("AdsVideoGoldFree", ads);
		s.m_adsVideoBack = Kit.Obj<UISprite>("AdsVideoBack", ads);
		s.m_tutorial_anchor = new GameObject[3];
		s.m_tutorial_comment = new UISysFontLabel[2];
		for (int i = 0; i < 3; i++) {
			GameObject a = s.m_tutorial_anchor[i] = Kit.Obj("Tutorial" + i, ui);
			if (i < 2) s.m_tutorial_comment[i] = Kit.Obj<UISysFontLabel>("labTutorial" + i, a.transform, 0, 100);
			Kit.Button(string.Format("butTutorialType{0:00}Next", i), a.transform, 300, -150);
			a.SetActive(false);
		}
		Transform t2 = s.m_tutorial_anchor[2].transform;
		s.m_BtnTutorialHeroSelectLeft = Clickable("BtnTutorialHeroSelectLeft", t2, -200, 0);
		s.m_BtnTutorialHeroSelectRight = Clickable("BtnTutorialHeroSelectRight", t2, 200, 0);
		s.m_equipicon = new UISprite[] { Kit.Obj<UISprite>("equipicon0", ui), Kit.Obj<UISprite>("equipicon1", ui) };
		s.m_dragitem = Kit.Obj<UISprite>("dragitem", ui);
		s.m_equipLv = Kit.Obj<UILabel>("labEquipLv", ui);
		s.m_panelLoading = Kit.Obj("Loading", ui);
		foreach (Component c in new Component[] { s.m_equipicon[0], s.m_equipicon[1], s.m_dragitem, s.m_equipLv, s.m_panelLoading.transform })
			c.gameObject.SetActive(false);
		Kit.Fill(s, s.transform, Len("m_snd", 12, "m_objPurchaseListener", 2), "m_panels[1]", "m_panels[2]", "m_panels[3]", "m_panels[4]",
			"m_panels[5]", "m_panels[6]", "m_panels[7]", "m_panels[8]");
		s.m_objPurchaseListener[0].AddComponent<GooglePurchaseListener>();
	}

	static GameObject PanelEvent()
	{
		UIPanelEvent p = Kit.Obj<UIPanel>("PanelEvent", null).gameObject.AddComponent<UIPanelEvent>();
		p.m_strMission = Kit.Obj<UISysFontLabel>("labMission", p.transform, 0, 100);
		p.m_strReward = Kit.Obj<UISysFontLabel>("labReward", p.transform);
		Kit.Button("butMissonYES", p.transform, -100, -150);
		Kit.Button("butMissonNO", p.transform, 100, -150);
		return p.gameObject;
	}
}

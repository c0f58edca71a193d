// Stand-in for the Unity scene and prefab files: the builders of the start scenes and their panels.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("GameLogo", GameLogo);
		Engine.RegisterScene("GameTitle", GameTitle);
		Engine.RegisterScene("GameEnding", GameEnding);
		Engine.RegisterScene("GameToChange", () => new GameObject("GameToChange").AddComponent<GameToChange>());
		Engine.RegisterPrefab("panel/PanelMessagebox", PanelMessagebox);
		Engine.RegisterPrefab("panel/PanelReset", PanelReset);
		Engine.RegisterPrefab("panel/PanelMoreGame", () => Kit.Obj<UIPanel>("PanelMoreGame", null).gameObject);
		RegisterLobby();
		RegisterShops();
		RegisterBattle();
		RegisterTutorial();
		RegisterOnline();
	}

	static partial void RegisterLobby();
	static partial void RegisterShops();
	static partial void RegisterBattle();
	static partial void RegisterTutorial();
	static partial void RegisterOnline();

	static Dictionary<string, int> Len(params object[] pairs)
	{
		Dictionary<string, int> d = new Dictionary<string, int>();
		for (int i = 0; i < pairs.Length; i += 2) d[(string)pairs[i]] = (int)pairs[i + 1];
		return d;
	}

	// The UI camera: a screen point maps to the world point about its position.
	public static Camera UICamera(Transform parent, string name = "UICamera")
	{
		return Kit.Obj<Camera>(name, parent);
	}

	// A plain clickable object (NGUI's OnClick reaches UIEventListener) with no game button script.
	public static GameObject Clickable(string name, Transform parent, float x = 0, float y = 0)
	{
		GameObject go = Kit.Obj(name, parent, x, y);
		go.AddComponent<BoxCollider>().size = new Vector3(80, 60, 1);
		go.AddComponent<UISprite>();
		return go;
	}

	static void GameLogo()
	{
		GameLogo s = Kit.Root<GameLogo>("GameLogo");
		s.m_cameras = new Camera[] { UICamera(s.transform) };
		s.m_objAdmob = Kit.Obj<AdMobManager>("AdMob", null).gameObject;
		s.m_objAdmob.SetActive(false);
		Kit.Obj<UnityAdsManager>("UnityAds", null);
		Kit.Fill(s, s.transform, Len("m_snd", 1));
	}

	static void GameTitle()
	{
		GameTitle s = Kit.Root<GameTitle>("GameTitle");
		Transform ui = UICamera(s.transform).transform;
		s.m_cameras = new Camera[] { ui.GetComponent<Camera>() };
		s.m_butSnd = new UIImageButton[] { Kit.ImageButton("butMusic", ui, -400, 260), Kit.ImageButton("butSound", ui, -300, 260) };
		s.m_butOption = Kit.ImageButton("butOption", ui, 400, 260);
		Kit.Button("butGoBattle", ui, 0, -200, 200, 80);
		s.m_BtnMoreGame = Clickable("BtnMoreGame", ui, 400, -260);
		s.m_objOption = Kit.Obj("Option", ui);
		Transform opt = s.m_objOption.transform;
		Kit.Button("butReset", opt, 0, 100);
		Kit.Button("butLinkAlice", opt, -100, 0);
		Kit.Button("butLinkEternity", opt, 100, 0);
		Kit.Button("butOptionCancel", opt, 0, -100);
		s.m_strVersion = Kit.Obj<UISysFontLabel>("labVersion", opt, 0, -200);
		s.m_objOption.SetActive(false);
		s.m_Loading = Kit.Obj("Loading", ui);
		s.m_Loading.SetActive(false);
		Kit.Fill(s, s.transform, Len("m_snd", 10, "m_signclr", 3));
	}

	static void GameEnding()
	{
		GameEnding s = Kit.Root<GameEnding>("GameEnding");
		UICamera(s.transform);
		Kit.Fill(s, s.transform, Len("m_snds", 1));
		s.m_strhard.gameObject.SetActive(false);
	}

	static GameObject PanelMessagebox()
	{
		GameObject go = Clickable("PanelMessagebox", null);
		UIPanelMessagebox p = go.AddComponent<UIPanelMessagebox>();
		p.m_strMessage = Kit.Obj<UISysFontLabel>("labMessage", go.transform);
		p.m_BtnYes = Clickable("BtnYes", go.transform, -100, -100);
		p.m_BtnNo = Clickable("BtnNo", go.transform, 100, -100);
		return go;
	}

	static GameObject PanelReset()
	{
		GameObject go = Kit.Obj<UIPanel>("PanelReset", null).gameObject;
		Kit.Button("butResetOK", go.transform, -100, -100);
		Kit.Button("butResetNO", go.transform, 100, -100);
		return go;
	}
}

// Stand-in for the GameTutorial scene file and the tutorial prefab files (the skill, circle and hand marks).
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterTutorial()
	{
		Engine.RegisterScene("GameTutorial", GameTutorial);
		foreach (string p in new[] { "tutorial_skill", "tutorial_circle", "tutorial_hand" }) {
			string n = p;
			Engine.RegisterPrefab("prefabs/" + n, () => Kit.Obj(n, null));
		}
	}

	// As GameRuns: UI camera at the origin, the Camera2D pair at 480,-320 (an actor at world x,y sits at screen x, y+640).
	static void GameTutorial()
	{
		GameTutorial s = Kit.Root<GameTutorial>("GameTutorial");
		Camera ui = UICamera(s.transform);
		System.Func<string, EasyMotion2D.Camera2D> cam = n => Kit.Obj<Camera>(n, s.transform, 480, -320).gameObject.AddComponent<EasyMotion2D.Camera2D>();
		s.m_camera = new EasyMotion2D.Camera2D[] { cam("BackCamera"), cam("BattleCamera") };
		Camera battle = s.m_camera[1].camera;
		battle.tag = "MainCamera";
		s.m_uicamera = ui;
		s.m_cameras = new Camera[] { ui, battle };
		Rect f = global::GameRuns.m_battlefield;
		s.m_moveArea = Kit.Obj("MoveArea", ui.transform, f.x + f.width / 2 - 480, f.y + f.height / 2 + 320);
		s.m_moveArea.AddComponent<BoxCollider>().size = new Vector3(f.width, f.height, 1);

		Transform hud = Kit.Obj<UIPanel>("PanelHud", ui.transform).transform;
		s.m_butActiveSkill = Kit.ImageButton("butActiveSkill0", hud, -420, -280, 80, 80);
		s.m_slidActiveskill = Kit.Obj<UISlider>("slidActiveSkill0", hud, -420, -280);
		Kit.Obj<UISprite>("background", s.m_slidActiveskill.transform);
		Kit.Obj<UIFilledSprite>("foreground", s.m_slidActiveskill.transform);
		s.m_objLeftTop = Kit.Obj("LeftTop", hud, -400, 280);
		Transform touch = Kit.Obj<UIPanel>("PanelTutorial", ui.transform).transform;
		s.m_panels = new UIPanel[] { hud.GetComponent<UIPanel>(), touch.GetComponent<UIPanel>() };
		Kit.Button("butTutorialTouch", touch, 0, 0, 960, 640);
		s.m_strExplaian = Kit.Obj<UISysFontLabel>("labExplain", touch, 0, -220);
		Kit.Fill(s, s.transform, Len("m_snd", 27));
	}
}

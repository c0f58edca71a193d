// Stand-in for the GameRuns scene file and the battle prefab files: landscapes, focus marks, effects, projectiles, zones, results.
using UnityEngine;

public static partial class Scenes
{
	static readonly string[] m_effects = {
		"heal", "attackeft00", "attackeft01", "attackeft02", "attackeft03", "attackeft04", "antifar", "antimagic", "antiphysic",
		"antinear", "antiheal", "skillready", "death", "revival", "holyshield", "icefreeze", "skilldamage00", "skilldamage01",
		"murderous", "lightning", "explosionef", "meteo", "firedebuff", "poisondebuff", "shockwave", "punchef", "musicef00",
		"musicef01", "musicef02", "firebombef", "darkfireattEft", "pusionef", "dynamitebombef", "spiderweb" };
	// projectile -> its Throw tag (GThrow.set_target)
	static readonly string[] m_throws = {
		"arrow00", "ThrowArrow", "arrow01", "ThrowArrow", "arrow02", "ThrowArrow", "fireball", "ThrowArrow", "firebomb01", "ThrowArrow",
		"iceball", "ThrowArrow", "knife00", "ThrowArrow", "knife01", "ThrowArrow", "darkfireatt", "ThrowArrow", "dynamite", "ThrowBomb",
		"poison", "ThrowPoison", "firebomb02", "ThrowPoison" };

	static partial void RegisterBattle()
	{
		RegisterActors();
		Engine.RegisterScene("GameRuns", GameRuns);
		for (int i = 0; i < 13; i++) {
			string n = string.Format("landscape{0:00}", i);
			Engine.RegisterPrefab("prefabs/" + n, () => Kit.Obj<EasyMotion2D.SpriteRenderer>(n, null, 480, -320).gameObject);
		}
		Engine.RegisterPrefab("prefabs/herochoiced", () => Kit.Obj("herochoiced", null));
		Engine.RegisterPrefab("prefabs/dragfocus", () => Kit.Obj<SmoothMoves.BoneAnimation>("dragfocus", null).gameObject);
		foreach (string e in m_effects) {
			string n = e;
			Engine.RegisterPrefab("prefabs/" + n, () => Kit.Obj<OnceAnimation>(n, null).gameObject);
		}
		for (int i = 0; i < m_throws.Length; i += 2) {
			string n = m_throws[i], tag = m_throws[i + 1];
			Engine.RegisterPrefab("prefabs/" + n, () => { GameObject go = Kit.Obj<GThrow>(n, null).gameObject; go.tag = tag; return go; });
		}
		foreach (string z in new[] { "poisonzone", "firezone" }) {
			string n = z;
			Engine.RegisterPrefab("prefabs/" + n, () => Kit.Obj<GDamageZone>(n, null).gameObject);
		}
		Engine.RegisterPrefab("prefabs/whiteef", () => {
			GameObject go = Kit.Obj<SmoothMoves.Sprite>("whiteef", null).gameObject;
			go.AddComponent<WhiteFlash>();
			return go;
		});
		foreach (string r in new[] { "gameclear", "gamefailed" }) {
			string n = r;
			Engine.RegisterPrefab("prefabs/" + n, () => {
				UILabel l = Kit.Obj<UILabel>(n, null);
				l.text = n;
				if (n == "gameclear") l.gameObject.AddComponent<GameClearEvents>();
				return l.gameObject;
			});
		}
	}

	static Camera Camera2D(string name, Transform parent)
	{
		Camera c = Kit.Obj<Camera>(name, parent, 480, -320);
		c.gameObject.AddComponent<EasyMotion2D.Camera2D>();
		return c;
	}

	static UISlider Slider(string name, Transform parent, float x, float y)
	{
		UISlider s = Kit.Obj<UISlider>(name, parent, x, y);
		Kit.Obj<UISprite>("background", s.transform);
		Kit.Obj<UIFilledSprite>("foreground", s.transform);
		return s;
	}

	// UI camera at the origin (a UI object at x,y sits at screen x+480, y+320); battle cameras at 480,-320 (an actor at
	// world x,y sits at screen x, y+640).
	static void GameRuns()
	{
		GameRuns s = Kit.Root<GameRuns>("GameRuns");
		Camera ui = UICamera(s.transform);
		Camera battle = Camera2D("BattleCamera", s.transform);
		battle.tag = "MainCamera";
		s.m_cameras = new Camera[] { ui, battle };
		s.m_uicamera = ui;
		s.m_camera = new EasyMotion2D.Camera2D[] { Camera2D("BackCamera", s.transform).GetComponent<EasyMotion2D.Camera2D>(), battle.GetComponent<EasyMotion2D.Camera2D>() };
		Rect f = global::GameRuns.m_battlefield;
		s.m_moveArea = Kit.Obj("MoveArea", ui.transform, f.x + f.width / 2 - 480, f.y + f.height / 2 + 320);
		s.m_moveArea.AddComponent<BoxCollider>().size = new Vector3(f.width, f.height, 1);

		Transform hud = Kit.Obj<UIPanel>("PanelHud", ui.transform).transform;
		s.m_panels = new UIPanel[] { hud.GetComponent<UIPanel>(), Kit.Obj<UIPanel>("PanelPause", ui.transform) };
		Kit.Button("butPause", hud, 430, 280);
		s.m_butActiveSkill = new UIImageButton[3];
		s.m_slidActiveskill = new UISlider[3];
		for (int i = 0; i < 3; i++) {
			s.m_butActiveSkill[i] = Kit.ImageButton("butActiveSkill" + i, hud, -420 + i * 90, -300, 70, 70);	// below the battlefield (screen y 60 up)
			s.m_slidActiveskill[i] = Slider("slidActiveSkill" + i, hud, -420 + i * 90, -300);
		}
		s.m_butTempGameClear = Kit.ImageButton("butTempGameClear", hud, 430, 180);
		s.m_objLeftTop = Kit.Obj("LeftTop", hud, -400, 280);
		s.m_objRightTop = Kit.Obj("RightTop", hud, 400, 280);
		s.m_strEventTime = new UILabel[] { Kit.Obj<UILabel>("labEventMin", s.m_objLeftTop.transform), Kit.Obj<UILabel>("labEventSec", s.m_objLeftTop.transform, 30) };
		s.m_strNotic = new UISysFontLabel[] { Kit.Obj<UISysFontLabel>("labNotice", hud, 0, 100), Kit.Obj<UISysFontLabel>("labNoticeShadow", hud, 2, 98) };
		Transform pause = s.m_panels[1].transform;
		Kit.Button("butResume", pause, 0, 60);
		Kit.Button("butEscape", pause, 0, -60);
		pause.gameObject.SetActive(false);

		s.m_resultBack = Kit.Obj("ResultBack", ui.transform);
		Transform res = s.m_resultBack.transform;
		s.m_strGold = Kit.Obj<UILabel>("labGold", res, 0, 40);
		s.m_strCatnip = Kit.Obj<UILabel>("labCatnip", res, 0, -40);
		s.m_bootyicon = Kit.Obj<UISprite>("bootyicon", res, 0, -120);
		s.m_bootyitem = new UISprite[] { Kit.Obj<UISprite>("bootyitem0", res, 0, -120), Kit.Obj<UISprite>("bootyitem1", res, 0, -120) };
		s.m_imggameclear = new UISprite[] { Kit.Obj<UISprite>("imggameclear0", res), Kit.Obj<UISprite>("imggameclear1", res) };
		foreach (UIWidget w in new UIWidget[] { s.m_strGold, s.m_strCatnip, s.m_bootyicon, s.m_bootyitem[0], s.m_bootyitem[1], s.m_imggameclear[0], s.m_imggameclear[1] })
			w.gameObject.SetActive(false);	// step_gameclear shows them
		s.m_resultBack.SetActive(false);
		Kit.Fill(s, s.transform, Len("m_snd", 44));
	}
}

// The events of the result's animation (prefabs/gameclear): step_gameclear 0, 1, 2 to the GameState object, a second apart.
public class GameClearEvents : MonoBehaviour
{
	static readonly float[] m_times = { 1.5f, 2.5f, 3.5f };
	float m_timer;
	int m_step;

	void Update()
	{
		m_timer += Time.deltaTime;
		for (; m_step < m_times.Length && m_timer >= m_times[m_step]; m_step++)
			GameObject.FindWithTag("GameState").SendMessage("step_gameclear", m_step);
	}
}

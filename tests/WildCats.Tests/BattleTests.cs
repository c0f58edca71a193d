/*
 * Drives whole battles through a scripted Play session and checks the shared game state
 * afterwards. Battle writes and saves a progress record and sets Random.seed to 0. It then either
 * loads GameRuns directly, with the world, area, event type and reward put on static fields, or
 * walks in from GameLogo through the lobby's buttons, and waits a given number of seconds. At,
 * Drag, Fight and Until turn actors into screen points and press/release commands, so heroes are
 * steered by touch as a player would. Because every helper reads the global define, GameRuns and
 * GClient statics, a Play from Battle must exist before they are used.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The battle: GameRuns, heroes, monsters, bosses, active skills, pause, results and the timed event mission.
public class BattleTests
{
	// A save with the prologue played at world/stage, then the area chosen as the lobby's Go Battle does (or from the start).
	static Play Battle(int world, int wave, int[] heroes = null, bool strong = false, int eventtype = 0, bool start = false, float wait = 9, int skill = -1)
	{
		// The Play is handed back to the caller, who disposes it through a using block.
		Play p = new Play();
		define.Instance.initialize();
		define.Instance.read_information();
		// Setting both flags to 1 marks the prologue and lobby tutorial as seen, so the scene
		// loads straight into play.
		define._prologue = 1;
		define._tutorial_lobby = 1;
		define._worldno = world;
		define._stageno = wave;
		// A null list keeps the party the save already has, while a given list replaces it
		// outright.
		if (heroes != null) { define._players.Clear(); define._players.AddRange(heroes); }
		if (strong)
			foreach (int h in define._players) {
				// Skill levels sit in blocks of 11 per hero, so for hero 2 indices 22 to 32 are
				// all set to level 3.
				for (int i = 0; i < 11; i++) define.set_skillLv(h * 11 + i, 3);
				// Equipment takes four slots per hero, and the first two, h*4 and h*4+1, get items
				// 7 and 63 at level 10.
				define._playeritem[h * 4] = ItemSlot.create(7);
				define._playeritem[h * 4 + 1] = ItemSlot.create(63);
				define._playeritem[h * 4].Lv = define._playeritem[h * 4 + 1].Lv = 10;
			}
		// The skill argument is a flat index into the same table, for example 3*11+10 = 43, which
		// is slot 10 of hero 3.
		if (skill >= 0) define.set_skillLv(skill, 1);
		// The save is written before the level loads, so the scene and any later read_information
		// see these changes.
		define.Instance.save_information();
		// A fixed seed makes random draws repeat from run to run, which the exact positions and HP
		// in the assertions depend on.
		Random.seed = 0;
		if (start) {
			Engine.LoadLevel("GameLogo");
			// The area button name is built from the wave number, so area 3 gives butWave03.
			p.Do("wait 7", "click butGoBattle", "wait 4", "click butWave" + wave.ToString("00"), "click butGoBattle", "wait 4");
		}
		else {
			GameRuns.m_worldno = world;
			GameRuns.m_waveno = wave;
			GameLobby._Eventtype = eventtype;
			// Item 118 is set as the reward even when eventtype is 0, and TimedEventMission checks
			// that it reaches the inventory only after an event win.
			GameLobby._Reward = ItemSlot.create(118);
			Engine.LoadLevel("GameRuns");
		}
		// The default 9 s lets the battle start before the test acts, and the damage test uses 1 s
		// to act before any fighting.
		p.Do("wait " + wait);
		return p;
	}

	static string At(GameObject g)
	{
		// The main camera projects the actor's world position to screen pixels, and truncating to
		// int gives the "x y" form that press commands take.
		Vector3 v = GameObject.FindWithTag("MainCamera").GetComponent<Camera>().WorldToScreenPoint(g.transform.position);
		return (int)v.x + " " + (int)v.y;
	}

	static GameObject Hero(int i) { return define.Instance.m_players[i]; }
	static void Drag(Play p, GameObject from, string to) { p.Do("press " + At(from), "press " + to, "release"); }

	// Every 3 s sends each hero at the first monster (a healer at the first hero) until the battle ends.
	static void Fight(Play p, float seconds, System.Action tick = null)
	{
		// Each round lasts 3 s and the loop stops early once m_state leaves Run, so 150 s allows
		// at most 50 rounds.
		for (float t = 0; t < seconds && GameRuns.m_state == GameRuns.GameState.Run; t += 3) {
			foreach (GameObject h in GClient.m_armies) {
				// This exits when no monster is left, since m_mobs[0] would otherwise be out of
				// range.
				if (GClient.m_mobs.Length == 0) break;
				GameObject to = h.GetComponent<GPlayer>().m_atype == 1 ? GClient.m_armies[0] : GClient.m_mobs[0];
				// An atype 1 hero is sent onto m_armies[0], and this check keeps the first hero
				// from being dragged onto itself.
				if (to != h) Drag(p, h, At(to));
			}
			// Thirty 0.1 s waits fill one round, and tick samples state every tenth of a second to
			// catch short-lived states such as a boss skill.
			for (int i = 0; i < 30 && GameRuns.m_state == GameRuns.GameState.Run; i++) {
				p.Do("wait 0.1");
				if (tick != null) tick();
			}
		}
	}

	static void Until(Play p, GameRuns.GameState state, float seconds)
	{
		// This polls once a second and asserts afterwards, so a timeout fails with the state
		// actually reached.
		for (float t = 0; t < seconds && GameRuns.m_state != state; t += 1) p.Do("wait 1");
		Assert.Equal(state, GameRuns.m_state);
	}

	[Fact]
	public void HeroDamageIsCutByDefenceAndShieldsAndHealIsCapped()
	{
		using (Play p = Battle(0, 0, wait: 1)) {
			GPlayer g = Hero(0).GetComponent<GPlayer>();
			int def = g.get_def(), hp = g.m_chp;
			foreach (int hit in new[] { 100, 10 }) {
				g.set_damage(null, hit);
				// The 0.04 s wait lets the damage apply on the next frame before HP is read.
				p.Do("wait 0.04");
				// Damage is the larger of hit minus defence and a fifth of the hit: with def 20, a
				// 100 hit deals 80 and a 10 hit deals 2.
				Assert.Equal(hp - System.Math.Max(hit - def, hit / 5), g.m_chp);
				hp = g.m_chp;
			}
			g.create_skillevent(GTimeEvent.EType.HolyShield, 10f, Color.white, 0.5f);
			g.set_damage(null, 100);
			p.Do("wait 0.04");
			// The HolyShield event halves the 100 hit to 50 before defence is subtracted.
			Assert.Equal(hp - (50 - def), g.m_chp);
			g.set_healpoint(1000);
			// A 1000 heal is capped at m_mhp.
			Assert.Equal(g.m_mhp, g.m_chp);
			aSkill sk = new aSkill { Lv = 2, point = new[] { 1f, 1.5f, 2f } };
			// With Lv 2 the point used is 1.5, so an atk of 30 gives 30 + 45 = 75.
			Assert.Equal(g.m_atk + (int)(g.m_atk * 1.5f), g.get_atk(sk));	// a skill's fractional point counts
			GMob m = ((GameObject)Object.Instantiate(Resources.Load("prefabs/m03"))).GetComponent<GMob>();
			m.create_enemy(3, 99, 400, -300, 1.5f);
			Assert.Equal(330, m.m_mhp);
			m.set_damage(g, 30);
			p.Do("wait 0.04");
			// The monster made with these arguments has 330 max HP and takes the 30 hit in full,
			// going from 330 to 300.
			Assert.Equal(300, m.m_chp);
		}
	}

	[Fact]
	public void ReplayAwardFallsWithProgressToHalf()
	{
		// Each case is {world, stage, expected coins}: a replay from world 0 stage 9 pays 32, and
		// one from world 3 stage 14 pays 20.
		foreach (int[] c in new[] { new[] { 0, 9, 32 }, new[] { 3, 14, 20 } })
			using (Play p = Battle(0, 0, wait: 1)) {
				// Area 0 is marked cleared so that winning it with Z counts as a replay.
				define.set_waveclear(0, 1);
				define._worldno = c[0];
				define._stageno = c[1];
				int coin = define._coin;
				p.Do("key Z");									// a release build: no cheat
				Assert.NotEqual(GameRuns.GameState.GameClear, GameRuns.m_state);
				Assert.Equal(coin, define._coin);
				// The Z key acts only while define.debug is true, and it is reset at once because
				// the flag is static.
				define.debug = true;
				p.Do("key Z");
				define.debug = false;
				Assert.Equal(coin + c[2], define._coin);
				// The replay leaves the world number where it was.
				Assert.Equal(c[0], define._worldno);
			}
	}

	[Fact]
	public void BattleRunsByItself()
	{
		using (Play p = Battle(0, 0, start: true)) {
			string s = p.Show();
			Assert.Contains("scene GameRuns", s);
			Assert.Contains("actor army00(Clone) at 480,320 hp 350/350", s);
			Assert.Contains("actor army01(Clone) at 276,320 hp 250/250", s);
			Assert.Equal(2, Regex.Matches(s, @"actor m00\(Clone\)").Count);
			p.Do("wait 40");
			s = p.Show();
			// The back-reference (?!\1) needs current HP to differ from max for some hero, so at
			// least one took damage in 40 s without any commands.
			Assert.Matches(@"actor army0\d\(Clone\) at \d+,\d+ hp (\d+)/(?!\1)", s);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void VictoryAwardsSavesAndReturnsToLobby()
	{
		using (Play p = Battle(0, 0)) {
			int coin = define._coin, catnip = define._catnip;
			Fight(p, 150);
			p.Do("wait 2");
			string s = p.Show();
			// Rewards appear in steps: gold and the first image after 2 s, then catnip and the
			// second image one second later.
			Assert.Contains("label gameclear(Clone): gameclear", s);
			Assert.Contains("label labGold: 40", s);
			Assert.DoesNotContain("labCatnip", s);
			Assert.NotNull(GameObject.Find("imggameclear0"));
			Assert.Null(GameObject.Find("imggameclear1"));
			p.Do("wait 1");
			Assert.Contains("label labCatnip: 2", p.Show());
			Assert.NotNull(GameObject.Find("imggameclear1"));
			p.Do("wait 1");
			Assert.Null(GameObject.Find("bootyicon"));	// no booty this time
			// Area 0 is recorded as cleared and stageno moves to 1 before the lobby loads.
			Assert.Equal(1, define.get_waveclear(0));
			Assert.Equal(1, define._stageno);
			p.Do("wait 7");
			Assert.Equal("GameLobby", Engine.LoadedLevel);
			// Zeroing coin and reading the save back shows that the award reached the save file
			// and not only memory.
			define._coin = 0;
			define.Instance.read_information();
			Assert.Equal(coin + 40, define._coin);
			Assert.Equal(catnip + 2, define._catnip);
			Assert.Equal(1, define.get_waveclear(0));
			GameRuns.m_waveno = 0;
			Engine.LoadLevel("GameRuns");
			p.Do("wait 9");
			Fight(p, 150);
			// Winning area 0 a second time pays 36 instead of 40.
			Assert.Equal(coin + 40 + 36, define._coin);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void DefeatAwardsNothing()
	{
		// World 3 area 1 with the default party is expected to be lost within 200 s.
		using (Play p = Battle(3, 1)) {
			int coin = define._coin;
			Until(p, GameRuns.GameState.Failed, 200);
			Assert.Contains("label gamefailed(Clone): gamefailed", p.Show());
			Assert.Empty(GClient.m_armies);
			p.Do("wait 2");
			Assert.DoesNotContain("labGold", p.Show());
			p.Do("wait 6");
			Assert.Equal("GameLobby", Engine.LoadedLevel);
			Assert.Equal(coin, define._coin);
			// Clear flags are indexed world*30+area, so 3*30+1 = 91 stays 0.
			Assert.Equal(0, define.get_waveclear(3 * 30 + 1));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void CommandingAHero()
	{
		using (Play p = Battle(0, 0, new[] { 0, 1, 3 }, skill: 3 * 11 + 10)) {
			GPlayer shaun = Hero(0).GetComponent<GPlayer>(), dale = Hero(1).GetComponent<GPlayer>(), goulie = Hero(2).GetComponent<GPlayer>();
			// 480,320 is the first hero's starting point, as BattleRunsByItself shows.
			p.Do("press 480 320", "release");
			Assert.Equal(Hero(0), GPlayer.m_selecthero);
			Assert.Contains("button butActiveSkill0 (sk1)", p.Show());
			Drag(p, Hero(0), "600 250");
			p.Do("wait 2.5");
			Assert.Contains("actor army00(Clone) at 600,250", p.Show());
			Drag(p, Hero(2), "700 150");
			// A hero dragged to an empty point enters Warp at once and stands there 0.5 s later,
			// while Hero(0) was given 2.5 s.
			Assert.Equal(GClient.State.Warp, goulie.m_changestate);
			p.Do("wait 0.5");
			Assert.Contains("actor army03(Clone) at 700,150", p.Show());
			// Dragging Hero(2) also selected it, so the skill button now shows its sk10.
			Assert.Contains("button butActiveSkill0 (sk10)", p.Show());
			GameObject mob = GClient.m_mobs[0];
			Drag(p, Hero(0), At(mob));
			Assert.Equal(mob, shaun.m_target);
			// Dragging a hero onto an ally makes that ally its target.
			Drag(p, Hero(1), At(Hero(0)));
			Assert.Equal(Hero(0), dale.m_target);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ActiveSkillsFireWhenCooledDown()
	{
		using (Play p = Battle(0, 0, skill: 2)) {
			GPlayer shaun = Hero(0).GetComponent<GPlayer>();
			GameRuns runs = GameObject.FindWithTag("GameState").GetComponent<GameRuns>();
			p.Do("press 480 320", "release", "click butActiveSkill1");
			// Without a target the tap only shows a notice, and m_timer_skillrunning stays 0.
			Assert.Contains("label labNotice: Select a target first.", p.Show());
			Assert.Equal(0f, GameRuns.m_timer_skillrunning);
			GClient mob = GClient.m_mobs[0].GetComponent<GClient>();
			p.Do("wait 1");
			Drag(p, Hero(0), At(mob.gameObject));
			Assert.Equal(mob.gameObject, shaun.m_target);
			// This waits up to 10 s for the hero to stand in range of the mob.
			for (int i = 0; i < 20 && !shaun.is_frontage(mob.gameObject, shaun.m_range); i++) p.Do("wait 0.5");
			int hp = mob.m_chp;
			p.Do("click butActiveSkill1");
			Assert.True(GameRuns.m_timer_skillrunning > 0);
			Assert.InRange(runs.m_slidActiveskill[1].sliderValue, 0.99f, 1f);	// a frame after the tap
			Vector3[] before = GClient.m_mobs.Select(m => m.transform.position).ToArray();
			p.Do("wait 0.3");
			// The monsters have not moved 0.3 s into the skill.
			Assert.Equal(before, GClient.m_mobs.Select(m => m.transform.position).ToArray());
			p.Do("wait 1.5");
			// The hit must be at least the skill's attack less 10, unless the mob died.
			Assert.True(mob.m_chp <= hp - shaun.get_atk(shaun.m_activeskill[1]) + 10 || mob.m_chp == 0);
			p.Do("wait 2");
			float v = runs.m_slidActiveskill[1].sliderValue;
			// A slider between 0 and 1 means the cooldown is still running, so the next tap starts
			// nothing.
			Assert.True(v < 1f && v > 0f);
			p.Do("click butActiveSkill1");
			Assert.Equal(0f, GameRuns.m_timer_skillrunning);
			Assert.Empty(Engine.Errors);
		}
		using (Play p = Battle(0, 0, skill: 2)) {		// the hero chosen after the skill's order dies before it runs
			GPlayer shaun = Hero(0).GetComponent<GPlayer>();
			p.Do("press 480 320", "release", "wait 1");
			Drag(p, Hero(0), At(GClient.m_mobs[0]));
			p.Do("click butActiveSkill1", "wait 0.7");
			Assert.True(shaun.m_haveto_skill > 0);		// not in front: he walks up first
			p.Do("press " + At(Hero(1)), "release");
			Hero(1).GetComponent<GPlayer>().set_damage(null, 10000);
			p.Do("wait 0.1");
			// Killing the selected hero clears the selection, and 301 then shows that Shaun's
			// queued skill still runs.
			Assert.Null(GPlayer.m_selecthero);
			for (int i = 0; i < 20 && shaun.m_haveto_skill > 0; i++) p.Do("wait 0.5");
			Assert.True(GameRuns.m_timer_skillrunning > 0);
			p.Do("wait 3");
			Assert.Equal(0f, GameRuns.m_timer_skillrunning);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void PauseResumeAndEscape()
	{
		using (Play p = Battle(0, 0)) {
			p.Do("click butPause");
			Assert.Equal(0f, Time.timeScale);
			string s = p.Show();
			Assert.Contains("button butResume", s);
			Assert.Contains("button butEscape", s);
			Assert.DoesNotContain("button butPause", s);
			p.Do("wait 2");
			// Two seconds of waiting change nothing on screen while timeScale is 0.
			Assert.Equal(s, p.Show());
			p.Do("click butResume", "wait 2");
			Assert.Equal(1f, Time.timeScale);
			Assert.NotEqual(s, p.Show());
			p.Do("click butPause", "click butEscape", "wait 2");
			Assert.Equal("GameLobby", Engine.LoadedLevel);
			// Escaping leaves area 0 uncleared.
			Assert.Equal(0, define.get_waveclear(0));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void BossAppearsUsesSkillsAndAdvancesTheWorld()
	{
		using (Play p = Battle(0, 9, new[] { 0, 2, 3, 4 }, wait: 5)) {
			Assert.DoesNotContain("actor m23", p.Show());
			p.Do("wait 4");
			// Boss m23 is absent at 5 s and present by 9 s.
			Assert.Contains("actor m23(Clone) at 944,275 hp 2160/2160", p.Show());
			GClient boss = GClient.m_mobs.First(m => m.name == "m23(Clone)").GetComponent<GClient>();
			bool skill = false;
			// The OR keeps a true result once seen, since Skill0 to Skill4 last only a few frames.
			Fight(p, 150, () => skill |= boss.m_changestate >= GClient.State.Skill0 && boss.m_changestate <= GClient.State.Skill4);
			Assert.True(skill);
			Assert.Equal(GameRuns.GameState.GameClear, GameRuns.m_state);
			// Clearing world 0's boss area moves progress on to world 1 stage 1.
			Assert.Equal(1, define._worldno);
			Assert.Equal(1, define._stageno);
			p.Do("wait 3");
			Assert.Contains("label labGold: 240", p.Show());
			Assert.Contains("label labCatnip: 12", p.Show());
			Assert.Empty(Engine.Errors);
		}
		using (Play p = Battle(3, 14, new[] { 0, 9, 10, 11 }, true)) {
			Fight(p, 150);
			p.Do("wait 9");
			// Winning world 3 area 14 leads to the GameEnding scene instead of the lobby.
			Assert.Equal("GameEnding", Engine.LoadedLevel);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TimedEventMission()
	{
		using (Play p = Battle(0, 3, new[] { 0, 2, 4 }, true, 1)) {
			string s = p.Show();
			Assert.Contains("label labEventMin: 02", s);
			// The 3-minute timer less the 9 s wait in Battle shows 02:51.
			Assert.Contains("label labEventSec: :51", s);
			Fight(p, 170);
			Assert.Equal(GameRuns.GameState.GameClear, GameRuns.m_state);
			Assert.Contains(define._inven, i => i.idx == 118);
			p.Do("wait 4");
			Assert.NotNull(GameObject.Find("bootyicon"));
			Assert.NotNull(GameObject.Find("bootyitem0"));
			Assert.Empty(Engine.Errors);
		}
		using (Play p = Battle(0, 3, new[] { 1, 7 }, true, 1)) {
			int coin = define._coin;
			// The two heroes target each other, so no monster is attacked, and 9 + 175 s runs the
			// 180 s timer down to 00:00.
			Drag(p, Hero(0), At(Hero(1)));
			Drag(p, Hero(1), At(Hero(0)));
			p.Do("wait 175");
			string s = p.Show();
			Assert.Contains("label labEventMin: 00", s);
			Assert.Contains("label labEventSec: :00", s);
			define.debug = true;
			p.Do("key Z");
			define.debug = false;
			Assert.Contains("label gamefailed(Clone): gamefailed", p.Show());
			// A failed event mission pays no coins and no reward item.
			Assert.Equal(coin, define._coin);
			Assert.DoesNotContain(define._inven, i => i.idx == 118);
			Assert.Empty(Engine.Errors);
		}
	}
}

/*
 * Drives the lobby scene through Play commands and checks labels, buttons, PlayerPrefs and the
 * statics left for the battle. Lobby saves 100 gold, 7 catnip, the given stage and the first
 * `cleared` areas of world 0. It resets the world and the selected area, then loads GameLobby
 * directly or comes in from GameLogo through the title's Go Battle button. What the player sees is
 * read from Show and the Out log, and what happens behind it from the GameLobby, GameRuns and
 * AutoFade state.
 */
using UnityEngine;
using Xunit;

// The lobby: world map, area choice, event missions, going to battle, lobby tutorials, title and quit.
public class LobbyTests
{
	// A save with the prologue played, the given areas of world 0 cleared and the lobby tutorial seen unless `tutorial`.
	static Play Lobby(int stageno, int cleared, bool tutorial = false, bool start = false)
	{
		Play p = new Play();
		define.Instance.initialize();
		define.Instance.read_information();
		define._prologue = 1;
		// A flag of 0 leaves the lobby tutorial unseen, so it shows on load.
		define._tutorial_lobby = tutorial ? 0 : 1;
		define._coin = 100;
		define._catnip = 7;
		define._stageno = stageno;
		// This marks areas 0 to cleared-1, so cleared 7 marks areas 0 to 6.
		for (int i = 0; i < cleared; i++) define.set_waveclear(i, 1);
		define.Instance.save_information();
		GameRuns.m_worldno = 0;
		GameLobby._Selectwaveno = 0;
		if (start) { Engine.LoadLevel("GameLogo"); p.Do("wait 7", "click butGoBattle", "wait 4"); }
		else { Engine.LoadLevel("GameLobby"); p.Do("wait 1"); }
		return p;
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so this also tests whether a window is shown.
	/// </summary>
	static bool Active(string name) { return GameObject.Find(name) != null; }

	[Fact]
	public void WorldMapShowsTitleAreaStatesAndPurse()
	{
		using (Play p = Lobby(8, 7, start: true)) {
			string s = p.Show();
			Assert.Contains("scene GameLobby", s);
			Assert.Contains("label labWorldTitle: Green Meadow", s);
			Assert.Contains("label labGold: 100", s);
			Assert.Contains("label labCatnip: 7", s);
			Assert.Contains("button butWave04 (battlemap_zone03)", s);
			Assert.Equal("lobby_eventzone01", GameObject.Find("butWave03").GetComponent<UISprite>().spriteName);
			// Area 3 keeps its event sprite but is not listed as a button in Show.
			Assert.DoesNotContain("button butWave03", s);
			Assert.Contains("button butWave07 (lobby_eventzone00)", s);
			Assert.Contains("button butWave08 (battlemap_zone01)", s);
			Assert.Contains("button butWave09 (battlemap_zone00)", s);
			Assert.Contains("button butWave10 (battlemap_zone00)", s);
			// The world 0 map ends at area 10.
			Assert.Null(GameObject.Find("butWave11"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ChoosingAreasAndPortals()
	{
		using (Play p = Lobby(9, 9)) {
			GameLobby l = GameLobby.GetLobby();
			p.Do("click butWave08");
			Assert.Contains("button butGoBattle", p.Show());
			Assert.True(l.m_wavechoice.gameObject.activeSelf);
			// The choice marker moves to the clicked area's x position.
			Assert.Equal(GameObject.Find("butWave08").transform.localPosition.x, l.m_wavechoice.transform.localPosition.x);
			Assert.Equal(8, GameRuns.m_waveno);
			p.Do("click butWave09");
			Assert.Contains("button butGoBattle", p.Show());
			p.Do("click butWave10");
			// Area 10 offers no Go Battle while area 9 is uncleared, and once 9 is cleared the
			// same click moves to world 1.
			Assert.DoesNotContain("butGoBattle", p.Show());
			Assert.Equal(0, GameRuns.m_worldno);
			define.set_waveclear(9, 1);
			p.Do("click butWave10");
			string s = p.Show();
			Assert.Contains("label labWorldTitle: Misty Forest", s);
			Assert.Equal(1, GameRuns.m_worldno);
			// In world 1, butWave00 is the portal back to world 0.
			Assert.Contains("button butWave00 (lobby_prevworld00)", s);
			Assert.Contains("button butWave01 (battlemap_zone01)", s);
			Assert.Contains("button butWave02 (battlemap_zone00)", s);
			Assert.Null(GameObject.Find("butWave13"));
			p.Do("click butWave02");
			Assert.DoesNotContain("butGoBattle", p.Show());
			p.Do("click butWave00");
			s = p.Show();
			Assert.Contains("label labWorldTitle: Green Meadow", s);
			Assert.Equal(0, GameRuns.m_worldno);
			Assert.Contains("button butWave10 (lobby_nextworld00)", s);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void EventMissionWindow()
	{
		using (Play p = Lobby(4, 3)) {
			p.Do("click butWave03");
			string s = p.Show();
			Assert.Contains("label labMission: Beat all enemies within 3 minutes. Reward: Sage Staff.", s);
			Assert.Contains("button butMissonYES", s);
			Assert.DoesNotContain("butGoBattle", s);
			p.Do("click butMissonNO");
			Assert.DoesNotContain("butMisson", p.Show());
			Assert.False(Active("fightstart(Clone)"));
			p.Do("click butWave03", "click butMissonYES");
			// YES sets the same event type and reward statics that BattleTests puts in place
			// before loading GameRuns.
			Assert.Equal(1, GameLobby._Eventtype);
			Assert.Equal(118, GameLobby._Reward.idx);
			Assert.True(Active("fightstart(Clone)"));
			Assert.False(Active("PanelEvent(Clone)"));
			Assert.Equal(3, GameRuns.m_waveno);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void GoBattleLoadsGameRunsAfterTwoSeconds()
	{
		using (Play p = Lobby(4, 3)) {
			p.Do("click butWave04", "click butGoBattle");
			Assert.True(Active("fightstart(Clone)"));
			// No buttons remain while the fight-start animation plays.
			Assert.DoesNotContain("button", p.Show());
			p.Do("wait 1.9");
			// The load screen starts between 1.9 s and 2.1 s after Go Battle.
			Assert.False(AutoFade.Instance.m_isLoadScreen);
			p.Do("wait 0.2");
			Assert.True(AutoFade.Instance.m_isLoadScreen);
			Assert.Equal(0, GameRuns.m_worldno);
			Assert.Equal(4, GameRuns.m_waveno);
			Assert.Equal(0, GameLobby._Eventtype);
			Assert.Empty(Engine.Errors);
			p.Do("wait 2");
			Assert.Equal("GameRuns", Engine.LoadedLevel);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void LobbyTutorialsHireTheFirstHeroAndShowOnce()
	{
		using (Play p = Lobby(0, 0, tutorial: true)) {
			Assert.Contains("label labTutorial0: Welcome to the village!", p.Show());
			p.Do("click butTutorialType00Next");
			Assert.Contains("label labTutorial1: Open the hero house", p.Show());
			p.Do("click butTutorialType01Next");
			Assert.Contains("label labTutorial0: Pick Marco", p.Show());
			p.Do("click butTutorialType00Next", "click butTutorialType02Next");
			Assert.Contains("label labTutorial0: Marco is hired!", p.Show());
			p.Do("click butTutorialType00Next", "click butBackFromHome");
			// Hiring Marco spends the whole 100 gold.
			Assert.Contains("label labGold: 0", p.Show());
			Assert.Equal(1, PlayerPrefs.GetInt("tutorial_lobby"));
			define.Instance.read_information();
			// Marco is hero 3, who becomes the first held hero and the only roaming one.
			Assert.Equal(3, define._holdheros[0]);
			Assert.Equal(new[] { 3 }, define._roamheros.ToArray());
			// Each triple gives the button that opens a house, the button that leaves it and the
			// end of its tutorial text.
			string[] v = { "BtnGoShop", "butBackFromShop", "shop. Buy", "BtnGoArmory", "butBackFromShop", "forge.", "BtnGoSkills", "butBackToWorld", "skill house." };
			for (int i = 0; i < 9; i += 3) {
				p.Do("click " + v[i]);
				Assert.Contains("label labTutorial0: This is the " + v[i + 2], p.Show());
				// Leaving and entering again shows no tutorial, because each is shown only once.
				p.Do("click butTutorialType00Next", "click " + v[i + 1], "click " + v[i]);
				Assert.DoesNotContain("labTutorial0", p.Show());
				p.Do("click " + v[i + 1]);
			}
			// The three flags add up to 3 only if each was set to 1.
			Assert.Equal(3, PlayerPrefs.GetInt("tutorial_store") + PlayerPrefs.GetInt("tutorial_smith") + PlayerPrefs.GetInt("tutorial_skillshop"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void NewHeroesTutorialAddsRoamingHeroes()
	{
		using (Play p = Lobby(6, 5)) {
			Assert.Contains("label labTutorial0: New heroes have come to the hero house!", p.Show());
			p.Do("click butTutorialType00Next");
			Assert.DoesNotContain("labTutorial0", p.Show());
			// The tutorial makes heroes 2 to 11 roam.
			Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, define._roamheros.ToArray());
			Assert.Equal(1, PlayerPrefs.GetInt("tutorial_newheros"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void QuitBoxAndBackToTitle()
	{
		using (Play p = Lobby(0, 0)) {
			p.Do("key Escape");
			Assert.Contains("label labMessage: Are you sure quit?", p.Show());
			p.Do("click BtnNo");
			Assert.DoesNotContain("labMessage", p.Show());
			p.Do("key Escape", "click BtnYes");
			// Quitting is seen only as "quit" in the Out log.
			Assert.Contains("quit", p.Out.ToString());
			p.Do("click BtnGoTitle", "wait 3.5");
			Assert.Contains("scene GameTitle", p.Out.ToString());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AreaCountOfTheMapAndTheBattleAgree()
	{
		using (new Play()) {
			define.Instance.initialize();
			RegenData r = new RegenData();
			r.read_areainfo(1);
			r.read_regen(1, 12);
			// Reading area info and regen data for world 1 must give the same area count.
			Assert.Equal(r.areas.Count, r.wavecount);	// the lobby loops over wavecount areas
		}
	}
}

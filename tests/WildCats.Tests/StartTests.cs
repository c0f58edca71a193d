/*
 * Checks the offline start and title flow: the logo before the title, a GAMEID that survives a
 * restart, the version label, music and sound switches that persist, the options panel, the reset
 * confirmation, the quit question, the first battle going to the tutorial and later to the lobby,
 * links failing offline, the ending setting the cleared flag, and GameToChange leading to the
 * logo. Title starts the player and waits five seconds past the logo. Restart keeps the save
 * folder, which is what lets the persistence checks mean something.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The start, the logo, the title, the ending.
public class StartTests
{
	static Play Title(Play p)
	{
		Player.Start();
		return p.Do("wait 5");
	}

	[Fact]
	public void Start_shows_the_logo_then_the_title()
	{
		using (Play p = new Play()) {
			Player.Start();
			Assert.Contains("scene GameLogo", p.Out.ToString());
			string id = PlayerPrefs.GetString("GAMEID");
			// The id is created on the first start and must be the same after the restart below.
			Assert.NotEqual("", id);
			p.Do("wait 2");
			// Two seconds in the logo is still up; the title comes within the next three.
			Assert.DoesNotContain("scene GameTitle", p.Out.ToString());
			p.Do("wait 3", "click butOption");
			Assert.Contains("label labVersion: Ver 1.20", p.Show());
			p.Restart();
			Player.Start();
			Assert.Equal(id, PlayerPrefs.GetString("GAMEID"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Music_and_sound_switches_flip_and_survive_a_restart()
	{
		using (Play p = Title(new Play())) {
			string before = p.Show();
			p.Do("click butMusic", "click butSound");
			Assert.False(define._enablemusic);
			Assert.False(define._enablesound);
			string after = p.Show();
			Assert.Contains("button butMusic (title_bgm00)", after);
			// The music button shows "(title_bgm00)" only after music is turned off.
			Assert.DoesNotContain("button butMusic (title_bgm00)", before);
			Title(p.Restart());
			Assert.False(define._enablemusic);
			// After a restart the title shows exactly what it showed before it.
			Assert.Equal(after, p.Show());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Options_open_and_close()
	{
		using (Play p = Title(new Play())) {
			Assert.DoesNotContain("button butReset", p.Show());
			p.Do("click butOption");
			Assert.Contains("button butReset", p.Show());
			p.Do("click butOptionCancel");
			Assert.DoesNotContain("button butReset", p.Show());
		}
	}

	[Fact]
	public void Reset_asks_then_resets_and_saves()
	{
		using (Play p = Title(new Play())) {
			define._coin = 900;
			define._players.Add(4);
			define.Instance.save_information();
			p.Do("click butOption", "click butReset", "click butResetNO");
			// No leaves the saved 900 coins alone.
			Assert.Equal(900, define._coin);
			Assert.DoesNotContain("button butResetOK", p.Show());
			p.Do("click butOption", "click butReset", "click butResetOK");
			// OK resets to 100 coins and players 0 and 1, and saves it, since a restart still
			// reads 100.
			Assert.Equal(100, define._coin);
			Assert.Equal(new[] { 0, 1 }, define._players);
			Title(p.Restart());
			Assert.Equal(100, define._coin);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Escape_asks_to_quit_and_a_message_closes_itself()
	{
		using (Play p = Title(new Play())) {
			p.Do("key Escape");
			Assert.Contains("label labMessage: Are you sure quit?", p.Show());
			p.Do("click BtnNo");
			Assert.DoesNotContain("labMessage", p.Show());
			Assert.False(Player.Quitted);
			p.Do("key Escape", "click BtnYes");
			Assert.True(Player.Quitted);
			// Quitting prints "quit" as the last output line.
			Assert.EndsWith("quit\n", p.Out.ToString().Replace("\r", ""));
		}
	}

	[Fact]
	public void Go_to_battle_plays_the_prologue_first_then_the_lobby()
	{
		using (Play p = Title(new Play())) {
			p.Do("wait 2", "click butGoBattle", "wait 2");
			// A fresh save has _prologue 0, so the first battle opens the tutorial.
			Assert.Equal("GameTutorial", Engine.LoadedLevel);
			define._prologue = 1;
			define.Instance.save_information();
			Title(p.Restart()).Do("wait 2", "click butGoBattle", "wait 2");
			Assert.Equal("GameLobby", Engine.LoadedLevel);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Links_offline_fail_and_more_games_is_hidden()
	{
		using (Play p = Title(new Play())) {
			Assert.DoesNotContain("BtnMoreGame", p.Show());
			p.Do("click butOption", "click butLinkEternity");
			Assert.Contains("Connect Failed.", p.Show());
			Assert.DoesNotContain("url ", p.Out.ToString());
			// The failure message hides itself within 3.5 s.
			p.Do("wait 3.5");
			Assert.DoesNotContain("Connect Failed.", p.Show());
		}
	}

	[Fact]
	public void Ending_marks_the_game_cleared_and_returns_to_the_title()
	{
		using (Play p = new Play()) {
			Player.Start();
			Engine.LoadLevel("GameEnding");
			p.Do("wait 9");
			Assert.Equal(0, define._iscleared);
			p.Do("wait 1.5");
			// The cleared flag is set between 9 and 10.5 seconds into the ending.
			Assert.Equal(1, define._iscleared);
			p.Do("wait 2");
			Assert.Equal("GameTitle", Engine.LoadedLevel);
			p.Restart();
			// Zeroed before rereading so the assert proves the flag came from the save.
			define._iscleared = 0;
			define.Instance.read_information();
			Assert.Equal(1, define._iscleared);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void GameToChange_loads_the_scene_it_names()
	{
		using (Play p = new Play()) {
			Engine.LoadLevel("GameToChange");
			p.Do("wait 0.1");
			// A tenth of a second after GameToChange loads, the current scene is GameLogo.
			Assert.Equal("GameLogo", Engine.LoadedLevel);
		}
	}
}

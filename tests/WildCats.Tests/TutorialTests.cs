using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The battle tutorial (GameTutorial), from a new game's title to the lobby.
public class TutorialTests
{
	static Play New()
	{
		Play p = new Play();
		Player.Start();
		// Set after Start, so the battle's random draws repeat.
		Random.seed = 0;		// define.initialize seeds from the clock
		GameRuns.m_state = GameRuns.GameState.GameClear;	// as a won battle leaves it before a reset
		// Seven seconds reach the title. Four more let the tutorial scene load.
		p.Do("wait 7", "click butGoBattle", "wait 4");
		return p;
	}

	// The explanation on the screen, waiting up to `seconds` for it; null while a step waits for the player.
	static string Text(Play p, float seconds = 0)
	{
		for (float t = 0; ; t += 0.5f) {
			Match m = Regex.Match(p.Show(), "label labExplain: (.*)");
			// Polls every 0.5 s. With 0 seconds it checks the screen once.
			if (m.Success || t >= seconds) return m.Success ? m.Groups[1].Value.TrimEnd() : null;
			p.Do("wait 0.5");
		}
	}

	static Vector2 At(Play p, string actor)
	{
		Match m = Regex.Match(p.Show(), "actor " + actor + @"\(Clone\) at (-?\d+),(-?\d+) hp (\d+)/(\d+)");
		Assert.True(m.Success, actor + " on the field");
		return new Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value));
	}

	// Finger down on `a`, moved through the middle to `b` (10 px up: the actor's body), lifted.
	static void Drag(Play p, Vector2 a, Vector2 b, float up = 10)
	{
		p.Do(string.Format("press {0} {1}", a.x, a.y), string.Format("press {0} {1}", (a.x + b.x) / 2 + 30, (a.y + b.y) / 2 + 30),
			string.Format("press {0} {1}", b.x, b.y + up), "release");
	}

	static int Hp(Play p, string actor) { return int.Parse(Regex.Match(p.Show(), "actor " + actor + @"\(Clone\) at \S+ hp (\d+)").Groups[1].Value); }

	[Fact]
	public void New_game_plays_the_tutorial_to_the_lobby_then_starts_in_the_lobby()
	{
		using (Play p = New()) {
			Assert.Contains("scene GameTutorial", p.Out.ToString());
			int step = 0;
			// Step n shows string 595 + n. step counts the explanations seen so far.
			System.Action next = () => Assert.Equal(define.Instance.get_string(595 + step++), Text(p, 20));
			System.Action tap = () => Assert.True(Player.Click("butTutorialTouch"));
			next(); tap(); next(); tap();
			Assert.Null(Text(p, 3));						// waits for the leader in the circle
			// While a step waits for the player, the touch button cannot be clicked.
			Assert.False(Player.Click("butTutorialTouch"));
			// An up of 0 drops exactly on the mark, not on a body.
			Drag(p, At(p, "army00"), new Vector2(746, 443), 0);
			next(); tap();
			Drag(p, At(p, "army00"), new Vector2(584, 321), 0);
			Assert.Null(Text(p, 3));						// one hero is not enough
			Drag(p, At(p, "army01"), new Vector2(335, 90), 0);
			next(); tap();
			next(); tap();									// the first monster came and attacked
			Drag(p, At(p, "army00"), At(p, "m00"));
			next();
			Assert.DoesNotContain("actor m00", p.Show());
			tap(); next(); tap(); next(); tap();
			Assert.True(Hp(p, "army00") < define.Instance.m_players[0].GetComponent<GClient>().m_mhp);
			Drag(p, At(p, "army01"), At(p, "army00"));		// the healer onto the wounded leader
			next();
			Assert.Equal(define.Instance.m_players[0].GetComponent<GClient>().m_mhp, Hp(p, "army00"));
			tap(); next(); tap();
			Vector2 healer = At(p, "army01");
			Drag(p, healer, healer);						// and onto himself
			next(); tap(); next(); tap(); next(); tap();
			next(); tap();
			Drag(p, At(p, "army00"), At(p, "m02"));
			next(); tap(); next(); tap();
			Assert.Null(Text(p, 2));						// waits for the skill
			p.Do("click butActiveSkill0");
			next(); tap(); next();
			// All 18 explanations have been shown.
			Assert.Equal(18, step);
			tap();
			p.Do("wait 4");
			Assert.StartsWith("scene GameLobby", p.Show());
			Assert.Equal(100, define._coin);
			Assert.Equal(1, define._prologue);
			Assert.Empty(Engine.Errors);

			// Cleared in memory only. After the restart the saved 100 coins and prologue flag must
			// come back.
			define._coin = 0; define._prologue = 0;
			p.Restart();
			Player.Start();
			p.Do("wait 7", "click butGoBattle", "wait 4");
			Assert.Contains("scene GameLobby", p.Out.ToString());
			Assert.DoesNotContain("GameTutorial", p.Out.ToString());
			Assert.Equal(100, define._coin);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Heroes_keep_30_hit_points_while_the_tutorial_runs()
	{
		using (Play p = New()) {
			Text(p, 10);
			Player.Click("butTutorialTouch");
			Player.Click("butTutorialTouch");
			GClient leader = define.Instance.m_players[0].GetComponent<GClient>();
			leader.m_chp = 1;
			p.Do("wait 0.1");
			// The tutorial restores a hero's 30 hit points within 0.1 s.
			Assert.Equal(30, leader.m_chp);
		}
	}
}

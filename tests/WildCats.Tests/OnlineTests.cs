/*
 * Drives the game through the Play harness to check behaviour that depends on the UNITY_INTERNET
 * switch: the start-up request for ad switches, the bank and store, restoring owned purchases, the
 * timed ad video, the review prompt, title links and analytics events. Most tests go through
 * Lobby, which writes a save with the tutorials done, 100 coins and 7 catnip, boots the player and
 * walks from the title into the lobby. Saved then rereads that save to prove values reached disk.
 * The game state in define, GameLobby, GameRuns and GoogleAnalytics is static and shared between
 * tests, so each test resets what it relies on before calling Player.Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The start-up ad check, the bank, restoring purchases, the ad video, the review prompt, links, analytics.
public class OnlineTests
{
	// From the start command to the lobby, with a save at the given area of world 0 (the areas before it cleared).
	static Play Lobby(bool online, int stageno = 8, int review = 1)
	{
		// The Play is created first so the save folder already points at a fresh temp directory
		// when save_information runs below.
		Play p = new Play(online);
		// initialize followed by read_information resets define's static fields from the empty
		// folder before the test's own values overwrite them.
		define.Instance.initialize();
		define.Instance.read_information();
		define._prologue = 1;
		define._tutorial_lobby = 1;
		define._coin = 100;
		define._catnip = 7;
		define._stageno = stageno;
		define._isreview = review;
		// Marks areas 0 to stageno-1 as cleared, so with the default of 8 the save resumes at area
		// 8 with areas 0..7 done.
		for (int i = 0; i < stageno; i++) define.set_waveclear(i, 1);
		define.Instance.save_information();
		// The world number and selected wave are static and would otherwise carry over from an
		// earlier test.
		GameRuns.m_worldno = 0;
		GameLobby._Selectwaveno = 0;
		// Clearing the event list lets tests read events.Last() knowing it came from this run.
		GoogleAnalytics.Instance.events.Clear();
		Player.Start();
		// Seven seconds cover the logo and title, four cover loading the lobby; butGoBattle leads
		// to the lobby rather than the tutorial because _prologue is 1.
		return p.Do("wait 7", "click butGoBattle", "wait 4");
	}

	/// <summary>
	/// Zeroes the in-memory values before rereading, so the asserts pass only if coin and catnip
	/// were actually written to the save.
	/// </summary>
	static void Saved(Play p, int coin, int catnip)
	{
		define._coin = define._catnip = 0;
		define.Instance.read_information();
		Assert.Equal(coin, define._coin);
		Assert.Equal(catnip, define._catnip);
	}

	[Fact]
	public void Start_asks_the_server_for_the_ad_switches_online_only()
	{
		// Cleared first so the offline half cannot pass on switches left true by an earlier test.
		define._isEnableBanner = define._isEnableVideo = false;
		using (Play p = new Play()) {
			Player.Start();
			p.Do("wait 5");
			Assert.Equal("GameTitle", Engine.LoadedLevel);
			Assert.False(define._isEnableBanner || define._isEnableVideo || AdMobManager.Instance.initialized);
		}
		using (Play p = new Play(online: true)) {
			// Clearing LastForm means the next check reads only fields posted during this start.
			ResourceServer.LastForm.Clear();
			Player.Start();
			p.Do("wait 5");
			// Reads the three posted fields in that order and expects "0,WildCats,120"; build 120
			// goes with the "Ver 1.20" label that StartTests checks.
			Assert.Equal("0,WildCats,120", string.Join(",", new[] { "deviceType", "gameName", "buildNo" }.Select(k => ResourceServer.LastForm[k])));
			Assert.True(define._isEnableBanner && define._isEnableVideo && AdMobManager.Instance.initialized);
			Assert.Equal("GameTitle", Engine.LoadedLevel);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Bank_shows_the_purse_and_the_store_refuses_a_purchase()
	{
		using (Play p = Lobby(false)) {
			p.Do("click BtnGoBank");
			string s = p.Show();
			Assert.Contains("label labBankGold: 100\n", s);
			Assert.Contains("label labBankCatnip: 7\n", s);
			Assert.Contains("button BtnCatnip04", s);
			// The shop button is not listed while the bank panel is open.
			Assert.DoesNotContain("button BtnGoShop", s);
			GameObject loading = GameLobby.GetLobby().m_panelLoading;
			p.Do("click BtnGold03");
			// A purchase attempt offline shows the loading panel at once, and one second later it
			// is hidden again.
			Assert.True(loading.activeSelf);
			p.Do("wait 1");
			Assert.False(loading.activeSelf);
			// A catnip product and leaving the bank still leave the purse at 100 coins and 7
			// catnip.
			p.Do("click BtnCatnip00", "wait 1", "click butBackToWorld");
			Assert.False(loading.activeSelf);
			Assert.Equal(100, define._coin);
			Assert.Equal(7, define._catnip);
			Assert.DoesNotContain("labBankGold", p.Show());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void An_owned_purchase_is_restored_once()
	{
		// The owned purchase is registered with the store stub before the lobby starts, so the
		// inventory query finds it.
		GoogleIAB.testAddOwnedPurchase("com.wildcats.catnip01");
		using (Play p = Lobby(true)) {
			Assert.True(AdMobManager.Instance.initialized);
			// The banner is shown first so the check below can prove that restoring the purchase
			// hides it.
			AdMobManager.Instance.ShowAdMob();
			Assert.Contains("button BtnQueryInventory", p.Show());
			p.Do("click BtnQueryInventory", "wait 1");
			// catnip01 adds 330 to Lobby's 7, giving 337, the same amount the product table in the
			// last test expects.
			Assert.Equal(7 + 330, define._catnip);
			Assert.Equal(1, define._ispurchase);
			Assert.False(AdMobManager.Instance.shown);
			string s = p.Show();
			Assert.Contains("label labCatnip: 337", s);
			Assert.DoesNotContain("BtnQueryInventory", s);
			Assert.Empty(Engine.Errors);
			Saved(p, 100, 337);
			// After a round trip through the title the restore button does not come back.
			p.Do("click BtnGoTitle", "wait 5", "click butGoBattle", "wait 4");
			Assert.DoesNotContain("BtnQueryInventory", p.Show());
		}
	}

	[Fact]
	public void A_failed_consumption_says_so()
	{
		using (Play p = Lobby(true)) {
			Assert.DoesNotContain("BtnQueryInventory", p.Show());
			// Feeding an inventory result directly makes the restore button appear for a gold
			// product; its click ends with the failure message and coins still at 100.
			GameLobby.GetLobby().success_queryinventory_purchase(new List<GooglePurchase> { new GooglePurchase("com.wildcats.gold00") });
			p.Do("click BtnQueryInventory", "wait 1");
			Assert.Contains("label labMessage: Purchase Failed! Please restart game.", p.Show());
			Assert.Equal(100, define._coin);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void The_ad_video_gives_gold_then_waits_five_minutes()
	{
		using (Play p = Lobby(true)) {
			// Setting the last show 300 s back makes the video available now; the 1.1 s wait lets
			// the lobby's once-a-second timer notice.
			GameLobby._LastAdsVideoShowTime = DateTime.Now.AddSeconds(-300);
			p.Do("wait 1.1", "click BtnShowAdsVideo");
			Assert.Contains("label labAdsRewardGold: +300", p.Show());
			// 100 starting coins plus the 300 reward.
			Assert.Equal(400, define._coin);
			Assert.Equal("Video", GoogleAnalytics.Instance.events.Last().label);
			p.Do("click BtnAdsRewardOK", "wait 1.1");
			string s = p.Show();
			Assert.DoesNotContain("BtnAdsRewardOK", s);
			Assert.Contains("label labGold: 400", s);
			// Just after the reward the countdown reads 05:00 or 04:59, depending on whether a
			// second has already ticked.
			Assert.Matches("label labRemainAdsVideoTime: 0(5:00|4:59)", s);
			Assert.DoesNotContain("button BtnShowAdsVideo", s);
			// 290 s back leaves 10 s, shown as 00:10.
			GameLobby._LastAdsVideoShowTime = DateTime.Now.AddSeconds(-290);
			p.Do("wait 1.1");
			Assert.Contains("label labRemainAdsVideoTime: 00:10", p.Show());
			GameLobby._LastAdsVideoShowTime = DateTime.Now.AddSeconds(-300);
			// Removing UNITY_INTERNET mid-test turns the game offline with the timer expired, so
			// the click shows only the message and pays nothing.
			Environment.SetEnvironmentVariable("UNITY_INTERNET", null);
			p.Do("wait 1.1", "click BtnShowAdsVideo");
			Assert.Contains("label labMessage: If you see the Video, you can get some gold.", p.Show());
			Assert.Equal(400, define._coin);
			Saved(p, 400, 7);
			Assert.Empty(Engine.Errors);
		}
		using (Play p = Lobby(false))
			Assert.DoesNotContain("BtnShowAdsVideo", p.Show());
	}

	[Fact]
	public void An_uncleared_boss_area_asks_for_a_review_once()
	{
		using (Play p = Lobby(false, 5, 0))
			Assert.DoesNotContain("labMessage", p.Show());
		using (Play p = Lobby(true, 5, 0)) {
			Assert.Contains("label labMessage: Do you like WildCats? Rate it and get 1000 gold!", p.Show());
			p.Do("click BtnYes");
			// Yes prints the store page as a url line and adds 1000 coins to the 100, giving 1100.
			Assert.Contains("url https://play.google.com/store/apps/details?id=com.elmeren.wildcats&reviewId=0", p.Out.ToString());
			Assert.Equal(1100, define._coin);
			Saved(p, 1100, 7);
			// The review flag is saved as 1, which is why the reloaded lobby below shows no
			// prompt.
			Assert.Equal(1, define._isreview);
			p.Do("click BtnGoTitle", "wait 5", "click butGoBattle", "wait 4");
			Assert.DoesNotContain("labMessage", p.Show());
			Assert.Equal(1100, define._coin);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Title_links_and_more_games_open_online()
	{
		using (Play p = new Play(online: true)) {
			Player.Start();
			p.Do("wait 5", "click BtnMoreGame");
			Assert.NotNull(GameObject.Find("PanelMoreGame(Clone)"));
			// Online, each link is printed as a url line instead of failing as it does offline.
			p.Do("click butOption", "click butLinkAlice", "click butLinkEternity");
			string o = p.Out.ToString();
			Assert.Contains("url https://play.google.com/store/apps/details?id=com.example.bloodygirl&reviewId=0", o);
			Assert.Contains("url https://play.google.com/store/apps/details?id=com.example.eternityhero&reviewId=0", o);
			Assert.Empty(Engine.Errors);
		}
	}

	/// <summary>
	/// Projects an actor's world position through the main camera and truncates to whole pixels,
	/// the form press commands take.
	/// </summary>
	static string At(GameObject g)
	{
		Vector3 v = GameObject.FindWithTag("MainCamera").GetComponent<Camera>().WorldToScreenPoint(g.transform.position);
		return (int)v.x + " " + (int)v.y;
	}

	/// <summary>
	/// Joins the sent flag, action and label of the newest event, e.g. "True Battle Begin normal,
	/// stgno:0, wrdno:0".
	/// </summary>
	static string Sent() { GAEvent e = GoogleAnalytics.Instance.events.Last(); return e.sent + " " + e.action + " " + e.label; }

	[Fact]
	public void Battle_begin_success_and_failure_are_sent_online_only()
	{
		// stageno 0 leaves nothing cleared, so wave 0 is the one offered.
		using (Play p = Lobby(false, 0)) {
			p.Do("click butWave00", "click butGoBattle", "wait 2.1");
			Assert.Empty(GoogleAnalytics.Instance.events);
		}
		using (Play p = Lobby(true, 0)) {
			p.Do("click butWave00", "click butGoBattle", "wait 2.1");
			Assert.Equal("True Battle Begin normal, stgno:0, wrdno:0", Sent());
			p.Do("wait 9");
			// Up to 50 rounds of 3 s: each round drags every hero whose m_atype is not 1 onto the
			// first monster, stopping once the state leaves Run so a stalled battle ends the loop.
			for (int t = 0; t < 50 && GameRuns.m_state == GameRuns.GameState.Run; t++) {
				foreach (GameObject h in GClient.m_armies)
					if (GClient.m_mobs.Length > 0 && h.GetComponent<GPlayer>().m_atype != 1) p.Do("press " + At(h), "press " + At(GClient.m_mobs[0]), "release");
				p.Do("wait 3");
			}
			Assert.Equal("True Battle Success normal, stgno:0, wrdno:0", Sent());
			Assert.Empty(Engine.Errors);
		}
		// Skips the lobby: a fresh save loaded straight into world 3, area 1, and up to 200
		// one-second waits until the state becomes Failed.
		using (Play p = new Play(online: true)) {
			define.Instance.initialize();
			define._worldno = GameRuns.m_worldno = 3;
			define._stageno = GameRuns.m_waveno = 1;
			GameLobby._Eventtype = 0;
			Engine.LoadLevel("GameRuns");
			for (int t = 0; t < 200 && GameRuns.m_state != GameRuns.GameState.Failed; t++) p.Do("wait 1");
			Assert.Equal("True Battle Failed normal, stgno:1, wrdno:3", Sent());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Each_product_adds_its_coins_or_catnip_and_marks_a_purchase()
	{
		using (Play p = Lobby(false)) {
			// Expected increments for product indices 00 to 04, gold and catnip paired by
			// position.
			int[] gold = { 4000, 9000, 25000, 55000, 120000 }, catnip = { 150, 330, 910, 2000, 4400 };
			for (int i = 0; i < 5; i++) {
				int c = define._coin, n = define._catnip;
				// Both products are applied per index and compared to the values read just before,
				// so each step checks only its own increment.
				GameLobby.GetLobby().processPurcaseProduct(string.Format("com.wildcats.gold{0:00}", i));
				GameLobby.GetLobby().processPurcaseProduct(string.Format("com.wildcats.catnip{0:00}", i));
				Assert.Equal(c + gold[i], define._coin);
				Assert.Equal(n + catnip[i], define._catnip);
			}
			Assert.Equal(1, define._ispurchase);
		}
	}
}

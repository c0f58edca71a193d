/*
 * Drives the lobby's shop, forge, skill shop and hero house with clicks, presses and drags, then
 * checks coins, catnip, inventory, equipped items, skill levels and hero lists in define. Lobby
 * writes a save with every tutorial done, the given coins, 300 catnip and the given item indices
 * in the first inventory slots, then loads the lobby scene directly. Closed leaves a panel and
 * checks that the lobby is back without errors. Press coordinates follow the slot layout in the
 * class comment. The last test checks price formulas on ItemSlot without any panel.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The lobby's shop, forge, skill shop and hero house, opened from the lobby's buttons and played with taps and touches.
// Slots: shop i at screen (60 + i%4*90, 520 - i/4*90), inventory i at (630 + i%4*90, ...), forge equipment e at (60 + e*90, 520).
public class ShopTests
{
	// A save with the tutorials done, coins, 300 catnip and the items in the first inventory slots; then the lobby.
	static Play Lobby(int coin, params int[] items)
	{
		Play p = new Play();
		define.Instance.initialize();
		define._prologue = define._tutorial_lobby = define._tutorial_heroshop = define._tutorial_smith = 1;
		define._tutorial_store = define._tutorial_skillshop = define._tutorial_newheros = define._isreview = 1;
		define._coin = coin;
		define._catnip = 300;
		// Slots past the given items are created from index 0, which the tests read as empty.
		for (int i = 0; i < (int)ItemSlot.Type.Size; i++) define._inven[i] = ItemSlot.create(i < items.Length ? items[i] : 0);
		define.Instance.save_information();
		Engine.LoadLevel("GameLobby");
		return p.Do("wait 1");
	}

	/// <summary>
	/// Looks up the game's string by number, so asserts do not hard-code text.
	/// </summary>
	static string Text(int i) { return define.Instance.get_string(i); }

	static void Closed(Play p, string back)
	{
		p.Do("click " + back);
		string s = p.Show();
		Assert.Contains("button BtnGoShop", s);
		Assert.DoesNotContain("butInven", s);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShopBuysSellsAndDrags()
	{
		using (Play p = Lobby(5000, 37, 1, 40)) {
			// The static list is cleared so the stock read after opening is the one built now.
			UIPanelShop._Update_shoplist.Clear();
			p.Do("click BtnGoShop");
			var stock = UIPanelShop._Update_shoplist;
			// Items of kind below 12 are rank 2 or rank 8 and up, with at least four of rank 2.
			Assert.All(stock.Where(a => a.kind < 12), a => Assert.True(a.rank == 2 || a.rank >= 8));
			Assert.True(stock.Count(a => a.kind < 12 && a.rank == 2) >= 4);

			// Reads the shop panel's private slots through reflection so prices are computed on
			// the same slots the panel uses.
			ItemSlot[] slots = (ItemSlot[])typeof(UIPanelShop).GetField("m_shopslot", BindingFlags.NonPublic | BindingFlags.Instance)
				.GetValue(GameLobby.GetLobby().m_panels[5].GetComponent<UIPanelShop>());
			aItem a0 = stock[0];
			int price = a0.get_buyprice(slots[0]);
			// 60,520 is shop slot 0.
			string s = p.Do("press 60 520", "release").Show();
			Assert.Contains("label m_shopitemname0: " + Text(a0.idx), s);
			Assert.Contains("label m_shop_gold2: " + price, s);
			Assert.Contains((slots[0].opvalue[0] > 0 ? "label m_shop_value_magic1: " : "label m_shop_value1: ") + a0.get_mainpoint(1), s);
			// The second buy hits the emptied slot and changes nothing; the item lands in
			// inventory 3, the first free slot after items 37, 1 and 40.
			p.Do("click BtnBuy", "click BtnBuy");		// again on the emptied shop slot: nothing
			Assert.Equal(5000 - price, define._coin);
			Assert.Equal(a0.idx, define._inven[3].idx);

			// 630,520 is inventory 0 (item 37); it sells for 50 and the second sell finds nothing.
			p.Do("press 630 520", "release", "click BtnSell", "click BtnSell");
			Assert.Equal(5000 - price + 50, define._coin);
			Assert.Equal(0, define._inven[0].idx);

			// 720,520 is inventory 1 and 720,430 one row below it, inventory 5.
			p.Do("press 720 520", "press 720 430", "release");		// inventory 1 -> 5
			Assert.Equal(0, define._inven[1].idx);
			Assert.Equal(1, define._inven[5].idx);
			int coin = define._coin;
			int price1 = stock[1].get_buyprice(slots[1]);
			// Dropping a shop item on the inventory buys it into slot 0, freed by the earlier
			// sale.
			p.Do("press 150 520", "press 900 250", "release");		// shop 1 -> inventory: bought into the first free slot
			Assert.Equal(stock[1].idx, define._inven[0].idx);
			Assert.Equal(coin - price1, define._coin);
			coin = define._coin;
			// Inventory 2 (item 40) dropped over the shop area sells for 333.
			p.Do("press 810 520", "press 100 400", "release");		// inventory 2 -> shop: sold
			Assert.Equal(0, define._inven[2].idx);
			Assert.Equal(coin + 333, define._coin);

			// Rereading the save confirms every trade was written.
			define.Instance.read_information();
			Assert.Equal(coin + 333, define._coin);
			Assert.Equal(new[] { stock[1].idx, 0, 0, a0.idx, 0, 1 }, define._inven.Take(6).Select(i => i.idx));

			// With 10 coins, buying shop slot 2 at 240,520 is refused and the inventory is
			// unchanged.
			define._coin = 10;
			p.Do("press 240 520", "release", "click BtnBuy");
			Assert.Equal(10, define._coin);
			Assert.Equal(stock[1].idx, define._inven[0].idx);
			Assert.Equal(0, define._inven[2].idx);
			Closed(p, "butBackFromShop");
		}
	}

	[Fact]
	public void ForgeEquipsUpgradesAndTakesTheMagicTicket()
	{
		// Inventory 0 to 3 hold items 37, 1, 40 and 153.
		using (Play p = Lobby(5000, 37, 1, 40, 153)) {
			Assert.Contains("label m_smith_itemname0: Old Staff", p.Do("click BtnGoArmory").Show());
			Assert.Contains("actor army00(Clone)", p.Show());
			// Equipping swaps: 37 goes on and the item worn before, 36, takes inventory 0.
			p.Do("click butInven00", "click BtnEquip");		// a tap lifts the item and drops it back where the finger is
			Assert.Equal(37, define._playeritem[0].idx);
			Assert.Equal(36, define._inven[0].idx);
			p.Do("click butInven01", "click BtnEquip");		// a sword: Shaun may not
			Assert.Equal(37, define._playeritem[0].idx);
			Assert.Equal(new[] { 36, 1, 40, 153 }, define._inven.Take(4).Select(i => i.idx));

			// 60,520 is forge equipment 0; the first upgrade costs 60 coins (5000 to 4940).
			p.Do("press 60 520", "release", "click butUpgrade");
			Assert.Equal(2, define._playeritem[0].Lv);
			Assert.Equal(4940, define._coin);
			// The second upgrade costs 120 (4940 to 4820).
			p.Do("click butUpgrade");
			Assert.Equal(38, define._playeritem[0].idx);		// +3: the next rank's staff
			Assert.Equal(1, define._playeritem[0].Lv);
			Assert.Equal(4820, define._coin);

			// 900,520 selects inventory 3, item 153; butSlot_i2 then targets inventory 2 and asks
			// for confirmation with string 613.
			p.Do("press 900 520", "release", "click butUpgrade", "click butSlot_i2");
			Assert.Contains("label labMessage: " + Text(613), p.Show());
			p.Do("click BtnYes");
			// After Yes the target has options and the item in inventory 3 is gone.
			Assert.True(define._inven[2].opvalue[0] > 0);
			Assert.Equal(0, define._inven[3].idx);
			Assert.Contains("label m_smith_value_option0: ", p.Show());
			Closed(p, "butBackFromShop");
		}
		using (Play p = Lobby(5000, 153)) {
			// With only the ticket in inventory, the upgrade goes to the equipped item and the
			// ticket stays.
			p.Do("click BtnGoArmory", "click butUpgrade");		// Shaun's staff is selected, a ticket lies in inventory 0
			Assert.Equal(2, define._playeritem[0].Lv);
			Assert.Equal(153, define._inven[0].idx);
		}
	}

	[Fact]
	public void SkillShopUpgradesInOrder()
	{
		using (Play p = Lobby(0)) {
			aArmy dale = ArmyData.arrays[1];
			string s = p.Do("click BtnGoSkills", "click butSkillHero1", "click butSkill01").Show();
			// The name and description strings are found at 351 and 471 plus the skill number
			// minus 1.
			Assert.Contains("label m_skill_itemname0: " + Text(351 + dale.skill[1] - 1), s);
			Assert.Contains("label m_skill_itemcontents: " + Text(471 + dale.skill[1] - 1), s);
			Assert.Contains("label m_skill_lv1: 0", s);
			int cost = SkillData.arrays[dale.skill[1] - 1].get_catnip(0);
			Assert.Contains("label m_skill_gold2: " + cost, s);

			p.Do("click butSkill02");
			// Click returns false when the button does not take the click.
			Assert.False(Player.Click("butSkillUpgrade"));		// slot 2 needs slot 1
			p.Do("click butSkill01", "click butSkillUpgrade");
			// Index 12 holds the level of the skill opened by butSkill01 for hero 1, and 11 that
			// of butSkill00.
			Assert.Equal(1, define.get_skillLv(12));
			Assert.Equal(300 - cost, define._catnip);

			p.Do("click butSkill00", "click butSkillUpgrade", "click butSkillUpgrade");
			// Two upgrades reach 3, so that skill starts at level 1.
			Assert.Equal(3, define.get_skillLv(11));
			Assert.False(Player.Click("butSkillUpgrade"));		// level 3 is the top
			Assert.Contains("label m_skill_lv0: 3", p.Show());
			p.Do("click butSkillHero2");		// an empty hero slot
			Closed(p, "butBackToWorld");
			// The level is read before reopening so the single upgrade below can be checked as +1.
			int lv = define.get_skillLv(0);
			Assert.Contains("label m_skill_lv0: " + lv, p.Do("click BtnGoSkills").Show());	// opens on Shaun again
			p.Do("click butSkillUpgrade");
			Assert.Equal(lv + 1, define.get_skillLv(0));
			Closed(p, "butBackToWorld");
		}
	}

	[Fact]
	public void HeroHouseHiresAndMovesHeroes()
	{
		using (Play p = Lobby(2400)) {
			p.Do("click BtnGoArmory", "click butBackFromShop");		// the forge made Shaun's figure
			Assert.Contains("label m_home_itemname0: " + Text(323), p.Do("click BtnGoHeros").Show());
			Assert.Contains("label m_home_itemname0: " + Text(324), p.Do("click butRoamRight").Show());
			Assert.Contains("label m_home_itemname0: " + Text(323), p.Do("click butRoamLeft").Show());
			p.Do("click butRoamRight", "click butBackFromHome");
			Assert.Contains("label m_home_itemname0: " + Text(323), p.Do("click BtnGoHeros").Show());	// opens on the first again
			// Hiring the second roaming hero costs 300 (2400 to 2100); hero 4 goes to hold 0 and
			// only hero 2 stays roaming.
			p.Do("click butRoamRight", "click butEmploy");
			Assert.Equal(2100, define._coin);
			Assert.Equal(4, define._holdheros[0]);
			Assert.Equal(new[] { 2 }, define._roamheros);

			// Moving a party hero to hold 0 changes the party and hold lists as checked below.
			p.Do("click butHomeHero0", "click butHold0");
			Assert.Equal(new[] { 1, 3 }, define._players);
			Assert.Equal(1, define._holdheros[1]);
			p.Do("click butHomeHero3");
			Assert.Contains("label labMessage: " + Text(627), p.Show());
			// Yes pays 2000 (2100 to 100) and the party grows to four.
			p.Do("click BtnYes", "click butHold1");
			Assert.Equal(100, define._coin);
			Assert.Equal(4, define._playercount);
			Assert.Equal(new[] { 1, 3, 0 }, define._players);

			Closed(p, "butBackFromHome");
			// Closing rebuilds the lobby figures in the new party order.
			Assert.Contains("army01(Clone)", define.Instance.m_players[0].name);
			Assert.Contains("army03(Clone)", define.Instance.m_players[1].name);
		}
	}

	[Fact]
	public void HeroHouseRefusesWhenGoldIsShort()
	{
		using (Play p = Lobby(150)) {
			// The first hire costs 100 (150 to 50); the second is refused because it costs 300.
			p.Do("click BtnGoHeros", "click butEmploy", "click butHold0", "click butEmploy");
			Assert.Equal(new[] { 0, 1, 2 }, define._players);
			Assert.Equal(new[] { 3 }, define._roamheros);		// Goulie costs 300
			Assert.Equal(50, define._coin);
			// Confirming a hire with 50 coins ends in message 628.
			p.Do("click butHomeHero3", "click BtnYes", "wait 0.5");
			Assert.Contains("label labMessage: " + Text(628), p.Show());
			Assert.Contains("label labMessage: Are you sure quit?", p.Do("key Escape").Show());	// the back key over a message
			// A second Escape closes the quit question, leaving the party and coins as they were.
			Assert.DoesNotContain("labMessage", p.Do("key Escape", "wait 0.1").Show());
			Assert.Equal(3, define._playercount);
			Assert.Equal(50, define._coin);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void PricesCountMagicOptionsAndTheDragMarker()
	{
		using (new Play()) {
			define.Instance.initialize();
			aItem staff = ItemData.arrays[36];
			ItemSlot s = ItemSlot.create(37);
			Assert.Equal(staff.price, staff.get_buyprice(s));
			// The sell price is a third of the price, by integer division.
			Assert.Equal(staff.price / 3, staff.get_sellprice(s));
			// Adds 2 or 3 distinct options at random.
			GameLobby.set_magicupgrade(s, 0);		// 2..3 options
			int[] types = s.optype.Where((t, i) => s.opvalue[i] > 0).ToArray();
			Assert.InRange(types.Length, 2, 3);
			Assert.Equal(types.Length, types.Distinct().Count());
			// Each option point adds 5 percent by integer math: a price of 300 with options
			// summing to 6 gives 300 + 300*6*5/100 = 390.
			Assert.Equal(staff.price + staff.price * s.opvalue.Sum() * 5 / 100, staff.get_buyprice(s));
			ItemSlot drag = new ItemSlot();
			drag.copy(s);
			// The +1000 drag marker is dropped again when copied back, as the asserts show.
			drag.idx += 1000;
			ItemSlot back = new ItemSlot();
			back.copy(drag);
			Assert.Equal(37, back.idx);
			Assert.Equal(s.opvalue, back.opvalue);
		}
	}
}

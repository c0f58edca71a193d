/*
 * Checks the data layer without playing a scene: the tables loaded by Player.Start or
 * define.Instance.initialize, text lookup, the encrypted save lang_wildcats.dat in the Play
 * directory, and the rules that link the tables. Progress writes a set value into each saved
 * field, Forget overwrites the same fields, and AssertProgress expects the first values back, so a
 * field left out of saving or reading fails the round trip. Each test opens its own Play, and the
 * culture test restores CurrentCulture in finally.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's tables, texts and save.
public class DataTests
{
	[Fact]
	public void Start_loads_every_table_and_creates_the_save()
	{
		using (Play p = new Play()) {
			Player.Start();
			// The ranges leave room for the tables to grow by a few rows.
			Assert.Equal(12, ArmyData.arrays.Count);
			Assert.InRange(ItemData.arrays.Count, 140, 160);
			Assert.InRange(SkillData.arrays.Count, 114, 120);
			Assert.True(MobData.arrays.Count >= 29);
			Assert.Equal("Select a target first.", define.Instance.get_string((int)SmallTitle.Att0));
			// Start writes the save file into the Play directory.
			Assert.True(File.Exists(Path.Combine(p.Dir, "lang_wildcats.dat")));
			// Resetting gives new-game values: party 0 and 1, roaming heroes 2 and 3, and 100
			// coins.
			define.Instance.reset_information();
			Assert.Equal(new[] { 0, 1 }, define._players);
			Assert.Equal(new[] { 2, 3 }, define._roamheros);
			Assert.Equal(100, define._coin);
			Assert.Empty(Engine.Errors);
		}
	}

	static void Progress()
	{
		define._coin = 4321; define._catnip = 77; define._worldno = 1; define._stageno = 3;
		define._inven[2] = ItemSlot.create(120); define._inven[2].Lv = 2;
		define._playeritem[4] = ItemSlot.create(44);
		define._players.Clear(); define._players.AddRange(new[] { 0, 1, 2 });
		define._roamheros.Clear(); define._roamheros.Add(3);
		define._holdheros[0] = 5;
		// 1*11+2 is skill index 13, which AssertProgress reads back.
		define.set_skillLv(1 * 11 + 2, 3);
		// 30+4 is world 1 area 4, which AssertProgress reads as index 34.
		define.set_waveclear(30 + 4, 1);
	}

	static void Forget()
	{
		define._coin = 0; define._catnip = 0; define._worldno = 0; define._stageno = 0;
		define._inven[2] = ItemSlot.create(0); define._playeritem[4] = ItemSlot.create(1);
		define._players.Clear(); define._roamheros.Clear(); define._holdheros[0] = 0;
		define.set_skillLv(1 * 11 + 2, 0); define.set_waveclear(30 + 4, 0);
	}

	static void AssertProgress()
	{
		Assert.Equal(4321, define._coin);
		Assert.Equal(77, define._catnip);
		Assert.Equal(1, define._worldno);
		Assert.Equal(3, define._stageno);
		Assert.Equal(120, define._inven[2].idx);
		Assert.Equal(2, define._inven[2].Lv);
		// Beyond idx and Lv, the item's opvalue must equal that of a newly created item 120.
		Assert.Equal(ItemSlot.create(120).opvalue, define._inven[2].opvalue);
		Assert.Equal(44, define._playeritem[4].idx);
		Assert.Equal(new[] { 0, 1, 2 }, define._players);
		Assert.Equal(new[] { 3 }, define._roamheros);
		Assert.Equal(5, define._holdheros[0]);
		Assert.Equal(3, define.get_skillLv(13));
		Assert.Equal(1, define.get_waveclear(34));
	}

	[Fact]
	public void Progress_is_saved_and_read_back()
	{
		using (Play p = new Play()) {
			Player.Start();
			Progress();
			define.Instance.save_information();
			p.Restart();
			// Forget runs after Restart and before the read, so AssertProgress passes only on
			// values taken from the save.
			Forget();
			define.Instance.read_information();
			AssertProgress();
		}
	}

	[Fact]
	public void Old_progress_in_PlayerPrefs_is_moved_to_the_save_file()
	{
		using (Play p = new Play()) {
			Player.Start();
			Progress();
			define.Instance.save_information();
			// The save is decrypted and the sixth note element is copied into PlayerPrefs, with
			// counts as ints and lists as strings.
			string xml = PnixCommon.PushEncryptor.Decrypt(File.ReadAllText(Path.Combine(p.Dir, "lang_wildcats.dat")));
			var note = System.Xml.Linq.XDocument.Parse(xml).Root.Elements("note").ElementAt(5);
			foreach (string key in new[] { "coin", "catnip", "stageno", "worldno", "playercount" })
				PlayerPrefs.SetInt(key, int.Parse(note.Element(key).Value));
			foreach (string key in new[] { "inven", "playeritem", "players", "holdheros", "roamheros", "skillLv", "waveclear" })
				PlayerPrefs.SetString(key, note.Element(key).Value);
			// FileVersion "1.00" together with the deleted file leaves PlayerPrefs as the only
			// source of progress.
			PlayerPrefs.SetString("FileVersion", "1.00");
			File.Delete(Path.Combine(p.Dir, "lang_wildcats.dat"));
			Forget();
			define.Instance.read_information();
			AssertProgress();
			Forget();
			// A second read after another Forget proves the first read wrote the progress into a
			// new save file.
			define.Instance.read_information();		// the moved progress is in the save file now
			AssertProgress();
		}
	}

	[Fact]
	public void Decimals_read_alike_on_a_phone_whose_decimal_mark_is_a_comma()
	{
		System.Globalization.CultureInfo was = System.Globalization.CultureInfo.CurrentCulture;
		// In de-DE the decimal mark is a comma, so culture-dependent parsing would misread table
		// values such as 1.05.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try {
			using (new Play()) {
				define.Instance.initialize();
				RegenData r = new RegenData();
				r.read_regen(0, 1);
				Assert.Equal(1.05f, r.hardness);		// world00 area 2
				Assert.Equal(1.2f, SkillData.arrays[1].runtime);
				Assert.Equal(1.2f, ArmyData.arrays[1].maxidletime);
			}
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = was; }
	}

	[Fact]
	public void Tables_keep_the_rules_the_scripts_rest_on()
	{
		using (new Play()) {
			define.Instance.initialize();
			BattleData.initialize();
			var items = ItemData.arrays; var skills = SkillData.arrays;
			// Items are numbered from 1 in table order, which lookups of the form arrays[idx - 1]
			// depend on.
			Assert.All(items, it => Assert.Equal(items.IndexOf(it) + 1, it.idx));
			Assert.Equal(13, items[152].kind);
			// Items 121 to 140 must be of kinds 7 to 12.
			Assert.All(items.Skip(120).Take(20), it => Assert.InRange(it.kind, 7, 12));
			foreach (aArmy a in ArmyData.arrays) {
				Assert.All(new[] { a.weapon, a.armor, a.shield }, id => Assert.InRange(id, 1, items.Count));
				// An army's kind-0 skills must be exactly 3*idx+1 to 3*idx+3 in that order, for
				// example 7, 8 and 9 for army 2.
				Assert.Equal(new[] { 3 * a.idx + 1, 3 * a.idx + 2, 3 * a.idx + 3 }, a.skill.Where(id => skills[id - 1].kind == 0));
				Assert.True(a.skill.Count(id => id >= 70 && skills[id - 1].kind == 1) <= 4);
			}
			Assert.Equal(1, ArmyData.arrays[1].atype);
			Assert.True(ArmyData.arrays[2].cost <= 100);
			// For k from 20 to 28, mob k needs a pattern and some skill must have kind k-18, which
			// covers kinds 2 to 10.
			for (int k = 20; k < 29; k++) {
				Assert.Contains(skills, s => s.kind == k - 18);
				Assert.NotEmpty(MobData.arrays[k].pattern);
			}
			foreach (aBattle b in BattleData.arrays) {
				Assert.True(b.maxno >= 1);
				Assert.All(b.mobs, m => Assert.InRange(m, 0, 19));
				// one that stands still is put on the field by its appear (GMob.create_enemy), else nothing reaches it
				Assert.All(b.mobs.Where(m => MobData.arrays[m].atype == 7 || MobData.arrays[m].mov == 0), m => Assert.Contains(m, new[] { 2, 4, 10, 13 }));
				// A battle whose isturn is 0 must list at least maxno mobs.
				if (b.isturn == 0) Assert.True(b.mobs.Count >= b.maxno);
			}
			for (int w = 0; w < 4; w++) {
				RegenData map = new RegenData();
				map.read_areainfo(w);
				Assert.InRange(map.areas.Count, 2, 30);
				// Each of worlds 0 to 3 has exactly one area with boss 23+w.
				Assert.Single(map.areas, a => a.boss == 23 + w);
				// Only worlds 1 to 3 have attribute 1 areas, and only worlds 0 to 2 have attribute
				// 2 areas.
				Assert.Equal(w > 0, map.areas.Any(a => a.attribute == 1));
				Assert.Equal(w < 3, map.areas.Any(a => a.attribute == 2));
				foreach (aArea a in map.areas) {
					Assert.All(a.childno, c => Assert.InRange(c, 0, map.areas.Count));
					RegenData r = new RegenData();
					// read_regen takes the area index, which is one less than waveno.
					r.read_regen(w, a.waveno - 1);
					Assert.All(r.warsno, i => Assert.InRange(i, 0, BattleData.arrays.Count - 1));
					if (a.attribute != 0) continue;
					Assert.InRange(r.shoprank, 2, 7);
					// The shop's rank and the rank below it must each offer items of kind 6 or
					// less and items of kinds 7 to 11.
					foreach (int rank in new[] { r.shoprank, r.shoprank - 1 }) {
						Assert.Contains(items, it => it.rank == rank && it.kind <= 6);
						Assert.Contains(items, it => it.rank == rank && it.kind > 6 && it.kind < 12);
					}
					Assert.True(items.Count(it => it.rank == r.shoprank && it.kind < 12) >= 8);
				}
			}
		}
	}
}

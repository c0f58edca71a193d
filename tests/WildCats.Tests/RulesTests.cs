/*
 * Checks rules of helper and data classes without playing through scenes: the PushEncryptor round
 * trip, the shape of CSVReader's grid, that AntiHackInt never holds its value as a plain int
 * field, ItemSlot creation, copy and emptying, area unlock rules, a Bezier point and the image
 * cache. Tests that need game tables open a Play and call define.Instance.initialize first, so
 * data loads against a fresh save folder.
 */
using System.Linq;
using PnixCommon;
using UnityEngine;
using Xunit;

// The rules the build's parts hold: cipher, CSV grid, obfuscated ints, item slots, area links.
public class RulesTests
{
	[Fact]
	public void PushEncryptor_round_trips_to_plain_text()
	{
		string plain = "<catalog><note>코인,100\n</note></catalog>";
		string enc = PushEncryptor.Encrypt(plain);
		// The cipher text must not contain the plain word and must use only base64 characters.
		Assert.DoesNotContain("catalog", enc);
		Assert.Matches("^[A-Za-z0-9+/=]+$", enc);
		Assert.Equal(plain, PushEncryptor.Decrypt(enc));
	}

	[Fact]
	public void CSVReader_grid_keeps_the_loaders_row_rule()
	{
		// The grid is indexed [column, row]; the quoted field keeps its comma as one cell.
		string[,] grid = CSVReader.SplitCsvGrid("id,name\n1,\"a,b\"\n2,x\n");
		Assert.Equal(4, grid.GetUpperBound(1));			// loaders read rows 1 .. upper-2: both data rows
		Assert.Equal("a,b", grid[1, 1]);
		Assert.Equal("2", grid[0, 2]);
		// The slot past the last data row exists but holds null.
		Assert.Null(grid[0, 3]);
		Assert.Equal(3, CSVReader.SplitCsvGrid("id\n1\n2").GetUpperBound(1));	// no final newline: row 2 is dropped
	}

	[Fact]
	public void AntiHackInt_keeps_the_value_but_not_in_plain()
	{
		AntiHackInt a = new AntiHackInt(1234);
		a.Int += 1;
		Assert.Equal(1235, a.Int);
		var fields = typeof(AntiHackInt).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		// Reflection over every private int field: none may equal the current value 1235.
		Assert.DoesNotContain(fields, f => f.FieldType == typeof(int) && (int)f.GetValue(a) == 1235);
	}

	[Fact]
	public void ItemSlot_create_copy_and_empty()
	{
		using (new Play()) {
			define.Instance.initialize();
			// Picks the first item with at least two positive stats among the seven listed.
			aItem magic = ItemData.arrays.First(it => new[] { it.attup, it.defup, it.chpup, it.autohp, it.attspeed, it.movspeed, it.cooltime }.Count(v => v > 0) >= 2);
			int[] ops = { magic.attup, magic.defup, magic.chpup, magic.autohp, magic.attspeed, magic.movspeed, magic.cooltime };
			ItemSlot s = ItemSlot.create(magic.idx);
			// create puts the first positive stat in option slot 0, its position in the ops order
			// serving as the option type.
			int first = System.Array.FindIndex(ops, v => v > 0);
			Assert.Equal(first, s.optype[0]);
			Assert.Equal(ops[first], s.opvalue[0]);

			ItemSlot drag = new ItemSlot();
			// Adding 1000 to idx is undone by copy, as the next assert shows.
			s.idx += 1000; s.Lv = 3;
			drag.copy(s);
			Assert.Equal(magic.idx, drag.idx);
			Assert.Equal(3, drag.Lv);
			drag.empty();
			Assert.Equal(0, drag.idx);
			Assert.Equal(1, drag.Lv);
			Assert.Equal(0, drag.opvalue.Sum());
			// An index past the item table yields a slot with no options.
			Assert.Equal(0, ItemSlot.create(ItemData.arrays.Count + 1).optype.Sum());
		}
	}

	[Fact]
	public void Area_opens_after_its_parent_and_closes_after_a_child()
	{
		using (new Play()) {
			define.Instance.initialize();
			// Clears 120 wave flags so earlier tests' clears do not open areas.
			for (int i = 0; i < 120; i++) define.set_waveclear(i, 0);
			RegenData w0 = new RegenData();
			w0.read_areainfo(0);
			aArea first = w0.areas[0], second = w0.areas[1];
			Assert.True(first.isclear_parent(0));
			Assert.False(second.isclear_parent(0));
			// waveno counts from 1, so its flag sits at waveno - 1.
			define.set_waveclear(first.waveno - 1, 1);
			Assert.True(second.isclear_parent(0));
			Assert.True(first.noclear_child(0));
			// The flag index is world * 30 + waveno - 1, here with world 0.
			define.set_waveclear(0 * 30 + second.waveno - 1, 1);
			Assert.False(first.noclear_child(0));

			RegenData w1 = new RegenData();
			w1.read_areainfo(1);
			Assert.True(w1.areas.First(a => a.parentno == 1).isclear_parent(1));	// a new world's entry is open on arrival
		}
	}

	[Fact]
	public void Bezier_point_and_cached_image_reach_the_caller_and_the_data_folder()
	{
		using (Play p = new Play()) {
			Vector3 v = Vector3.zero;
			define.Instance.GetBezierCurv3D(ref v, new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(2, 0, 4), 0.5f);
			// Quadratic Bezier at t = 0.5: 0.25*(0,0,0) + 0.5*(1,2,0) + 0.25*(2,0,4) = (0.5,1,0) +
			// (0.5,0,1) = (1,1,1).
			Assert.Equal(new Vector3(1, 1, 1), v);
			Texture2D tex = new Texture2D(1, 1, TextureFormat.RGBA32, false), back = null;
			tex.LoadImage(new byte[] { 1, 2, 3 });
			define.Instance.SaveImageToLocal("http://www.games-server.example/moregame/banner.png", tex);
			// The image is stored under the URL's last path segment inside the Play folder.
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(p.Dir, "banner.png")));
			Assert.True(define.Instance.GetImageFromLocal("http://www.games-server.example/moregame/banner.png", ref back));
			// Reading the cached file back gives the same bytes that were loaded.
			Assert.Equal(new byte[] { 1, 2, 3 }, back.EncodeToPNG());
		}
	}
}

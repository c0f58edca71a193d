/*
 * Loads the item table from an encrypted CSV text resource into the static list, one aItem per
 * row. It reads the columns by position. initialize returns at once when the list already has
 * entries, so repeated calls add no duplicate rows, and arrays stays empty until it runs. aItem
 * scales its stats by level and gets prices from define.Instance.get_price using the slot's level.
 */
using UnityEngine;
using System.Collections.Generic;
using PnixCommon;

// 아이템 테이블 한 줄
public class aItem
{
	public int idx;			// 1부터
	public int kind;		// GameDefine.ITEM_TYPE
	public int cls;			// 0 무기, 1 갑옷, 2 방패, 3 악세사리
	public int rank;
	public string image;
	public int chp;
	public int atk;
	public int def;
	public int lvup;		// 레벨당 증가량
	public int price;
	public int upgradeprice;
	public int specialid;	// 1 골드, 2 캣닙, 3 부활
	public int specialpoint;
	public int attup;
	public int defup;
	public int chpup;
	public int autohp;
	public int attspeed;
	public int movspeed;
	public int cooltime;

	/// <summary>
	/// Level 1 gives the base atk and each further level adds lvup: atk 10, lvup 2, lv 3 gives 10 +
	/// 2*2 = 14. A level below 1 counts as 1, and an item with no positive atk gives 0 at any
	/// level.
	/// </summary>
	public int get_atk(int lv)
	{
		if (atk <= 0)
			return 0;
		if (lv < 1) lv = 1;
		return atk + lvup * (lv - 1);
	}

	public int get_def(int lv)
	{
		if (def <= 0)
			return 0;
		if (lv < 1) lv = 1;
		return def + lvup * (lv - 1);
	}

	public int get_mainpoint(int lv)
	{
		return (def > 0) ? get_def(lv) : get_atk(lv);
	}

	// slot.idx 는 상점에서 +1000 이 붙어 오므로 쓰지 않는다.
	public int get_buyprice(ItemSlot slot)
	{
		int buy = define.Instance.get_price(price, price / 2, slot.Lv, 4);
		int op = 0;
		// Each option point adds 5% of the base price, using integer math: buy 1000 with options
		// 1, 2, 0 gives 1000 + 1000*3*5/100 = 1150, and the sell price is then 1150/3 = 383.
		for (int i = 0; i < 3; i++) op += slot.opvalue[i];
		return buy + buy * op * 5 / 100;		// 옵션 1당 5%
	}

	public int get_sellprice(ItemSlot slot)
	{
		return get_buyprice(slot) / 3;
	}

	public int get_upgradeprice(ItemSlot slot)
	{
		return define.Instance.get_price(upgradeprice, upgradeprice, slot.Lv, 4);
	}
}

public class ItemData
{
	public enum Kind
	{
		SealArmor = 6,		// 무기류의 마지막
		SealShoes = 11,		// 방어구류의 마지막
	}

	public static List<aItem> arrays = new List<aItem>();

	public static void initialize()
	{
		if (arrays.Count > 0)
			return;

		TextAsset textas =  Resources.Load("data/item") as TextAsset;
		string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(textas.text));

		// Row 0 is skipped, and so are the last two rows, because y stops two below the upper
		// bound. Column 1 is never read.
		for (int y=1; y < grid.GetUpperBound(1)-1; y++) {
			aItem it = new aItem();
			it.idx			= int.Parse(grid[0,y]);
			it.kind			= int.Parse(grid[2,y]);
			it.cls			= int.Parse(grid[3,y]);
			it.rank			= int.Parse(grid[4,y]);
			it.image		= grid[5,y];
			it.chp			= int.Parse(grid[6,y]);
			it.atk			= int.Parse(grid[7,y]);
			it.def			= int.Parse(grid[8,y]);
			it.lvup			= int.Parse(grid[9,y]);
			it.price		= int.Parse(grid[10,y]);
			it.upgradeprice	= int.Parse(grid[11,y]);
			it.specialid	= int.Parse(grid[12,y]);
			it.specialpoint	= int.Parse(grid[13,y]);
			it.attup		= int.Parse(grid[14,y]);
			it.defup		= int.Parse(grid[15,y]);
			it.chpup		= int.Parse(grid[16,y]);
			it.autohp		= int.Parse(grid[17,y]);
			it.attspeed		= int.Parse(grid[18,y]);
			it.movspeed		= int.Parse(grid[19,y]);
			it.cooltime		= int.Parse(grid[20,y]);
			arrays.Add(it);
		}
		textas = null;
	}
}

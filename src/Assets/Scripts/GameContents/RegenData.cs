/*
 * Reads one world's encrypted CSV as either one wave's spawn and reward settings or the overworld
 * area graph. Areas link to a parent and up to four children by 1-based number, and the clear
 * checks read define flags at world * 30 + zero-based area index.
 */
using UnityEngine;
using System.Collections.Generic;
using PnixCommon;

public class aArea
{
	public int clear;
	public int waveno;		// 지역id
	public int parentno;	// 부모 지역
	public int[] childno = new int[4];	// 자식 지역
	public int attribute;
	public int boss;
	public int eventno;

	public bool isclear_parent(int wno)
	{
		int iparent = parentno - 1;
		// Parent number 0 means no parent, and for example world 2 with parent 4 reads flag 63.
		if (parentno == 0 || define.get_waveclear(wno * 30 + iparent) > 0)
			return true;
		
		// Outside world 0, a parent of area 1 counts as cleared.
		if (wno > 0 && parentno == 1)
			return true;

		return false;
	}

	public bool noclear_child(int wno)
	{
		for(int i=0; i<4; i++) {
			int ich = childno[i] - 1;
			// Child entries of 0 are skipped, so the result is true only if no listed child is
			// cleared.
			if (ich >= 0 && define.get_waveclear(wno * 30 + ich) > 0) return false;
		}
		return true;
	}
}

public class RegenData
{
	public float hardness;			// 몬스터의 강도
	public int idx;
	public int shoprank;
	public int wavecount;
	public int awardcoin;			// 지역 클리어 시 주어지는 보상
	public int awardcatnip;			// 지역 클리어 시 주어지는 보상
	public int maxmobcount;
	public int landno;
	public int bossidnr;
	public int eventno;

	public List<aArea> areas = new List<aArea>();
	public List<int> warsno = new List<int>();

	public void read_regen(int world, int wave)
	{
		// Worlds above 3 reuse world 3's file, named with two digits such as data/world03.
		if (world>3) world = 3;
		TextAsset textas =  Resources.Load("data/world"+string.Format("{0:00}", world)) as TextAsset;
		string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(textas.text));
		define def = define.Instance;

		wavecount = grid.GetUpperBound(1) - 1;
		var pos = wave+1;
		// Row 0 is a header, so wave 0 reads row 1, and an out-of-range wave leaves the fields
		// unchanged and wavecount one higher.
		if (pos < wavecount) {
			wavecount--;
			string[] sk 	= def.split_string("_",grid[1,pos]);
			foreach(string s in sk) warsno.Add (int.Parse(s));
			idx            = int.Parse (grid[0,pos]) - 1;
			hardness       = float.Parse(grid[2,pos], System.Globalization.CultureInfo.InvariantCulture);
			awardcoin      = int.Parse(grid[3,pos]);
			shoprank       = int.Parse(grid[4,pos]);
			maxmobcount    = int.Parse(grid[5,pos]);
			landno         = int.Parse(grid[6,pos]);
			bossidnr       = int.Parse(grid[9,pos]);
			awardcatnip    = int.Parse(grid[10,pos]);
			eventno        = int.Parse(grid[12,pos]);
			textas = null;
		}
	}

	// 오버월드용
	public void read_areainfo(int world)
	{
		TextAsset textas =  Resources.Load("data/world"+string.Format("{0:00}", world)) as TextAsset;
		string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(textas.text));
		define def = define.Instance;
		
		// Areas are appended without clearing, so repeated calls add duplicates.
		for (int y=1; y < grid.GetUpperBound(1)-1; y++) {
			aArea ar = new aArea();
			ar.waveno              = int.Parse (grid[0,y]);
			ar.parentno            = int.Parse (grid[7,y]);
			ar.boss		           = int.Parse (grid[9,y]);
			ar.attribute           = int.Parse (grid[11,y]);
			ar.eventno             = int.Parse (grid[12,y]);
			string[] sk 	= def.split_string("_", grid[8,y]);
			for (int i=0; i<sk.Length; i++)
				ar.childno[i] = int.Parse(sk[i]);
			
			areas.Add( ar );
		}
	}
}

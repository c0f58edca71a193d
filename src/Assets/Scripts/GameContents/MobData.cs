/*
 * Loads mob definitions once from an encrypted CSV resource into a shared static list, and later
 * initialize calls return early while the list holds rows. Rows are read from 1 up to two before
 * the last index.
 */
using UnityEngine;
using System.Collections.Generic;
using PnixCommon;

public class aMob
{
	public int idx;
	public int chp;
	public int att;
	public int mov;
	public int isboss;
	public int atype;
	public int aggle;
	public float maxidletime;
	public float[] clr = new float[3];
	public List<int> pattern = new List<int>();
}

public class MobData
{
	public static List<aMob> arrays = new List<aMob>();
	
	public static void initialize()
	{
		if (arrays.Count > 0)
			return;
		
		TextAsset textas =  Resources.Load("data/mob") as TextAsset;
		string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(textas.text));

		define def = define.Instance;

		for (int y=1; y < grid.GetUpperBound(1)-1; y++) {
			aMob ar = new aMob();
			ar.idx 	= int.Parse(grid[0,y]);
			// Attack comes from column 3 and hit points from column 2.
			ar.att  = int.Parse(grid[3,y]);
		    ar.chp	= int.Parse(grid[2,y]);
			ar.mov 	= int.Parse(grid[4,y]);
			ar.isboss = int.Parse (grid[5,y]);
			ar.atype = int.Parse (grid[6,y]);
			ar.aggle = int.Parse (grid[7,y]);
			ar.maxidletime = float.Parse(grid[10,y], System.Globalization.CultureInfo.InvariantCulture);

			string[] sk 	= def.split_string("_",grid[8,y]);
			// Color channels arrive as 0-255 integers and are scaled to 0-1, so 255_128_0 gives 1,
			// about 0.502 and 0.
			ar.clr[0] = int.Parse (sk[0])/255.0f;
			ar.clr[1] = int.Parse (sk[1])/255.0f;
			ar.clr[2] = int.Parse (sk[2])/255.0f;

			sk 	= def.split_string("_",grid[9,y]);
			foreach(string s in sk) ar.pattern.Add(int.Parse(s));

			arrays.Add(ar);
		}
		
		textas = null;
	}
}

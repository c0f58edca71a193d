/*
 * Reads battle definitions from an encrypted CSV resource into a static list, each with its mob
 * ids. initialize clears the list first, so calling it again reloads rather than appends.
 */
using UnityEngine;
using System.Collections.Generic;
using PnixCommon;

public class aBattle
{
	public int no;
	public int maxno;
	public int isturn;
	public List<int> mobs = new List<int>();
}

public class BattleData
{
	public static List<aBattle> arrays = new List<aBattle>();
	
	public static void initialize()
	{
		arrays.Clear();

		TextAsset textas =  Resources.Load("data/battle") as TextAsset;
		string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(textas.text));
		
		define def = define.Instance;
		
		for (int y=1; y < grid.GetUpperBound(1)-1; y++) {
			aBattle ar = new aBattle();
			ar.no 	= int.Parse(grid[0,y]);
			ar.maxno  = int.Parse(grid[1,y]);
			ar.isturn  = int.Parse(grid[2,y]);

			string[] sk 	= def.split_string("_",grid[3,y]);
			// Column 3 holds underscore-separated mob ids of any count.
			foreach(string s in sk) ar.mobs.Add(int.Parse(s));
			arrays.Add(ar);
		}
		
		textas = null;
	}
}

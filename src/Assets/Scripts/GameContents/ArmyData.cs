/*
 * Loads army stat rows once from an encrypted CSV resource into a shared static list and answers
 * stat lookups from it. initialize must run before any getter, and once the list holds rows, later
 * calls return without reloading.
 */
using UnityEngine;
using System.Collections.Generic;
using PnixCommon;

public class ArmyData
{
	public static List<aArmy> arrays = new List<aArmy>();

	public static void initialize()
	{
		if (arrays.Count > 0)
			return;

		TextAsset textas =  Resources.Load("data/army") as TextAsset;
		string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(textas.text));

		define def = define.Instance;		

		// Row 0 is a header, and the bound also leaves out the last two row indices.
		for (int y=1; y < grid.GetUpperBound(1)-1; y++) {
			aArmy ar = new aArmy();
			ar.idx 			= int.Parse(grid[0,y]);
			ar.weapon 		= int.Parse(grid[2,y]);
			ar.armor 		= int.Parse(grid[3,y]);
			ar.shield 		= int.Parse(grid[4,y]);
			ar.accessory 	= int.Parse(grid[5,y]);
			ar.chp 			= int.Parse(grid[6,y]);
			ar.att 			= int.Parse(grid[7,y]);
			ar.def 			= int.Parse(grid[8,y]);
			ar.cost 		= int.Parse(grid[9,y]);
			ar.atype 		= int.Parse(grid[11,y]);
			ar.aggle 		= int.Parse(grid[12,y]);
			ar.maxidletime 	= float.Parse(grid[13,y], System.Globalization.CultureInfo.InvariantCulture);
			string[] sk 	= def.split_string("_",grid[10,y]);
			for(int i=0; i<11; i++) ar.skill[i] = int.Parse (sk[i]);
			arrays.Add(ar);
		}
		textas = null;
	}

	/// <summary>
	/// Indexes by list position, not by the idx column.
	/// </summary>
	public static int getchp(int idx)
	{
		return arrays[idx].chp;
	}

	public static int getatt(int idx)
	{
		return arrays[idx].att;
	}

	public static int getdef(int idx)
	{
		return arrays[idx].def;
	}
}

/*
 * Loads the skill table from an encrypted CSV text resource into the static list, only when the
 * list is empty. Each row's per-level points and catnip costs come from underscore-separated
 * cells. aSkill reads those arrays by level and clamps any level that is out of range. copy builds
 * new arrays, so later changes to the copy's point or catnip entries don't reach the source.
 */
using UnityEngine;
using System.Collections.Generic;
using PnixCommon;

// 스킬 테이블 한 줄
public class aSkill
{
	public int idx;			// 1부터
	public int kind;		// 0 액티브, 1 패시브, 2 이상 보스 스킬
	public int Lv;			// 배운 레벨 (0 = 안 배움)
	public string image;
	public float cooltime;
	public float runtime;
	public float[] point = new float[3];	// 레벨별 수치
	public int[] catnip = new int[3];		// 레벨업 비용

	public float get_point()
	{
		if (Lv < 1)
			return 0f;
		// Lv 1 reads point[0], and a level past the end reads the last entry: with three points,
		// Lv 5 gives point[2]. Lv 0 gives 0.
		int i = (Lv > point.Length) ? point.Length - 1 : Lv - 1;
		return point[i];
	}

	public int get_catnip(int lv)
	{
		// Here the index is the level itself, clamped to 0..Length-1: lv 0 gives catnip[0], and lv
		// 7 with three entries gives catnip[2].
		if (lv < 0) lv = 0;
		if (lv >= catnip.Length) lv = catnip.Length - 1;
		return catnip[lv];
	}

	public void copy(aSkill source)
	{
		idx = source.idx;
		kind = source.kind;
		Lv = source.Lv;
		image = source.image;
		cooltime = source.cooltime;
		runtime = source.runtime;
		point = new float[source.point.Length];
		for (int i = 0; i < point.Length; i++) point[i] = source.point[i];
		catnip = new int[source.catnip.Length];
		for (int i = 0; i < catnip.Length; i++) catnip[i] = source.catnip[i];
	}
}

public class SkillData
{
	public static List<aSkill> arrays = new List<aSkill>();

	public static void initialize()
	{
		if (arrays.Count > 0)
			return;

		TextAsset textas =  Resources.Load("data/skill") as TextAsset;
		string[,] grid = CSVReader.SplitCsvGrid(PushEncryptor.Decrypt(textas.text));

		define def = define.Instance;

		for (int y=1; y < grid.GetUpperBound(1)-1; y++) {
			aSkill sk = new aSkill();
			sk.idx		= int.Parse(grid[0,y]);
			sk.kind		= int.Parse(grid[2,y]);
			sk.image	= grid[3,y];
			// The invariant culture makes a cell such as 1.5 parse the same on devices whose
			// locale uses a comma as the decimal separator.
			sk.cooltime	= float.Parse(grid[4,y], System.Globalization.CultureInfo.InvariantCulture);
			sk.runtime	= float.Parse(grid[5,y], System.Globalization.CultureInfo.InvariantCulture);
			string[] pt = def.split_string("_",grid[6,y]);
			// The length comes from the cell, replacing the default three-entry array, so a row
			// may hold more or fewer levels.
			sk.point = new float[pt.Length];
			for(int i=0; i<pt.Length; i++) sk.point[i] = float.Parse(pt[i], System.Globalization.CultureInfo.InvariantCulture);
			string[] cn = def.split_string("_",grid[7,y]);
			sk.catnip = new int[cn.Length];
			for(int i=0; i<cn.Length; i++) sk.catnip[i] = int.Parse(cn[i]);
			arrays.Add(sk);
		}
		textas = null;
	}
}

// Stand-in for the actor prefab files: heroes prefabs/army00-11, monsters and bosses prefabs/m00-m28, with their SmoothMoves
// clip tables (the user triggers that make attacks land and skills, damage, deaths and warps end), and shadow, healthBar, warpgauge.
using UnityEngine;
using SmoothMoves;

public static partial class Scenes
{
	// boss kind 20..28 -> the skill clip whose skill waits for a Ready trigger (skills 52/61/109, 57/66, 64 in GBoss.cs)
	static readonly int[] m_bossReady = { -1, -1, 3, 4, 3, 2, 0, 0, -1 };

	static void RegisterActors()
	{
		for (int i = 0; i < 12; i++) {
			int n = i;
			Engine.RegisterPrefab(string.Format("prefabs/army{0:00}", n), () => Actor<GPlayer>("army", n, "Army", 80, 120));
		}
		for (int i = 0; i < 29; i++) {
			int n = i;
			Engine.RegisterPrefab(string.Format("prefabs/m{0:00}", n), () => n < 20 ? Actor<GMob>("m", n, "Mob", 80, 100) : Actor<GBoss>("m", n, "Mob", 140, 160));
		}
		Engine.RegisterPrefab("prefabs/shadow", () => Kit.Obj("shadow", null));
		Engine.RegisterPrefab("prefabs/healthBar", () => Bar("healthBar"));
		Engine.RegisterPrefab("prefabs/warpgauge", () => Bar("warpgauge"));
	}

	static GameObject Bar(string name)
	{
		GProgressBar b = Kit.Obj<GProgressBar>(name, null);
		b.m_foreground = Kit.Obj("bar", b.transform).transform;
		return b.gameObject;
	}

	static GameObject Actor<T>(string prefix, int kind, string tag, float w, float h) where T : GClient
	{
		GameObject go = Kit.Obj(prefix + kind.ToString("00"), null);
		go.tag = tag;
		BoneAnimation a = go.AddComponent<BoneAnimation>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, h / 2 - 20, 0);
		box.size = new Vector3(w, h, 1);
		Kit.Obj("head", go.transform, 0, h - 10);
		Kit.Obj("weapon", go.transform, w / 2, h / 2);
		Clips(a, tag == "Army" ? -1 : kind, tag == "Army" ? kind : -1);
		T c = go.AddComponent<T>();
		c.m_anim = a;
		c.m_agglepoint = new int[4];
		return go;
	}

	// The clip table of every actor: name, length, loop, then trigger time and tag pairs.
	static void Clips(BoneAnimation a, int mob, int hero)
	{
		a.AddClip("idle", 1f, true);
		a.AddClip("move", 0.8f, true);
		a.AddClip("attack0", 0.8f, false, 0.4f, "StartAttack", 0.8f, "EndAttack");
		a.AddClip("attack1", 0.9f, false, 0.45f, "StartAttack", 0.9f, "EndAttack");
		a.AddClip("damage", 0.4f, false, 0.4f, "EndDamage");
		a.AddClip("downdamage", 0.3f, false);
		a.AddClip("down", 1.2f, false, 1.2f, "EndDown");
		a.AddClip("die", 1f, false, 1f, "EndDie");
		a.AddClip("victory", 1f, true);
		a.AddClip("appear", 0.8f, false, 0.8f, "EndAppear");
		if (hero >= 0) {
			a.AddClip("warp", 0.6f, false, 0.05f, "Warp", 0.3f, "WarpEnd", 0.6f, "WarpIdle");
			for (int i = 0; i < 3; i++) {
				string s = "StartSkill" + i;
				if (i == 2 && (hero == 2 || hero == 8))	// Gun Rush (9), Spear Flurry (27): several hits, the last knocks down
					a.AddClip("skill2", 1.2f, false, 0.3f, s, 0.5f, s, 0.7f, s, 0.9f, s + "Last", 1.2f, "EndSkill");
				else
					a.AddClip("skill" + i, 1f, false, 0.5f, s, 1f, "EndSkill");
			}
		}
		else if (mob < 20) {
			a.AddClip("move1", 0.8f, true);
			a.AddClip("die1", 1f, false, 1f, "EndDie");
			a.AddClip("skill00", 1.5f, false, 0.5f, "StartSkill0", 1.5f, "EndSkill");
		}
		else {
			for (int i = 0; i < 5; i++) {
				string n = string.Format("skill{0:00}", i);
				if (m_bossReady[mob - 20] == i)
					a.AddClip(n, 2.6f, false, 0.1f, "StartSkill0Ready", 2.3f, "StartSkill0", 2.6f, "EndSkill");
				else
					a.AddClip(n, 1f, false, 0.5f, "StartSkill0", 1f, "EndSkill");
			}
		}
	}
}

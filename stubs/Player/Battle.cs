// Stand-in for the GameRuns scene file and the battle prefabs (landscapes, focus marks, effects, projectiles, zones, results).
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterBattle()
	{
		RegisterActors();
	}
}

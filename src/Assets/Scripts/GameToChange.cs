/*
 * Loads the scene named in the static m_to_idx after forcing garbage collection and unloading
 * unused assets.
 */
using UnityEngine;

using Prime31;

public class GameToChange : MonoBehaviour
{
	public static string m_to_idx = "GameLogo";
	
	void Awake () {

	}
	void OnDestroy()
	{
	}
	void Start()
	{
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		
		Resources.UnloadUnusedAssets();
		
		Application.LoadLevel(m_to_idx);
	}
	void Update () {
		
	}
}

// Stand-in for the Unity Ads wrapper (UnityAdsManager): a shown video ends at once, not skipped, and the
// GameState object is told so through UnityAdsVideoCompleted(rewardItemKey, skipped). It lives through the scenes.
using UnityEngine;

public class UnityAdsManager : MonoBehaviour {
	public static UnityAdsManager Instance { get; private set; }
	public static string _strRewardTitle = "rewardedVideo";

	void Awake() {
		if (Instance != null)
			Destroy(Instance.gameObject);
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (Instance == this)
			Instance = null;
	}

	public void ShowUnityAdsVedio() {
		GameObject state = GameObject.FindWithTag("GameState");
		if (state == null)
			return;
		foreach (Component c in state.m_components.ToArray())
			Engine.Call(c, "UnityAdsVideoCompleted", _strRewardTitle, false);
	}
}

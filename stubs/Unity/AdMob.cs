// Stand-in for the AdMob banner wrapper (AdMobManager): keeps whether the banner is initialised and shown; it lives
// through the scenes, as the plug-in's object does (a newer one replaces it).
using UnityEngine;

public class AdMobManager : MonoBehaviour {
	public static AdMobManager Instance { get; private set; }
	public bool initialized;
	public bool shown;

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

	void initializeAdMob() {
		initialized = true;
	}

	public void ShowAdMob() {
		// Sets the flag only; no banner appears.
		shown = true;
	}

	public void HideAdMob() {
		shown = false;
	}
}

// Stand-in for the AdMob banner wrapper (AdMobManager): keeps whether the banner is initialised and shown.
using UnityEngine;

public class AdMobManager : MonoBehaviour {
	public static AdMobManager Instance { get; private set; }
	public bool initialized;
	public bool shown;

	void Awake() {
		Instance = this;
	}

	void OnDestroy() {
		if (Instance == this)
			Instance = null;
	}

	void initializeAdMob() {
		initialized = true;
	}

	public void ShowAdMob() {
		shown = true;
	}

	public void HideAdMob() {
		shown = false;
	}
}

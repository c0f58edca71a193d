/*
 * Keeps one fader object that survives scene loads and fades between scenes. LoadLevel raises
 * m_alpha from 0 to 1 over the fade-out time, loads the named scene, then lowers m_alpha back to 0
 * over the fade-in time. At the end it calls did_fade_end on the GameBasic of the object tagged
 * GameState. Instance creates the object on first use. A LoadLevel call made while m_fading is set
 * is ignored.
 */
using UnityEngine;
using System.Collections;

// 화면을 어둡게 했다가 씬을 바꾸고 다시 밝힌다. 씬이 바뀌어도 남는다.
public class AutoFade : MonoBehaviour
{
	private static AutoFade m_instance = null;

	public bool m_isLoadScreen = false;		// 로딩 화면이 떠 있는 동안 true
	public Color m_color = Color.black;
	public float m_alpha = 0f;				// 0 = 투명, 1 = 완전히 덮음
	private bool m_fading = false;

	public static AutoFade Instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject obj = new GameObject("AutoFade");
				m_instance = obj.AddComponent<AutoFade>();
				DontDestroyOnLoad(obj);
			}
			return m_instance;
		}
	}

	public static void LoadLevel(string levelName, float fadeOutTime, float fadeInTime, Color color)
	{
		AutoFade fade = Instance;
		if (fade.m_fading)
			return;		// 이미 바꾸는 중

		fade.m_fading = true;
		fade.m_color = color;
		fade.StartCoroutine(fade.fade_level(levelName, fadeOutTime, fadeInTime));
	}

	public void start_loading()
	{
		m_isLoadScreen = true;
	}

	public void stop_loading()
	{
		m_isLoadScreen = false;
	}

	private IEnumerator fade_level(string levelName, float fadeOutTime, float fadeInTime)
	{
		float t = 0f;
		m_alpha = 0f;
		while (t < fadeOutTime)
		{
			yield return null;
			t += Time.deltaTime;
			// Example: with fadeOutTime 0.5, alpha is 0.5 after 0.25 s; a zero fadeOutTime skips
			// the loop and alpha goes straight to 1.
			m_alpha = (t < fadeOutTime) ? t / fadeOutTime : 1f;
		}
		m_alpha = 1f;

		Application.LoadLevel(levelName);

		t = 0f;
		while (t < fadeInTime)
		{
			yield return null;
			t += Time.deltaTime;
			m_alpha = (t < fadeInTime) ? 1f - t / fadeInTime : 0f;
		}
		m_alpha = 0f;
		m_fading = false;

		// The lookup runs after the fade-in, so it finds the GameState object of the newly loaded
		// scene.
		GameObject gamestate = GameObject.FindWithTag("GameState");
		if (gamestate != null)
		{
			GameBasic gb = gamestate.GetComponent<GameBasic>();
			if (gb != null)
				gb.did_fade_end();
		}
	}
}

// Stand-in for the Unity player on a phone: loads GameLogo, runs frames (30 to a second of game time) and turns
// typed commands into taps, touches and keys; `show` prints what is on the screen.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Player
{
	public static TextWriter Out = Console.Out;
	public static bool Quitted;

	// Registers the scenes and prefabs and hooks the engine's reports; tests call it too.
	public static void Boot()
	{
		Engine.Reset();
		Quitted = false;
		Scenes.Register();
		Engine.OnLevelLoaded = n => Out.WriteLine("scene " + n);
		Engine.OnOpenURL = u => Out.WriteLine("url " + u);
		Engine.OnQuit = () => { Out.WriteLine("quit"); Quitted = true; };
	}

	public static void Start()
	{
		Boot();
		Engine.LoadLevel("GameLogo");
	}

	public static void Main(string[] args)
	{
		Start();
		string line;
		while (!Quitted && (line = Console.ReadLine()) != null) Execute(line);
	}

	public static void Execute(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0]) {
		case "wait": Engine.Run(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); break;
		case "click": Click(w[1]); break;
		case "press": Engine.SetPointer(true, float.Parse(w[1]), float.Parse(w[2])); Engine.Frame(); break;
		case "release": Engine.SetPointer(false); Engine.Frame(); break;
		case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Engine.Frame(); break;
		case "show": Show(); break;
		case "quit": Quitted = true; break;
		default: Out.WriteLine("unknown command " + w[0]); break;
		}
	}

	// The UICamera part: a finger tap on the named object, when it is active and its collider enabled: down at its
	// screen point with OnPress for a frame, then up with OnPress and OnClick.
	public static bool Click(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null || go.collider == null || !go.collider.enabled) { Out.WriteLine("no button " + name); return false; }
		Vector3 at = ScreenPoint(go);
		Engine.SetPointer(true, at.x, at.y);
		// The messages go straight to the named object. NGUI's UICamera raycasts from the touch
		// and notifies the collider it hits, so here an object lying on top never blocks the tap.
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		Engine.Frame();
		Engine.SetPointer(false);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		Engine.Frame();
		return true;
	}

	// Where a UI object is on the screen, through the camera above it.
	static Vector3 ScreenPoint(GameObject g)
	{
		Transform t = g.transform;
		while (t != null && t.GetComponent<Camera>() == null) t = t.parent;
		return t != null ? t.GetComponent<Camera>().WorldToScreenPoint(g.transform.position) : g.transform.position;
	}

	public static void Show()
	{
		Out.WriteLine("scene " + Engine.LoadedLevel);
		var live = Engine.Objects.Where(g => g.activeInHierarchy).ToList();
		foreach (GameObject g in live) {
			UILabel l = g.GetComponent<UILabel>();
			UISysFontLabel s = g.GetComponent<UISysFontLabel>();
			if (l != null && l.alpha > 0 && !string.IsNullOrEmpty(l.text)) Out.WriteLine("label " + g.name + ": " + l.text.Replace("\n", " "));
			if (s != null && s.alpha > 0 && !string.IsNullOrEmpty(s.Text)) Out.WriteLine("label " + g.name + ": " + s.Text.Replace("\n", " "));
		}
		foreach (GameObject g in live)
			if (g.GetComponent<UIWidget>() != null && g.collider != null && g.collider.enabled) {
				UISprite sp = g.GetComponent<UISprite>();
				Vector3 at = ScreenPoint(g);
				Out.WriteLine(string.Format("button {0}{3} at {1:F0},{2:F0}", g.name, at.x, at.y, sp != null && sp.alpha > 0 && !string.IsNullOrEmpty(sp.spriteName) ? " (" + sp.spriteName + ")" : ""));
			}
		GameObject camObj = GameObject.FindWithTag("MainCamera");
		Camera cam = camObj != null ? camObj.GetComponent<Camera>() : null;
		foreach (GameObject g in live) {
			if (g.tag != "Army" && g.tag != "Mob") continue;
			Vector3 p = cam != null ? cam.WorldToScreenPoint(g.transform.position) : g.transform.position;
			GClient c = g.GetComponent<GClient>();
			Out.WriteLine(string.Format("actor {0} at {1:F0},{2:F0} hp {3}/{4}", g.name, p.x, p.y, c != null ? c.m_chp : 0, c != null ? c.m_mhp : 0));
		}
	}
}

// Stand-in for Unity's scene and prefab files: small helpers the builders use to make blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Kit
{
	static readonly MethodInfo m_add = typeof(GameObject).GetMethod("AddComponent");

	public static Component Add(GameObject go, Type type) { return (Component)m_add.MakeGenericMethod(type).Invoke(go, null); }

	public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static T Obj<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
	{
		return Obj(name, parent, x, y).AddComponent<T>();
	}

	// A scene's root: tagged GameState, with an AudioSource and the scene's script.
	public static T Root<T>(string name) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		go.tag = "GameState";
		go.AddComponent<AudioSource>();
		return go.AddComponent<T>();
	}

	// A button as the handlers dispatch it: collider, sprite and the game's button script, at a screen-sized place.
	public static GameObject Button(string name, Transform parent, float x = 0, float y = 0, float w = 80, float h = 60)
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
		go.AddComponent<UISprite>();
		go.AddComponent<GButton>();
		return go;
	}

	public static UIImageButton ImageButton(string name, Transform parent, float x = 0, float y = 0, float w = 80, float h = 60)
	{
		GameObject go = Button(name, parent, x, y, w, h);
		UIImageButton b = go.AddComponent<UIImageButton>();
		b.target = go.GetComponent<UISprite>();
		return b;
	}

	// Fills the script's public fields that are still null with blank placeholders under `parent`: an array takes
	// the length `lengths` gives for its field name (0 when not listed), an element listed in `keepNull` stays null.
	public static void Fill(MonoBehaviour script, Transform parent, Dictionary<string, int> lengths = null, params string[] keepNull)
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.IsInitOnly || f.DeclaringType.Assembly == typeof(GameObject).Assembly) continue;
			object v = f.GetValue(script);
			Type t = f.FieldType;
			if (t.IsArray) {
				Type e = t.GetElementType();
				Array a = (Array)v;
				int n;
				if (a == null) {
					if (lengths == null || !lengths.TryGetValue(f.Name, out n)) n = 0;
					a = Array.CreateInstance(e, n);
					f.SetValue(script, a);
				}
				if (!IsAsset(e)) continue;
				for (int i = 0; i < a.Length; i++)
					if (a.GetValue(i) == null && Array.IndexOf(keepNull, f.Name + "[" + i + "]") < 0)
						a.SetValue(Make(e, f.Name + i, parent), i);
			}
			else if (v == null && Array.IndexOf(keepNull, f.Name) < 0) {
				if (IsAsset(t)) f.SetValue(script, Make(t, f.Name, parent));
				else if (t == typeof(string)) f.SetValue(script, "");
				else if (typeof(IList).IsAssignableFrom(t) && !t.IsAbstract) f.SetValue(script, Activator.CreateInstance(t));
			}
		}
	}

	static bool IsAsset(Type t) { return typeof(UnityEngine.Object).IsAssignableFrom(t) || t == typeof(UIAtlas); }

	static object Make(Type t, string name, Transform parent)
	{
		if (t == typeof(GameObject)) return Obj(name, parent);
		if (typeof(Component).IsAssignableFrom(t)) return Add(Obj(name, parent), t);
		object o = Activator.CreateInstance(t, true);
		if (o is UnityEngine.Object) ((UnityEngine.Object)o).name = name;
		return o;
	}
}

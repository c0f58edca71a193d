// Stand-in for NGUI 2.x (Tasharen): the widgets keep colour, alpha, sprite names and text (nothing is drawn);
// UIEventListener and UIImageButton answer the NGUI messages OnClick / OnPress that the Player's `click` sends;
// NGUIMath computes bounds from the widgets under a transform.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color { get; set; } = Color.white;
	public float alpha {
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}
	public virtual void MakePixelPerfect() {
	}
}

public class UIAtlas : MonoBehaviour {
}

public class UISprite : UIWidget {
	public UIAtlas atlas { get; set; }
	public string spriteName { get; set; }
}

public class UIFilledSprite : UISprite {
}

public class UILabel : UIWidget {
	public string text { get; set; }
}

public class UIImageButton : MonoBehaviour {
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	void OnPress(bool isPressed) {
		if (enabled && target != null)
			target.spriteName = isPressed ? pressedSprite : normalSprite;
	}
}

public class UIPanel : MonoBehaviour {
}

public class UICheckbox : MonoBehaviour {
}

public class UISlider : MonoBehaviour {
	float m_value = 1f;
	public float sliderValue {
		get { return m_value; }
		set { m_value = System.Math.Clamp(value, 0f, 1f); }
	}
}

public class UIEventListener : MonoBehaviour {
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go) {
		UIEventListener l = go.GetComponent<UIEventListener>();
		if (l == null)
			l = go.AddComponent<UIEventListener>();
		return l;
	}

	void OnClick() {
		if (onClick != null)
			onClick(gameObject);
	}
}

public class UICamera : MonoBehaviour {
}

public class UIAnchor : MonoBehaviour {
}

public static class NGUIMath {
	// A widget's box is its localScale, centred at its world position (absolute) or at its position relative to trans.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans) {
		return Calculate(trans, false);
	}
	public static Bounds CalculateRelativeWidgetBounds(Transform trans) {
		return Calculate(trans, true);
	}
	static Bounds Calculate(Transform trans, bool relative) {
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		for (int i = 0; i < widgets.Length; i++) {
			Transform t = widgets[i].transform;
			Vector3 centre = relative ? t.position - trans.position : t.position;
			Bounds wb = new Bounds(centre, t.localScale);
			if (i == 0)
				b = wb;
			else
				b.Encapsulate(wb);
		}
		return b;
	}
}

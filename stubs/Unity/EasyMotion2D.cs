// Stand-in for EasyMotion2D (2D sprite renderer and camera): placeholders that keep what is set on them.
using UnityEngine;

namespace EasyMotion2D {
	/// <summary>
	/// Empty: nothing is rendered through it.
	/// </summary>
	public class Camera2D : MonoBehaviour {
	}

	public class SpriteRenderer : MonoBehaviour {
		// a field: callers change color.r etc. in place
		public Color color = Color.white;
	}
}

using UnityEngine;

// 터치와 마우스를 같이 읽는다.
public class InputHelper
{
	public static bool IsPress
	{
		get { return Input.GetMouseButton(0) || Input.touchCount > 0; }
	}

	// 화면 좌표 (픽셀), z = 0
	public static Vector3 TouchPos
	{
		get {
			Vector3 pos = (Input.touchCount > 0) ? (Vector3)Input.touches[0].position : Input.mousePosition;
			pos.z = 0f;
			return pos;
		}
	}
}

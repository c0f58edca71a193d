using UnityEngine;

// 버튼 : NGUI 의 OnPress 를 받아 GameState (또는 target) 에 버튼 이름을 보낸다.
public class GButton : MonoBehaviour
{
	public GameObject target;		// 없으면 GameState
	public string functionName;		// 있으면 뗄 때 이 함수를 부른다

	void OnPress(bool isPressed)
	{
		GameObject go = (target != null) ? target : GameObject.FindWithTag("GameState");
		if (go == null)
			return;

		if (functionName != null && functionName.Length > 0)
		{
			if (!isPressed)
				go.SendMessage(functionName, name, SendMessageOptions.DontRequireReceiver);
			return;
		}
		go.SendMessage(isPressed ? "OnClickButtonDown" : "OnClickButtonUp", name, SendMessageOptions.DontRequireReceiver);
	}
}

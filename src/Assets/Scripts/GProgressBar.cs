/*
 * Shows a 0..1 value by setting the foreground's x scale; Progress clamps its input, so 1.3 shows
 * as 1 and -0.2 as 0.
 */
using UnityEngine;

// 체력바 / 워프 게이지 (0 ~ 1)
public class GProgressBar : MonoBehaviour
{
	public Transform m_foreground;		// 가로로 줄어드는 앞쪽 바
	private float m_progress = 1f;

	public float Progress
	{
		set
		{
			m_progress = value < 0f ? 0f : (value > 1f ? 1f : value);
			update_bar();
		}
	}

	public void ResetToStart()
	{
		m_progress = 1f;
		update_bar();
	}

	void update_bar()
	{
		if (m_foreground == null)
			return;
		Vector3 scale = m_foreground.localScale;
		scale.x = m_progress;
		m_foreground.localScale = scale;
	}
}

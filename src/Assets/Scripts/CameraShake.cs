/*
 * Shakes two camera transforms around their rest positions, with a length and strength chosen by
 * type. The caller calls updae_timer every frame until it returns true, and at that point both
 * cameras are put back. The static m_running lets a shake started during another shake take over
 * that shake's rest positions, so the cameras are not left at a displaced spot.
 */
using UnityEngine;
using EasyMotion2D;

// 두 카메라를 잠깐 흔든다. 매 프레임 updae_timer() 를 부르고, true 가 오면 끝.
public class CameraShake
{
	static CameraShake m_running = null;	// 흔들리는 중인 것 (원래 위치를 넘겨 받는다)

	static float[] m_times = { 0.3f, 0.5f, 0.8f };
	static float[] m_powers = { 6f, 10f, 16f };

	Transform[] m_trans = new Transform[2];
	Vector3[] m_origin = new Vector3[2];
	float m_timer;
	float m_maxtime;
	float m_power;

	public void initialize(Camera2D camera0, Camera2D camera1, int type)
	{
		m_trans[0] = camera0.transform;
		m_trans[1] = camera1.transform;
		for (int i = 0; i < 2; i++)
		{
			m_origin[i] = m_trans[i].position;
			// 흔들리는 도중에 새로 흔들면 원래 위치를 이어 받는다.
			if (m_running != null && m_running != this && m_running.m_trans[i] == m_trans[i])
				m_origin[i] = m_running.m_origin[i];
		}
		m_running = this;

		// type is clamped to 0..2; type 1 shakes for 0.5 s at power 10.
		if (type < 0) type = 0;
		if (type >= m_times.Length) type = m_times.Length - 1;
		m_timer = 0f;
		m_maxtime = m_times[type];
		m_power = m_powers[type];
	}

	public bool updae_timer()
	{
		m_timer += Time.deltaTime;
		if (m_timer >= m_maxtime)
		{
			for (int i = 0; i < 2; i++)
			{
				if (m_trans[i] != null)
					m_trans[i].position = m_origin[i];
			}
			if (m_running == this)
				m_running = null;
			return true;
		}

		// Amplitude falls linearly to zero, e.g. p is 5 at 0.25 s for type 1; the two sine rates
		// differ, so the x and y offsets do not move in step.
		float p = m_power * (1f - m_timer / m_maxtime);
		float dx = p * Mathf.Sin(m_timer * 70f);
		float dy = p * Mathf.Sin(m_timer * 53f);
		for (int i = 0; i < 2; i++)
		{
			if (m_trans[i] != null)
				m_trans[i].position = new Vector3(m_origin[i].x + dx, m_origin[i].y + dy, m_origin[i].z);
		}
		return false;
	}
}

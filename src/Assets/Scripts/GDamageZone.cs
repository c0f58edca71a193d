using UnityEngine;

// 독 / 불 장판 : 반경 안의 대상에게 주기적으로 최대 HP 의 일정 비율만큼 피해를 준다.
public class GDamageZone : MonoBehaviour
{
	const float TICKTIME = 1f;		// 피해 주기 (초)

	private int m_radius;
	private float m_lifetime;
	private string m_targetTag;
	private float m_rate;
	private float m_timer;
	private float m_tick;

	// radius : 반경, duration : 지속 시간 (0.1초 단위), targetTag : Army / Mob, rate : 최대 HP 대비 피해
	public void initialize(int radius, int duration, string targetTag, float rate)
	{
		m_radius = radius;
		m_lifetime = duration * 0.1f;
		m_targetTag = targetTag;
		m_rate = rate;
		m_timer = 0f;
		m_tick = 0f;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if (Time.deltaTime == 0 || GameRuns.m_timer_skillrunning > 0)
			return;

		m_timer += Time.deltaTime;
		m_tick += Time.deltaTime;
		if (m_tick >= TICKTIME)
		{
			m_tick -= TICKTIME;
			set_zonedamage();
		}
		if (m_timer >= m_lifetime)
		{
			m_timer = 0f;
			gameObject.SetActive(false);
		}
	}

	void set_zonedamage()
	{
		if (m_targetTag == null)
			return;

		GameObject[] targets = GameObject.FindGameObjectsWithTag(m_targetTag);
		foreach (GameObject obj in targets)
		{
			GClient clnt = obj.GetComponent<GClient>();
			if (clnt == null || clnt.m_chp <= 0)
				continue;
			if (define.Instance.get_distance(gameObject, obj) > m_radius)
				continue;

			int point = (int)(clnt.m_mhp * m_rate);
			if (point < 1) point = 1;
			clnt.set_damage(null, point);
		}
	}
}

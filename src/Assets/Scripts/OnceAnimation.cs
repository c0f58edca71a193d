/*
 * Drives a reused effect that can follow a body at an offset and turns itself off when its
 * lifetime ends. It also ends at once if the afflicted GClient dies or is deactivated. Effects
 * named in m_skilleffects record their caster; on a timed end they call the caster's
 * active_skill_afterEffect if it is alive. A finished skillready effect sends didend_skillready to
 * the GameState object's GameBasic.
 */
using UnityEngine;

// 한 번 재생되고 꺼지는 이펙트 (GameRuns.find_charobj 로 재활용된다)
public class OnceAnimation : MonoBehaviour
{
	// 끝날 때 시전자의 active_skill_afterEffect() 를 부르는 스킬 이펙트
	static string[] m_skilleffects = { "lightning", "explosionef", "meteo" };

	public float m_deftime = 1f;		// 기본 재생 시간

	private float m_lifetime = 1f;
	private float m_timer = 0f;
	private bool m_loop = false;		// true 면 시간이 지나도 끄지 않는다
	private GameObject m_body = null;	// 따라다닐 대상
	private Vector3 m_offset = Vector3.zero;
	private GClient m_source = null;	// 상태이상이 걸린 대상 : 죽으면 끝
	private GPlayer m_caster = null;	// 스킬 시전자 : 끝나면 데미지 처리

	/// <summary>
	/// This resets the lifetime to m_deftime, so set_lifetime has to be called after initialize.
	/// </summary>
	public void initialize(bool loop)
	{
		m_loop = loop;
		m_lifetime = m_deftime;
		m_timer = 0f;
		m_body = null;
		m_source = null;
		m_caster = null;
		gameObject.SetActive(true);
	}

	public void set_position(Vector3 pos)
	{
		m_body = null;
		transform.position = pos;
	}

	public void init_recycling(GameObject body, float x, float y, float z)
	{
		initialize(false);
		m_body = body;
		m_offset = new Vector3(x, y, z);
		follow_body();
	}

	public void set_lifetime(float time)
	{
		m_lifetime = time;
	}

	public void set_source(GClient source)
	{
		if (source == null)
			return;

		// The name, without Unity's "(Clone)" suffix, decides whether source is the caster or the
		// afflicted target.
		if (is_skilleffect())
		{
			m_caster = source as GPlayer;
		}
		else
		{
			m_source = source;
			// With no body set yet, the effect follows source and keeps its current distance from
			// it.
			if (m_body == null)
			{
				Vector3 d = transform.position - source.transform.position;
				m_body = source.gameObject;
				m_offset = d;
			}
		}
	}

	bool is_skilleffect()
	{
		string n = name.Replace("(Clone)", "");
		for (int i = 0; i < m_skilleffects.Length; i++)
		{
			if (n == m_skilleffects[i])
				return true;
		}
		return false;
	}

	void follow_body()
	{
		if (m_body == null || m_body.activeSelf == false)
			return;
		Vector3 p = m_body.transform.position;
		transform.position = new Vector3(p.x + m_offset.x, p.y + m_offset.y, p.z + m_offset.z);
	}

	void Update()
	{
		if (Time.deltaTime == 0)
			return;

		if (m_source != null && (m_source.m_chp <= 0 || m_source.gameObject.activeSelf == false))
		{
			end_animation(false);
			return;
		}
		follow_body();

		// Looping effects end only through the source check above.
		if (m_loop)
			return;

		m_timer += Time.deltaTime;
		if (m_timer >= m_lifetime)
			end_animation(true);
	}

	void end_animation(bool complete)
	{
		// The caster is copied because the fields are cleared and the object disabled before the
		// callbacks run; an early end (complete false) skips the callbacks.
		GPlayer caster = m_caster;
		m_caster = null;
		m_source = null;
		m_body = null;
		gameObject.SetActive(false);

		if (!complete)
			return;

		if (caster != null && caster.m_chp > 0)
			caster.active_skill_afterEffect();

		if (name.Replace("(Clone)", "") == "skillready")
		{
			GameObject gamestate = GameObject.FindWithTag("GameState");
			GameBasic gb = (gamestate != null) ? gamestate.GetComponent<GameBasic>() : null;
			if (gb != null)
				gb.SendMessage("didend_skillready", SendMessageOptions.DontRequireReceiver);
		}
	}
}

/*
 * Base component holding the combat stats, a bit set of pending hit flags and the knockback state
 * that GMob reads.
 */
using UnityEngine;
using SmoothMoves;

public class GObject : MonoBehaviour {

	/// <summary>
	/// Each flag is a single bit, so several can sit in m_flag at once.
	/// </summary>
	public static uint EF_BLOW = 1U;

	public static uint EF_KNOCKDOWN = 2U;

	public static uint EF_NONE_MOTION = 4U;

	public static uint EF_FREEZE = 8U;

	public static uint EF_PALSY = 16U;

	public static uint EF_FIRE_DBUFF = 32U;

	public static uint EF_POISON_DEBUFF = 64U;
	
	public int m_kind;
	
	public int m_idnr;
	
	protected int m_life = 1;
	
	public int m_mhp;
	
	public int m_chp;
	
	public int m_atk;
	
	public int m_def;
	
	public int m_blowed;
	
	public int m_blowatk;
	
	public uint m_flag;
	
	public int m_atype;
	
	public float m_knockdown_factor;
	
	public int m_hero;
	
	protected int m_healpoint;
	
	protected Vector3 m_velocity = default(Vector3);
	
	protected Vector2 m_velblow = default(Vector2);
	
	public BoneAnimation m_anim;
	
	protected float m_timer_blow;
	
	public float m_movspeed = 100F;
	
	public float m_range = 60F;

	void Awake () {

	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
	
	}

	private void set_damage(int p) {
	}
	
	public void set_life(int life) {
		m_life = life;
	}
	
	public void add_hp(int hp) {
		// Replaces any stored amount rather than adding to it.
		m_healpoint = hp;
	}
	
	/// <summary>
	/// addFlag sets the bits with OR and popFlag clears them; both leave m_flag unchanged if it
	/// already matches.
	/// </summary>
	public void addFlag(uint flag) {
		if((m_flag & flag) != flag)
		{
			m_flag |= flag;
		}
	}

	public void popFlag(uint flag)
	{
		if((m_flag & flag) != 0)
		{
			m_flag &= ~flag;
		}
	}
	
	/// <summary>
	/// blowspeed scales the knockback distance and blowtime sets how long it runs; all zeros stops
	/// knockback.
	/// </summary>
	public void set_blow_velocity(float x, float y, float blowspeed, float blowtime) {
		m_velblow.x = x;
		m_velblow.y = y;
		m_knockdown_factor = blowspeed;
		m_timer_blow =  blowtime;
	}

}

/*
 * Runs one enemy unit. create_enemy resets the unit and sets its stats and behaviour from MobData
 * and its attack type (atype). Each frame, Update applies pending damage and status effects,
 * knockback, the death fade, movement and spawn placement. BoneAnimation trigger tags come back
 * through userTriggerEvent, which deals hits, throws projectiles, heals and returns the unit to
 * idle. Damage is deferred: set_damage only stores m_hitpoint, and the next Update applies it
 * through calc_hppoint, which also turns hit flags into status effects. m_appear_position is
 * static, so every instance draws spawn spots from the same pool.
 */
using UnityEngine;
using System.Collections.Generic;
using SmoothMoves;

public class GMob : GClient
{
	/// <summary>
	/// Only atype 6 advances this, inside update_skillevent; StartAttack switches to the web attack
	/// once it passes 10 seconds.
	/// </summary>
	private float m_timer_att;

	/// <summary>
	/// Seconds of fire left, set to 10 by calc_hppoint; each whole-second boundary crossed costs 2%
	/// of max HP.
	/// </summary>
	private float m_timer_firedebuff;

	/// <summary>
	/// Seconds of poison left, set to 5 by calc_hppoint; it ticks like the fire timer.
	/// </summary>
	private float m_timer_poisondebuff;

	/// <summary>
	/// Nine grid spots for units that spawn with an appear animation. Each one takes a random spot
	/// and removes it, and the list is refilled only once it is empty.
	/// </summary>
	public static List<Vector2> m_appear_position = new List<Vector2>();

	private float m_timer_appearand;

	private int m_appear_count;

	/// <summary>
	/// Index 0 holds the wave number and index 1 the plays left; only kinds 17 and 19 set it.
	/// </summary>
	private int[] m_appear_snd = new int[2];

	private void Awake()
	{
		m_anim = GetComponent<BoneAnimation>();
		m_anim.updateColors = true;
		// Routes the animation's trigger tags to userTriggerEvent, which drives attacks and state
		// changes.
		m_anim.RegisterUserTriggerDelegate(this.userTriggerEvent);
	}

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Call this before the unit acts, since it resets timers, side, life and stats. hardness
	/// scales attack and HP, so att 20 with hardness 1.5 rounds to 30. create() runs before the
	/// stats are set, and the target is chosen before the AttBuff check.
	/// </summary>
	public void create_enemy(int kind, int idnr, float x, float y, float hardness)
	{
		m_timer_att = 0F;
		m_timer_firedebuff = 0F;
		m_timer_poisondebuff = 0F;
		m_side = Side.Enemy;
		m_life = 1;

		aMob mob = MobData.arrays[kind];

		if(define._hard > 0)
		{
			m_originclr.r = mob.clr[0];
			m_originclr.g = mob.clr[1];
			m_originclr.b = mob.clr[2];
		}
		define.Instance.setPosition(transform, x, y, 0F);

		// The four aggro slots are allocated only while m_shadow is null; the loop below zeroes
		// them on every call.
		if(m_shadow == null)
		{
			m_agglepoint = new int[4];
		}
		create();

		m_idnr = idnr;
		m_kind = kind;
		m_aggle = mob.aggle;
		m_atype = mob.atype;
		// Melee (atype 0) gets range 100; every other type gets an integer from 550 to 699, since
		// the integer Random.Range excludes its max.
		m_range = (m_atype == 0) ? 100F : Random.Range(550, 700);
		m_movspeed = mob.mov;
		m_atk = Mathf.RoundToInt(mob.att * hardness);
		m_mhp = m_chp = Mathf.RoundToInt(mob.chp * hardness);
		m_maxtime_idle = mob.maxidletime;

		// Plays wave 40 four times, one play every 2 seconds in Update.
		if(m_kind == 17 || m_kind == 19)
		{
			m_appear_snd[0] = 40;
			m_appear_snd[1] = 4;
		}

		for(int i = 0; i < 4; ++i)
		{
			m_agglepoint[i] = 0;
		}

		// A healer idles and walks to the field centre (480, -320) before it picks a patient.
		if(m_atype == 1)
		{
			set_anim(State.Idle, "idle");
			m_attposition.Set(480F, -320F, 0F);
			set_move(m_attposition);
		}
		else if(m_atype == 7)
		{
			foreach(GameObject go in m_mobs)
			{
				GClient gc = go.GetComponent<GClient>();

				gc.create_skillevent(GTimeEvent.EType.AttBuff, 10000, new Color(1F, 0.6F, 0F, 1F), 0.15F, 0);
			}

			m_maxtime_idle = 100000F;
			set_anim(State.Idle, "idle");
		}
		else
		{
			// Kind 17 walks to the centre (1.6× faster in hard mode). Other kinds seed aggro for
			// their first target with that target's own aggle value.
			GameObject go = find_att_target_random("Army", -1);

			set_target(go);

			if(m_kind == 17)
			{
				set_attposition(480F, -320F);

				if(define._hard > 0)
				{
					m_movspeed *= 1.6F;
				}
			}
			else
			{
				GClient gc = m_target.GetComponent<GClient>();
				m_agglepoint[gc.m_idnr] = gc.m_aggle;
			}

			set_move(m_attposition);
		}

		// A new unit gets the AttBuff too if a buffer is already alive.
		if(m_atype != 7)
		{
			bool find = false;

			foreach(GameObject go in m_mobs)
			{
				GClient gc = go.GetComponent<GClient>();

				if(gc.m_atype == 7)
				{
					find = true;
					break;
				}
			}

			if(find)
			{
				create_skillevent(GTimeEvent.EType.AttBuff, 10000, new Color(1F, 0.6F, 0F, 1F), 0.15F, 0);
			}
		}

		if(m_anim != null)
		{
			set_color(1F, 1F, 1F, 1F);
			m_anim.SetMeshColor(m_clr);
		}

		// Kinds 2, 4, 10 and 13 start invisible with no shadow in the Appear state. Update places
		// them and EndAppear restores the shadow. Kind 18 keeps its current clip.
		if(m_kind == 17)
		{
			m_anim.Stop();
			m_anim.Play("move1");
		}
		else if(kind == 2 || kind == 4 || kind == 10 || kind == 13)
		{
			m_appear_count = 0;

			m_shadow.gameObject.SetActive(false);

			set_anim(State.Appear, "appear");

			set_color(1F, 1F, 1F, 0F);
			m_anim.SetMeshColor(m_clr);
		}
		else if(m_kind != 18)
		{
			m_anim.Stop();
			m_anim.Play("move");
		}

		// Resets clip speeds, which freeze or palsy may have left at 0.
		for(int i = 0; i < m_anim.GetClipCount(); ++i)
		{
			m_anim[i].speed = 1F;
		}

		for(int i = 0; i < 20; ++i)
		{
			m_anispeed[i] = 1F;
		}
	}

	void OnGUI()
	{
		draw();
	}

	/// <summary>
	/// Picks the living mob missing the most HP; ties go to the later mob because of &gt;=. For
	/// example, missing 30 versus 50 picks the second. Outside the battle area it skips itself,
	/// drops any target and walks to the centre. If nothing qualifies and more than one mob exists,
	/// it targets itself.
	/// </summary>
	public void set_heal_target()
	{
		GClient findhpgc = null;

		foreach(GameObject go in m_mobs)
		{
			GClient gc = go.GetComponent<GClient>();

			if(!is_inbattle_area() && gc.m_idnr == m_idnr)
			{
				continue;
			}

			// Skips dead mobs and any state beyond Down.
			if(gc.m_chp <= 0 || gc.m_state > State.Down)
			{
				continue;
			}

			if(findhpgc == null || gc.m_mhp - gc.m_chp >= findhpgc.m_mhp - findhpgc.m_chp)
			{
				findhpgc = gc;
			}
		}

		if(m_mobs.Length > 1 && findhpgc == null)
		{
			findhpgc = this;
		}

		if(findhpgc != null)
		{
			if(!is_inbattle_area())
			{
				set_target(null);
				set_move(new Vector3(480F, -320F, 0F));
			}
			else
			{
				set_target(findhpgc.gameObject);
			}
		}
		else
		{
			set_move(new Vector3(480F, -320F, 0F));
		}
	}

	/// <summary>
	/// Returns true while frozen or paralysed; Update then skips all behaviour for that frame.
	/// </summary>
	private bool update_skillevent()
	{
		if(m_atype == 6)
		{
			m_timer_att += Time.deltaTime;
		}
		
		Vector3 pos = transform.position;
		float released = 0F;
		
		for(int i = 0; i < m_skillevents.Count; ++i)
		{
			GTimeEvent et = m_skillevents[i];
			
			if(et.type == GTimeEvent.EType.Palsy)
			{
				// Palsy shake: the fractional part of the time left, times 100, is the sine phase,
				// so x moves up to ±2 each frame.
				float fc = (et.time - (int)et.time) * 100F;
				pos.x += Mathf.Sin(fc) * 2F;
			}
			
			et.time -= Time.deltaTime;
			
			if(et.time <= 0F)
			{
				et.time = 0F;
				
				if(et.type == GTimeEvent.EType.IceFreeze || et.type == GTimeEvent.EType.Palsy)
				{
					released = 1F;
				}
				// i-- keeps the index aligned after removal.
				m_skillevents.RemoveAt(i--);
			}
		}
		
		GTimeEvent freeze = find_skillevent(GTimeEvent.EType.IceFreeze);
		GTimeEvent palsy = find_skillevent(GTimeEvent.EType.Palsy);
		
		// Restores animation speed only when the last freeze or palsy ran out this frame.
		if(freeze == null && palsy == null && released > 0F)
		{
			set_anim_speed(1F);
		}
		
		transform.position = pos;

		define.Instance.setPosition(m_shadow.transform, pos.x, pos.y, pos.z + 0.1F);
		
		bool badstatus = false;
		
		// Scans from the end, so the last tinted event in the list sets the mesh colour; with
		// none, the colour resets to white.
		for(int i = m_skillevents.Count - 1; i >= 0; --i)
		{
			GTimeEvent et = m_skillevents[i];
			
			if(et.clr.a < 1F || et.clr.r < 1F || et.clr.g < 1F || et.clr.b < 1F)
			{
				m_anim.SetMeshColor(et.clr);
				badstatus = true;
				break;
			}
		}
		
		if(!badstatus)
		{
			set_color(1F, 1F, 1F, 1F);
			m_anim.SetMeshColor(m_clr);
		}
		return (freeze != null || palsy != null);
	}

	// Update is called once per frame
	void Update()
	{
		// Order matters: pending damage is applied even while a global skill runs, but before the
		// freeze or palsy check.
		if(GameRuns.m_state > GameRuns.GameState.Run || Time.deltaTime == 0F || m_shadow == null)
		{
			return;
		}
		
		Vector3 pos = transform.position;
		Vector3 localscale = transform.localScale;

		if(m_hitpoint > 0)
		{
			calc_hppoint(m_hitpoint);
			m_hitpoint = 0;
		}

		if(GameRuns.m_timer_skillrunning > 0F)
		{
			return;
		}
		
		m_badstatus = update_skillevent();
		
		if(m_badstatus)
		{
			return;
		}
		
		// Knockback moves x by velocity × 60 × factor per second, clamped to 0..900. It applies
		// only in Damage, Down or Died, and never to buffers.
		if(m_timer_blow > 0F || m_changestate == State.Died)
		{
			if(m_timer_blow > 0F)
			{
				m_timer_blow -= Time.deltaTime;
				if(m_timer_blow <= 0F)
				{
					m_timer_blow = 0F;
				}
				
				if(m_maxtime_idle < 1000F)
				{
					if(m_changestate == State.Damage || m_changestate == State.Down || m_changestate == State.Died)
					{
						if(m_atype != 7)
						{
							pos.x += m_velblow.x * 60F * m_knockdown_factor * Time.deltaTime;
							if(pos.x < 0F)
							{
								pos.x = 0F;
							}
							if(pos.x > 900F)
							{
								pos.x = 900F;
							}
						}
					}
				}
			}
			
			if(m_timer_died > 0F)
			{
				m_timer_died -= Time.deltaTime;
				if(m_timer_died <= 0F)
				{
					m_timer_died = 0F;
					m_life = -1;
				}
				
				// Lerp clamps t, so alpha stays 1 until the timer drops under 0.5 and then fades:
				// t = 0.25 gives 0.5. Reaching 0 sets m_life to -1, which deactivates the unit at
				// the end of the frame.
				m_clr.a = Mathf.Lerp(0F, 2F, m_timer_died);
				m_anim.SetMeshColor(m_clr);
			}
			transform.position = pos;
		}
		
		switch(m_changestate)
		{
		case State.Idle:
			if(m_chp <= 0)
			{
				set_died();
			}
			else
			{
				m_timer_idle += Time.deltaTime;
				
				// An idle unit re-evaluates its target once every m_maxtime_idle seconds.
				if(m_timer_idle >= m_maxtime_idle)
				{
					m_timer_idle = 0F;
					
					check_attack();
				}
			}
			break;
			
		case State.Move:
			if(m_chp > 0)
			{
				float oldlen = define.Instance.get_distance(pos.x, pos.y, m_destination.x, m_destination.y);
				
				pos.x += m_velocity.x * m_movspeed * Time.deltaTime;
				pos.y += m_velocity.y * m_movspeed * Time.deltaTime;
				
				float currlen = define.Instance.get_distance(pos.x, pos.y, m_destination.x, m_destination.y);
				
				// Overshoot test: if a step did not shorten the distance, the unit snaps to the
				// destination and idles. Kind 17's first arrival sets aimode 1 and plays skill00,
				// whose end (EndSkill) spawns kind 18.
				if(currlen >= oldlen)
				{
					pos.x = m_destination.x;
					pos.y = m_destination.y;
					m_timer_move = 0F;
					set_anim(State.Idle, "idle");
					
					if(m_kind == 17 && m_aimode == 0)
					{
						m_aimode = 1;
						set_anim(State.Skill0, "skill00");
					}
				}
				else
				{
					// While moving, units with a target, and healers, check for an attack every
					// frame.
					if(m_target != null)
					{
						check_attack();
					}
					else
					{
						if(m_atype == 1)
						{
							check_attack();
						}
					}
				}
			}
			break;
			
		case State.Appear:
			// Placement happens only on the first Appear frame; later frames just count.
			if(m_appear_count++ == 0)
			{
				if(m_appear_position.Count == 0)
				{
					float[] px = {160F, 480F, 800F, 160F, 480F, 800F, 160F, 480F, 800F};
					float[] py = {-220F, -220F, -220F, -400F, -400F, -400F, -580F, -580F, -580F};
					
					for(int i = 0; i < 9; ++i)
					{
						m_appear_position.Add(new Vector2(px[i], py[i]));
					}
				}
				
				int p = Random.Range(0, m_appear_position.Count);
				pos.x = m_appear_position[p].x;
				pos.y = m_appear_position[p].y;
				m_appear_position.RemoveAt(p);
				
				set_color(1F, 1F, 1F, 1F);
				m_anim.SetMeshColor(m_clr);
			}
			break;
		}
		
		// Depth comes from y: y = -320 gives z = 16 and y = -580 gives 3.
		pos.z = (640F - Mathf.Abs(pos.y)) * 0.05F;
		
		transform.position = pos;

		define.Instance.setPosition(m_shadow.transform, pos.x, pos.y, pos.z + 0.1F);
		
		// Flips the sprite to face its target, or its travel direction when it has none.
		if(m_atype != 7)
		{
			if(m_state == State.Idle || m_state == State.Move)
			{
				if(m_target != null)
				{
					localscale.x = (m_target.transform.position.x < transform.position.x) ? Mathf.Abs(localscale.x) : -Mathf.Abs(localscale.x);
					transform.localScale = localscale;
				}
				else
				{
					localscale.x = (m_velocity.x < 0F) ? Mathf.Abs(localscale.x) : -Mathf.Abs(localscale.x);
					transform.localScale = localscale;
				}
			}
		}
		
		// Debuff ticks happen only in states up to Down. They go through set_damage with no
		// attacker, so they add no aggro. Fire for 10 seconds crosses 10 whole seconds: a mob with
		// 500 max HP takes 10 ticks of 10 damage.
		if(m_state <= State.Down)
		{
			if(m_timer_firedebuff > 0F)
			{
				float old = m_timer_firedebuff;
				
				m_timer_firedebuff -= Time.deltaTime;
				
				if(m_timer_firedebuff <= 0F)
				{
					m_timer_firedebuff = 0F;
				}
				
				if((int)m_timer_firedebuff != (int)old)
				{
					set_damage(null, (int)(m_mhp * 0.02F));
					GameRuns.create_body_effect(gameObject, "prefabs/firedebuff", 0F, 50F, -0.1F);
				}
			}
			
			if(m_timer_poisondebuff > 0F)
			{
				float old = m_timer_poisondebuff;
				
				m_timer_poisondebuff -= Time.deltaTime;
				
				if(m_timer_poisondebuff <= 0F)
				{
					m_timer_poisondebuff = 0F;
				}
				
				if((int)m_timer_poisondebuff != (int)old)
				{
					set_damage(null, (int)(m_mhp * 0.02F));
					GameRuns.create_body_effect(gameObject, "prefabs/poisondebuff", 0F, 50F, -0.1F);
				}
			}
		}
		
		// Counts down the appear sounds, one every 2 seconds.
		if(m_appear_snd[1] > 0)
		{
			m_timer_appearand += Time.deltaTime;
			
			if(m_timer_appearand > 2F)
			{
				m_timer_appearand = 0F;
				m_runs.play_wave(m_appear_snd[0]);
				--m_appear_snd[1];
			}
		}
		
		// Deactivates the body and shadow once life is -1.
		if(m_life == -1)
		{
			m_state = m_changestate = State.None;
			m_anim.Stop();
			gameObject.SetActive(false);
			m_shadow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Ignores hits under 1 point, hits on a dead unit and hits in states past Down. A non-lethal
	/// hit without flags plays a damage blend when the unit is Down, Attacking or Moving outside a
	/// skill, which does not break the current action. Otherwise the unit enters Damage.
	/// </summary>
	private void calc_hppoint(int p)
	{
		if(p < 1 || m_chp <= 0 || m_changestate > State.Down)
		{
			return;
		}
		
		m_chp -= p;
		
		if(m_chp <= 0)
		{
			m_chp = 0;
			set_died();
		}
		else
		{
			GTimeEvent freeze = find_skillevent(GTimeEvent.EType.IceFreeze);
			GTimeEvent palsy = find_skillevent(GTimeEvent.EType.Palsy);
			
			if(m_flag == 0)
			{
				if(freeze == null && palsy == null)
				{
					if(m_changestate == State.Down)
					{
						m_blendname = "downdamage";
					}
					else
					{
						if(GameRuns.m_timer_skillrunning == 0F && (m_changestate == State.Attack || m_changestate == State.Move))
						{
							m_blendname = "damage";
						}
						else
						{
							set_anim(State.Damage, "damage");
						}
					}
				}
			}
			else
			{
				if(freeze == null && palsy == null)
				{
					if((m_flag & GObject.EF_BLOW) != 0)
					{
						popFlag(GObject.EF_BLOW);
						if(m_changestate == State.Down)
						{
							m_blendname = "downdamage";
						}
						else
						{
							set_anim(State.Damage, "damage");
						}
					}
					else if((m_flag & GObject.EF_KNOCKDOWN) != 0)
					{
						popFlag(GObject.EF_KNOCKDOWN);
						if(m_changestate == State.Down)
						{
							m_blendname = "downdamage";
						}
						else
						{
							set_anim(State.Down, "down");
						}
					}
				}
				
				// Only one status flag is consumed per hit, in this priority order; the others
				// stay set for later hits. Kind 17 before its skill ignores freeze and palsy, but
				// the flag is still cleared.
				if((m_flag & GObject.EF_FREEZE) != 0)
				{
					popFlag(GObject.EF_FREEZE);
					
					if(m_kind == 17 && m_aimode == 0)
					{
					}
					else
					{
						set_anim_speed(0F);
						create_skillevent(GTimeEvent.EType.IceFreeze, m_statustime, new Color(1F, 1F, 1F, 1F), 0F, 0);
					}
				}
				else if((m_flag & GObject.EF_PALSY) != 0)
				{
					popFlag(GObject.EF_PALSY);
					
					if(m_kind == 17 && m_aimode == 0)
					{
					}
					else
					{
						set_anim_speed(0F);
						create_skillevent(GTimeEvent.EType.Palsy, m_statustime, new Color(1F, 1F, 0.3F, 1F), 0F, 0);
					}
				}
				else if((m_flag & GObject.EF_FIRE_DBUFF) != 0)
				{
					popFlag(GObject.EF_FIRE_DBUFF);
					m_timer_firedebuff = 10F;
				}
				else if((m_flag & GObject.EF_POISON_DEBUFF) != 0)
				{
					popFlag(GObject.EF_POISON_DEBUFF);
					m_timer_poisondebuff = 5F;
				}
			}
			
			// Hits over 1 point show the HP gauge for 2.5 seconds.
			if(p > 1)
			{
				m_hpgage_timer = 2.5F;
			}
		}
	}

	/// <summary>
	/// Does nothing while dead, during a global skill, for kind 17 before its skill, or for
	/// buffers. Melee needs frontage within range inside the battle area. Healers need distance ≤
	/// range, and ranged types 4–6 need distance &lt; range; otherwise the unit moves. A dead
	/// target is cleared, which idles the unit.
	/// </summary>
	private void check_attack()
	{
		if(m_chp <= 0 || GameRuns.m_timer_skillrunning > 0F)
		{
			return;
		}
		
		if(m_kind == 17 && m_aimode == 0)
		{
			return;
		}
		
		if(m_atype == 7)
		{
			return;
		}
		
		if(m_target != null)
		{
			GClient t = m_target.GetComponent<GClient>();
			if(t.m_chp <= 0)
			{
				set_target(null);
			}
			else
			{
				if(m_atype == 0)
				{
					if(is_frontage(m_target, m_range) && is_inbattle_area())
					{
						set_anim(State.Attack, "attack0");
					}
					else
					{
						set_move(m_attposition);
					}
				}
				else if(m_atype == 1)
				{
					if(!is_inbattle_area())
					{
						set_target(null);
						set_move(new Vector3(480F, -320F, 0F));
					}
					else
					{
						if(t.m_chp > 0 && define.Instance.get_distance(gameObject, m_target) <= m_range)
						{
							set_anim(State.Attack, "attack0");
						}
						else
						{
							set_move(m_target.transform.position);
						}
					}
				}
				else
				{
					if(m_atype == 4 || m_atype == 5 || m_atype == 6)
					{
						if(t.m_chp > 0 && is_inbattle_area() && define.Instance.get_distance(gameObject, m_target) < m_range)
						{
							set_anim(State.Attack, "attack0");
						}
						else
						{
							set_move(m_attposition);
						}
					}
				}
				
				if(t.m_chp <= 0 && m_atype != 1 && m_atype != 7)
				{
					GameObject go = find_att_target_random("Army", -1);
					set_target(go);
					set_move(m_attposition);
				}
			}
		}
		else
		{
			// With no target, healers call set_heal_target and others take a random Army unit.
			if(m_atype == 1)
			{
				set_heal_target();
			}
			else
			{
				GameObject go = find_att_target_random("Army", -1);
				if(go != null)
				{
					set_target(go);
					set_move(m_attposition);
				}
			}
		}
	}

	/// <summary>
	/// Maps animation tags to handlers. StartSkill and PlaySound match by substring because their
	/// tags carry suffixes. StartAttack gets type 0 only from the attack0 clip.
	/// </summary>
	public void userTriggerEvent(UserTriggerEvent evt)
	{
		if(evt.tag == "StartAttack")
		{
			StartAttack((evt.animationName == "attack0") ? 0 : 1, evt);
		}
		else if(evt.tag.Contains("StartSkill0"))
		{
			StartSkill(0, evt);
		}
		else if(evt.tag.Contains("PlaySound")) 
		{
			PlaySound(evt.tag);
		}
		else if(evt.tag == "EndAttack")
		{
			EndAttack();
		}
		else if(evt.tag == "EndSkill")
		{
			EndSkill();
		}
		else if(evt.tag == "EndDie")
		{
			EndDied();
		}
		else if(evt.tag == "EndDamage")
		{
			EndDamage();
		}
		else if(evt.tag == "EndDown")
		{
			EndDown();
		}
		else if(evt.tag == "EndAppear")
		{
			EndAppear();
		}
	}

	/// <summary>
	/// Refused while this unit is dead, for kind 17 before its skill, for kind 18 always, and for a
	/// dead target. A null target idles the unit. Otherwise velocity becomes the unit vector toward
	/// the target. Non-healers derive an attack position, anchoring the destination first if a hit
	/// is pending; healers stay where they are.
	/// </summary>
	public override void set_target(GameObject target)
	{
		if(m_chp <= 0)
		{
			return;
		}

		if(m_kind == 17 && m_aimode == 0)
		{
			return;
		}

		if(m_kind == 18)
		{
			return;
		}

		if(target != null)
		{
			GClient gc = target.GetComponent<GClient>();
			
			if(gc.m_chp <= 0)
			{
				return;
			}
		}
		
		m_target = target;
		
		if(target == null)
		{
			set_anim(State.Idle, "idle");
			
		}
		else
		{
			m_velocity.x = target.transform.position.x - transform.position.x;
			m_velocity.y = target.transform.position.y - transform.position.y;
			m_velocity.z = 0F;
			m_velocity.Normalize();
			
			if(m_atype != 1)
			{
				if(m_hitpoint > 0)
				{
					m_destination.Set(transform.position.x, transform.position.y);
				}

				find_normal_attposition();
			}
			else
			{
				m_destination.Set(transform.position.x, transform.position.y);
			}
		}
	}

	/// <summary>
	/// Wave 0 plays even when the hit is then ignored. In hard mode, AttBuff removes 15% rounded,
	/// so 20 becomes 17. The minimum is 1. The stored value replaces any hit still pending this
	/// frame.
	/// </summary>
	public override void set_damage(GClient att, int point)
	{
		m_runs.play_wave(0);
		
		if(m_changestate > State.Down || m_chp <= 0)
		{
			return;
		}

		if(define._hard > 0)
		{
			GTimeEvent evt = find_skillevent(GTimeEvent.EType.AttBuff);

			if(evt != null)
			{
				point -= Mathf.RoundToInt(point * 0.15F);
			}
		}

		if(point < 1)
		{
			point = 1;
		}

		m_hitpoint = point;

		// Adds aggro only from a real attacker, when target changes aren't locked, and never for
		// healers or buffers.
		if(att != null && m_aggle > 0 && m_non_targetchange == 0F && m_atype != 1 && m_atype != 7)
		{
			add_agglepoint(att);
		}
	}

	public override void set_healpoint(int point)
	{
		// Heals only living units with an active shadow, which excludes units still appearing. HP
		// is capped at max, and the gauge shows only if the unit was hurt before.
		if(m_chp > 0 && m_shadow.activeSelf)
		{
			if(m_chp < m_mhp)
			{
				m_hpgage_timer = 2F;
			}
			
			m_chp += point;
			
			if(m_chp > m_mhp)
			{
				m_chp = m_mhp;
			}
		}
	}

	public void EndAppear()
	{
		set_anim(State.Idle, "idle");
		m_shadow.gameObject.SetActive(true);
	}

	/// <summary>
	/// Runs on the attack animation's trigger and only while still Attacking and alive. AttBuff
	/// adds 15%, so 20 becomes 23.
	/// </summary>
	public override void StartAttack(int type, UserTriggerEvent evt)
	{
		if(m_changestate != State.Attack || m_chp <= 0)
		{
			return;
		}
		
		if(m_target != null)
		{
			int atk = m_atk;
			
			GTimeEvent evt2 = find_skillevent(GTimeEvent.EType.AttBuff);
			
			if(evt2 != null)
			{
				atk += Mathf.RoundToInt(atk * 0.15F);
			}
			
			if(m_atype == 0)
			{
				// Melee hits only within range + 50, else chases. The effect is offset 40 toward
				// the attacker's side, and the prefab is attackeft00 or attackeft01.
				if(is_frontage(m_target, m_range + 50F))
				{
					GClient gc = m_target.GetComponent<GClient>();
					gc.set_damage(this, atk);
					GameRuns.create_body_effect(m_target,
					                            "prefabs/attackeft" + type.ToString("00"),
					                            transform.position.x > m_target.transform.position.x ? 40F : -40F,
					                            10F,
					                            -1F);
				}
				else
				{
					set_move(m_attposition);
				}
			}
			else if(m_atype == 1)
			{
				GameRuns.create_body_effect(m_target, "prefabs/heal", 0F, 0F, -0.1F);
				GClient gc = m_target.GetComponent<GClient>();
				gc.set_healpoint(atk);

				// In hard mode, mobs within 60 of the patient also get half the heal (integer
				// division).
				if(define._hard > 0)
				{
					foreach(GameObject go in m_mobs)
					{
						GClient gc2 = go.GetComponent<GClient>();

						if(define.Instance.get_distance(gc.gameObject, go) < 60F)
						{
							if(gc2.m_idnr != gc.m_idnr)
							{
								gc2.set_healpoint(atk / 2);
							}
						}
					}
				}
			}
			else
			{
				if(m_atype == 4)
				{
					Vector3 position = transform.position;
					
					// Kind 2 throws knife00; other atype 4 kinds throw knife01.
					GThrow gt = GameRuns.find_charobj(m_kind == 2 ? "prefabs/knife00" : "prefabs/knife01").GetComponent<GThrow>();
					
					define.Instance.setPosition(gt.transform, ((m_velocity.x < 0F) ? -50F : 50F) + position.x, position.y, position.z - 1F);
					
					gt.set_target(m_target);
					gt.set_atkpoint(atk);
					gt.set_assailant(m_idnr);
				}
				else if(m_atype == 5)
				{
					Vector3 position = transform.position;
					
					GThrow gt = GameRuns.find_charobj("prefabs/dynamite").GetComponent<GThrow>();
					
					// Dynamite spawns just in front of the target's depth and explodes after 5
					// seconds.
					define.Instance.setPosition(gt.transform, ((m_velocity.x < 0F) ? -50F : 50F) + position.x, position.y, m_target.transform.position.z - 0.1F);
					
					gt.set_target(m_target);
					gt.set_atkpoint(atk);
					gt.set_explosion_time(5F);
					gt.set_assailant(m_idnr);
				}
				else if(m_atype == 6)
				{
					// Webs paralyse for 4 seconds (6 in hard mode) and deal 1 damage unless the
					// player has passive skill 76. The web visual lives as long as the status.
					if(m_timer_att > 10F)
					{
						m_timer_att = 0F;
						
						GPlayer gp = m_target.GetComponent<GPlayer>();
						
						if(gp.m_chp > 0 && gp.m_changestate != State.Warp)
						{
							if(!gp.find_passiveskill(76))
							{
								gp.set_damage(this, 1);
								gp.addFlag(GObject.EF_PALSY);
								gp.m_statustime = define._hard == 0 ? 4F : 6F;
							}

							OnceAnimation oa = GameRuns.find_charobj("prefabs/spiderweb").GetComponent<OnceAnimation>();

							oa.initialize(false);
							oa.set_lifetime(gp.m_statustime);
							oa.set_position(new Vector3(m_target.transform.position.x, m_target.transform.position.y + 50F, m_target.transform.position.z - 0.1F));

							oa.set_source(gp);
						}
					}
					else
					{
						Vector3 position = transform.position;
						
						GThrow gt = GameRuns.find_charobj("prefabs/darkfireatt").GetComponent<GThrow>();
						
						define.Instance.setPosition(gt.transform, ((m_velocity.x < 0F) ? -50F : 50F) + position.x, position.y, position.z - 1F);
						
						gt.set_target(m_target);
						gt.set_atkpoint(atk);
						gt.set_assailant(m_idnr);
					}
				}
			}
		}
	}

	public override void StartSkill(int type, UserTriggerEvent evt)
	{
	}

	/// <summary>
	/// Returns to idle and then retargets. Dynamite throwers exclude their current target's id.
	/// Healers seek a new patient, and the rest follow highest aggro.
	/// </summary>
	public override void EndAttack()
	{
		if(m_changestate != State.Attack || m_chp <= 0)
		{
			return;
		}
		
		set_anim(State.Idle, "idle");
		
		if(m_atype == 4 || m_atype == 5 || m_atype == 6)
		{
			int otheridnr = -1;
			
			if(m_atype == 5)
			{
				if(m_target != null)
				{
					GClient gc = m_target.GetComponent<GClient>();
					otheridnr = gc.m_idnr;
				}
			}
			
			GameObject go = find_att_target_random("Army", otheridnr);
			set_target(go);
		}
		else if(m_atype == 1)
		{
			set_heal_target();
		}
		else
		{
			GameObject go = find_att_target_aggle();
			if(go != null)
			{
				set_target(go);
			}
		}
	}

	/// <summary>
	/// Acts only when kind 17 ends skill00. It spawns a kind 18 at its position and facing, sets a
	/// 1-second idle interval, and seeds aggro on a random Army target.
	/// </summary>
	public override void EndSkill()
	{
		if(m_kind == 17 && m_aimode == 1)
		{
			m_aimode = 2;

			GameObject go;
			GClient gc;
			
			GameObject gameobject = m_runs.create_enemy(18, false);
			
			if(gameobject != null)
			{
				define.Instance.setPosition(gameobject.transform, transform.position.x, transform.position.y, transform.position.z);
				define.Instance.setScale(gameobject.transform, transform.localScale.x, 1F, 1F);
			}
			
			m_timer_idle = m_maxtime_idle = 1F;
			set_anim(State.Idle, "idle");
			
			go = find_att_target_random("Army", -1);
			set_target(go);
			
			gc = m_target.GetComponent<GClient>();
			m_agglepoint[gc.m_idnr] = gc.m_aggle;
		}
	}

	/// <summary>
	/// Stops knockback and starts a 2-second fade. A buffer vanishes at once and cuts every mob's
	/// AttBuff to 0.1 seconds so it soon expires.
	/// </summary>
	public override void EndDied()
	{
		set_blow_velocity(0F, 0F, 0F, 0F);
		m_timer_died = 2F;
		
		if(m_atype == 7)
		{
			foreach(GameObject go in m_mobs)
			{
				GClient gc = go.GetComponent<GClient>();
				
				GTimeEvent evt = gc.find_skillevent(GTimeEvent.EType.AttBuff);
				
				if(evt != null)
				{
					evt.time = 0.1F;
				}
			}
			
			m_timer_died = 0F;
			m_life = -1;
			m_clr.a = 0F;
			m_anim.SetMeshColor(m_clr);
		}
	}

	public override void EndDown()
	{
		set_blow_velocity(0F, 0F, 0F, 0F);
		set_anim(GClient.State.Idle, "idle");
	}

	public override void EndDamage()
	{
		// Ignored if the unit has already left Damage or is dead.
		if(m_changestate != State.Damage || m_chp <= 0)
		{
			return;
		}
		set_anim(State.Idle, "idle");
	}

	public override void PlaySound(string strTag) 
	{
		// The wave number is the index GetIndexFromString reads from the tag with the PlaySound_
		// prefix.
		int number = define.Instance.GetIndexFromString(strTag, "PlaySound_");

		m_runs.play_wave(number);
	}
}

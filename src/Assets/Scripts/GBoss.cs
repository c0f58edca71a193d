/*
 * A boss enemy that runs a per-frame state machine. Update applies buffered damage, counts down
 * timed skill events, fades the body out after death, moves any jump, and then drives the Idle and
 * Move states, which call check_attack. set_attack picks either a plain attack or the next skill
 * from a queue of skill ids (m_skillpattern). The animation's user triggers, routed through
 * userTriggerEvent, then call StartSkill, which acts on the id saved in m_skillbegin. create_enemy
 * must run first, because it fills in the stats, the skill list, the pattern queue and the first
 * target.
 */
using System.Collections.Generic;
using UnityEngine;

public class GBoss : GClient
{
	/// <summary>
	/// Index into m_skills of the skill that set_attack will use next; it is moved forward as soon
	/// as a skill animation starts.
	/// </summary>
	protected int m_runskill = 0;
	/// <summary>
	/// Skill idx of the skill whose animation is playing now; StartSkill switches on this value.
	/// </summary>
	protected int m_skillbegin = 0;
	/// <summary>
	/// SkillData entries whose kind equals m_kind - 20 + 2; for example, boss kind 27 takes skill
	/// kind 9.
	/// </summary>
	protected List<aSkill> m_skills = new List<aSkill>();
	/// <summary>
	/// Counts up only outside skill states; once it reaches m_timer_maxatt, set_attack starts a
	/// skill instead of attack0.
	/// </summary>
	protected float m_timer_att = 0.0f;
	protected float m_timer_maxatt = 0.0f;
	/// <summary>
	/// 0 means no jump is running; skill 64 starts one by setting 0.01, and update_timer advances
	/// it to 2.3 and then resets it.
	/// </summary>
	protected float m_timer_jumpmove = 0.0f;
	private float m_timer_appearand = 0.0f;
	/// <summary>
	/// Start and end points of the skill-64 jump, filled in at its Ready trigger.
	/// </summary>
	protected Vector2 m_jumpmove0 = new Vector2(0.0f, 0.0f);
	protected Vector2 m_jumpmove1 = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Queue of skill idx values, read from the front and refilled by set_patterns when empty.
	/// </summary>
	protected List<int> m_skillpattern = new List<int>();
	/// <summary>
	/// [0] is the sound id and [1] is how many plays remain; Update plays it every 2 seconds until
	/// the count reaches 0.
	/// </summary>
	private int[] m_appear_snd = new int[2];

    void Awake()
    {
        m_anim = GetComponent<SmoothMoves.BoneAnimation>();
        m_anim.updateColors = true;
        m_anim.RegisterUserTriggerDelegate(userTriggerEvent);
    }

    // Use this for initialization
    void Start ()
	{
		
	}

	/// <summary>
	/// Linear search from a skill idx to its position in m_skills; an idx that is not found gives
	/// 0, so the first skill is used.
	/// </summary>
	int get_skillindex(int skillidx)
	{
		for (int ii = 0; ii < m_skills.Count; ii++)
		{
			if (m_skills[ii].idx == skillidx) return ii;
		}
		return 0;
	}

	public void create_enemy(int kind, int idnr, float x, float y, float hardness)
	{
		m_side = Side.Enemy;
		m_life = 1;
		m_hero = kind;
		m_idnr = idnr;
		m_kind = kind;
        // The aggro array is allocated only if m_shadow is still null at this point, which is
        // before create() runs.
        if (m_shadow == null)
        {
            m_agglepoint = new int[4];
        }
		create();
		aMob data = MobData.arrays[kind];
		define.Instance.setPosition(transform, x, y, 0.0f);

		float cmp = 1.0f;
		// Boss kind 27 gets 50% more HP outside world 0; for example, chp 1000 at hardness 1.2
		// gives 1800.
		if (kind == 27 && GameRuns.m_worldno > 0) cmp = 1.5f;

		m_maxtime_idle = data.maxidletime;
		m_aggle = data.aggle;
		m_atype = data.atype;
		// atype 0 is melee with range 100; any other atype gets range 10000.
		m_range = (m_atype == 0) ? 100.0f : 10000.0f;
		m_movspeed = data.mov;
		m_atk = Mathf.RoundToInt(data.att * hardness);
		m_mhp = m_chp = Mathf.RoundToInt(data.chp * hardness * cmp);
		// Random.Range(0,3) on ints gives 0–2, so the skill cooldown is 8–10 s. Starting the timer
		// at -7 delays the first skill to about 15–17 s, except for kind 28, which starts at 0.
		m_timer_maxatt = 8.0f + UnityEngine.Random.Range(0,3);
		m_timer_att = -7.0f;
		if (kind == 28)
			m_timer_att = 0.0f;

		if (m_kind == 27 || m_kind == 28)
		{
			m_appear_snd[0] = 40;
			m_appear_snd[1] = 4;
		}
		for (int ii = 0; ii < 4; ii++)
			m_agglepoint[ii] = 0;
		set_patterns();
		
		GameObject ga = find_att_target_random("Army", -1);
		set_target(ga);
		set_move(m_attposition);

		// The first target starts with aggro equal to its own m_aggle.
		GClient player = m_target.GetComponent<GClient>();
		m_agglepoint[player.m_idnr] = player.m_aggle;

        if (m_anim != null)
        {
            set_color(1.0f, 1.0f, 1.0f, 1.0f);
            m_anim.SetMeshColor(m_clr);
        }

		foreach(aSkill d in SkillData.arrays)
		{
			if (d.kind == m_kind - 20 + 2)
			{
				m_skills.Add(d);
			}
		}
		// The first pattern entry is taken now, so that set_attack already has a skill index
		// ready.
		if (m_skills.Count > 0 && m_skillpattern.Count > 0)
		{
			m_runskill = get_skillindex(m_skillpattern[0]);
			m_skillpattern.RemoveAt(0);
		}
		m_anim.Stop();
		m_anim.Play("move");
        set_anim_speed(1.0f);
        for (int ii = 0; ii < 20; ii++) m_anispeed[ii] = 1.0f;
    }

	/// <summary>
	/// Appends one full cycle of the mob's pattern. Kind 27 rotates it from a random start: with 3
	/// entries and a start of 2, it appends pattern[2], [0], [1].
	/// </summary>
	void set_patterns()
	{
		if (m_kind != 27)
		{
			for (int ii = 0; ii < MobData.arrays[m_kind].pattern.Count; ii++)
			{
				m_skillpattern.Add(MobData.arrays[m_kind].pattern[ii]);
			}
		}
		else
		{
			int cnt = MobData.arrays[m_kind].pattern.Count;
			int ii = 0;
			int jj = UnityEngine.Random.Range(0, cnt);
			while(ii++ < cnt)
			{
				m_skillpattern.Add(MobData.arrays[m_kind].pattern[jj++]);
				if (jj >= cnt) jj = 0;
			}
		}
	}

	void OnGUI()
	{
		draw();
	}

	/// <summary>
	/// Retargets to the living army member with the lowest current HP, using the current target as
	/// the starting value to beat. Aggro for everyone else is cleared, and the chosen one gets
	/// twice its m_aggle.
	/// </summary>
	void change_aggle_lowhp()
	{
		GClient chg = null;
		if (m_target != null) chg = m_target.GetComponent<GClient>();
		foreach (GameObject ga in GClient.m_armies)
		{
			GClient player = ga.GetComponent<GClient>();
            if (player.m_chp > 0 && (chg == null || player.m_chp < chg.m_chp))
            {
                chg = player;
            }
		}
		if (chg != null)
		{
			set_target(chg.gameObject);
			for (int ii = 0; ii < 4; ii++)
				m_agglepoint[ii] = 0;
			m_agglepoint[chg.m_idnr] = chg.m_aggle * 2;
		}
	}

	/// <summary>
	/// Base attack plus 60% for each BossSkill_45/55 event and plus 30% for AttBuff; for example,
	/// m_atk 100 with BossSkill_55 and AttBuff gives 100 + 60 + 30 = 190.
	/// </summary>
	int get_atk()
	{
		int atk = m_atk;
		if (find_skillevent(GTimeEvent.EType.BossSkill_55) != null)
			atk += Mathf.RoundToInt(m_atk * 0.6f);
		if (find_skillevent(GTimeEvent.EType.BossSkill_45) != null)
			atk += Mathf.RoundToInt(m_atk * 0.6f);

		if (find_skillevent(GTimeEvent.EType.AttBuff) != null)
			atk += Mathf.RoundToInt(m_atk * 0.3f);
		
		return atk;
	}

	/// <summary>
	/// Counts down each event and removes it at zero, with ii-- keeping the index right after
	/// RemoveAt. Expiry undoes the animation speed changes StartSkill made: Quickness power is
	/// taken off attack0 and move, and BossSkill power is added back to move. It then tints the
	/// mesh with the newest event whose colour is not pure white, or resets to white if there is
	/// none.
	/// </summary>
	bool update_skillevent()
	{
		Vector3 v = transform.position;
		for (int ii = 0; ii < m_skillevents.Count; ii++)
		{
			GTimeEvent gte = m_skillevents[ii];
			gte.time -= Time.deltaTime;
			if (gte.time <= 0.0f)
			{
				gte.time = 0.0f;
				if (gte.type == GTimeEvent.EType.Quickness)
				{
					set_anim_speed("attack0", m_anim["attack0"].speed - gte.power);
					set_anim_speed("move", m_anim["move"].speed - gte.power);
				}
				else if (gte.type == GTimeEvent.EType.BossSkill_55 || gte.type == GTimeEvent.EType.BossSkill_45)
				{
					set_anim_speed("move", m_anim["move"].speed + gte.power);
				}
				m_skillevents.RemoveAt(ii--);
			}
		}
		transform.position = v;
		// The shadow follows the body, 0.1 further along z.
		define.Instance.setPosition(m_shadow.transform, v.x, v.y, v.z + 0.1f);

        bool isbuff = false;
        for (int ii = m_skillevents.Count - 1; ii >= 0; ii--)
        {
            GTimeEvent gte = m_skillevents[ii];
            if (gte.clr.a < 1.0f || gte.clr.r < 1.0f || gte.clr.g < 1.0f || gte.clr.b < 1.0f)
            {
                m_anim.SetMeshColor(gte.clr);
                isbuff = true;
                break;
            }
        }
        if (!isbuff)
        {
            set_color(1.0f, 1.0f, 1.0f, 1.0f);
            m_anim.SetMeshColor(m_clr);
        }
        return false;
	}

	/// <summary>
	/// Counts the target-change lock down to 0. For a jump, the first 0.5 s is a wind-up with no
	/// movement; from 0.5 to 2.3 the position comes from GetLinerVector2D between the two jump
	/// points, and reaching 2.3 ends the jump.
	/// </summary>
	void update_timer()
	{
		if (m_non_targetchange > 0.0f)
		{
			m_non_targetchange -= Time.deltaTime;
			if (m_non_targetchange <= 0.0f)
			{
				m_non_targetchange = 0.0f;
			}
		}

		if (m_timer_jumpmove > 0.0f)
		{
			m_timer_jumpmove += Time.deltaTime;
			if (m_timer_jumpmove >= 2.3f) m_timer_jumpmove = 2.3f;

			if (m_timer_jumpmove >= 0.5f)
			{
				Vector2 v = define.Instance.GetLinerVector2D(m_jumpmove0, m_jumpmove1, 0.5f, 2.3f, m_timer_jumpmove);
				define.Instance.setPosition(transform, v.x, v.y, transform.position.z);
				if (m_timer_jumpmove >= 2.3f) m_timer_jumpmove = 0.0f;
			}
		}
	}

	void Update ()
	{
		// Does nothing when the game state is past Run, when time is paused, or before a shadow
		// exists.
		if (GameRuns.m_state > GameRuns.GameState.Run || Time.deltaTime == 0.0f || m_shadow == null) return;

		// Damage buffered by set_damage is applied here, once per frame.
		if (m_hitpoint > 0)
		{
			calc_hppoint(m_hitpoint);
			m_hitpoint = 0;
		}

		if (update_skillevent()) return;

		if (m_changestate == State.Died && m_timer_died > 0.0f)
		{
			m_timer_died -= Time.deltaTime;
			if (m_timer_died <= 0.0f)
			{
				m_timer_died = 0.0f;
				m_life = -1;
			}
			// Mathf.Lerp clamps its t, so alpha is 2 while the timer is above 1 and then fades
			// from 2 to 0 over the last second; at 0.5 it is 1.
			m_clr.a = Mathf.Lerp(0.0f, 2.0f, m_timer_died);
			m_anim.SetMeshColor(m_clr);
		}

		// While any skill is running in the game, the boss neither moves nor changes state.
		if (GameRuns.m_timer_skillrunning > 0.0f) return;

		update_timer();

        Vector3 v3 = transform.position;
        Vector3 scl = transform.localScale;

        if (m_state < State.Skill0)
			m_timer_att += Time.deltaTime;

		switch(m_changestate)
		{
		case State.Idle:
			// At zero HP, Idle calls set_died, while Move only stops moving.
			if (m_chp <= 0)
			{
				set_died();
				break;
			}

			m_timer_idle += Time.deltaTime;
			if (m_timer_idle >= m_maxtime_idle)
			{
				m_timer_idle = 0;
				check_attack();
			}
			break;

		case State.Move:
			if (m_chp <= 0)
			{
				break;
			}
			float dist = define.Instance.get_distance(v3.x, v3.y, m_destination.x, m_destination.y);
			// Speed multiplier of 1 plus the Quickness power, overridden to 0.5 by either
			// BossSkill slow; for example, Quickness 0.3 gives 1.3, but 0.5 if BossSkill_55 is
			// also active.
			float mov = 1.0f;
			GTimeEvent gte = find_skillevent(GTimeEvent.EType.Quickness);
			if (gte != null) mov += gte.power;
			if (find_skillevent(GTimeEvent.EType.BossSkill_45) != null) mov = 0.5f;
			if (find_skillevent(GTimeEvent.EType.BossSkill_55) != null) mov = 0.5f;
			v3.x += m_velocity.x * m_movspeed * Time.deltaTime * mov;
			v3.y += m_velocity.y * m_movspeed * Time.deltaTime * mov;
			float dist2 = define.Instance.get_distance(v3.x, v3.y, m_destination.x, m_destination.y);
			
			// If the step did not bring the boss closer, it has reached or passed the destination,
			// so it snaps there and goes idle. Melee bosses check for an attack on every other
			// frame of the move.
			if (dist2 >= dist)
			{
				v3.x = m_destination.x;
				v3.y = m_destination.y;
				m_timer_move = 0.0f;
				set_anim(State.Idle, "idle");
			}
			else
			if (m_atype == 0 && m_target != null)
			{
				check_attack();
			}
			break;
		}
		// Depth comes from y: y = 0 gives z = 32, and |y| = 640 gives z = 0.
		v3.z = (640.0f - Mathf.Abs(v3.y)) * 0.05f;
		
		transform.position = v3;
		
		define.Instance.setPosition(m_shadow.transform, v3.x, v3.y, v3.z + 0.1f);
		define.Instance.setScale(m_shadow.transform, m_shadowsize, m_shadowsize, 1.0f);

        if (m_state == State.Idle || m_state == State.Move)
		{
			if (m_target != null)
			{
				// The sign of scale.x flips the sprite: positive when the target, or the direction
				// of movement, is to the left.
				scl.x = (m_target.transform.position.x < transform.position.x) ? Mathf.Abs(scl.x) : -Mathf.Abs(scl.x);
				transform.localScale = scl;
			}
			else
			{
				scl.x = (m_velocity.x < 0.0f) ? Mathf.Abs(scl.x) : -Mathf.Abs(scl.x);
				transform.localScale = scl;
			}
		}

		if (m_appear_snd[1] > 0)
		{
			m_timer_appearand += Time.deltaTime;
			if (m_timer_appearand > 2.0f)
			{
				m_timer_appearand = 0;
				m_runs.play_wave(m_appear_snd[0]);
				m_appear_snd[1]--;
			}
		}

		// m_life -1 is set when the death fade ends; the boss and its shadow are then deactivated.
		if (m_life == -1)
		{
			m_state = m_changestate = State.None;
            m_anim.Stop();
            gameObject.SetActive(false);
            m_shadow.gameObject.SetActive(false);
        }
	}
	
	/// <summary>
	/// Ignores hits below 1, a dead boss, and states past Damage. There is a 30% chance to blend
	/// the damage animation. The HP gauge is shown for 2.5 s only for hits greater than 1.
	/// </summary>
	void calc_hppoint(int p)
	{
		if (p < 1 || m_chp <= 0 || m_changestate > State.Damage) return;
		m_chp -= p;
		if (m_chp <= 0)
		{
			m_chp = 0;
			set_died();
		}
		else
		{
			if (m_changestate < State.Damage && UnityEngine.Random.Range(0, 100) < 30)
			{
				m_blendname = "damage";
			}
			if (p > 1)
				m_hpgage_timer = 2.5f;
		}
	}

	void set_skilltimer()
	{
		// Next cooldown is the skill's cooltime plus 0 or 1 second.
		m_timer_maxatt = m_skills[m_runskill].cooltime + UnityEngine.Random.Range(0,2);
		m_timer_att = 0.0f;
	}

	/// <summary>
	/// When the cooldown is ready, it plays "skillNN" for the current index (index 2 plays
	/// "skill02" in state Skill0 + 2) and records that skill's idx in m_skillbegin for StartSkill.
	/// It then takes the next index from the queue, refilling the queue when empty. Otherwise it
	/// plays attack0.
	/// </summary>
	void set_attack()
	{
        if (m_timer_att >= m_timer_maxatt)
		{
			m_runs.play_wave(2);
			set_skilltimer();
			set_anim(State.Skill0 + m_runskill, string.Format("skill{0:00}", m_runskill));

			m_skillbegin = m_skills[m_runskill].idx;
			if (m_skillpattern.Count <= 0) set_patterns();
			m_runskill = get_skillindex(m_skillpattern[0]);
			m_skillpattern.RemoveAt(0);
		}
		else
		{
			set_anim(State.Attack, "attack0");
		}
	}

	/// <summary>
	/// Drops a dead target. Attacks when the target is in front within m_range and the boss is in
	/// the battle area, and otherwise walks to the attack position; with no target, it picks a
	/// random Army member.
	/// </summary>
	void check_attack()
	{
		if (m_chp <= 0 || GameRuns.m_timer_skillrunning > 0.0f) return;
		if (m_target != null)
		{
			GClient attobj = m_target.GetComponent<GClient>();
			if (attobj.m_chp <= 0)
			{
				set_target(null);
				return;
			}
			if (is_frontage(m_target, m_range) && is_inbattle_area())
			{
				set_attack();
			}
			else
			{
				set_move(m_attposition);
			}
		}
		else
		{
			GameObject ga = find_att_target_random("Army", -1);
			if (ga != null)
			{
				set_target(ga);
				set_move(m_attposition);
			}
		}
	}

	/// <summary>
	/// Skill tags are matched by substring, so tags with extra text such as "Ready" still reach
	/// StartSkill, which reads the tag itself and switches on m_skillbegin rather than on this
	/// number.
	/// </summary>
	public void userTriggerEvent(SmoothMoves.UserTriggerEvent evt)
	{
		if (evt.tag == "StartAttack")
		{
			StartAttack((evt.animationName == "attack0") ? 0 : 1, evt);
		}
		else
		if (evt.tag.Contains("StartSkill0"))
		{
			StartSkill(0, evt);
		}
		else
		if (evt.tag.Contains("StartSkill1"))
		{
			StartSkill(1, evt);
		}
		else
		if (evt.tag.Contains("StartSkill2"))
		{
			StartSkill(2, evt);
		}
		else
		if (evt.tag.Contains("StartSkill3"))
		{
			StartSkill(3, evt);
		}
		else
		if (evt.tag.Contains("StartSkill4"))
		{
			StartSkill(4, evt);
		}
		else
		if (evt.tag.Contains("PlaySound"))
		{
			PlaySound(evt.tag);
		}	
		else
		if (evt.tag == "EndAttack")
		{
			EndAttack();
		}
		else
		if (evt.tag == "EndDie")
		{
			EndDied();
		}
		else
		if (evt.tag == "EndSkill")
		{
			EndSkill();
		}
		else
		if (evt.tag == "EndDamage")
		{
			EndDamage();
		}
		else
		if (evt.tag == "EndDown")
		{
			EndDown();
		}
		else
		if (evt.tag.Contains("CamShake"))
		{
			CamShake(evt.tag);
		}
	}

	/// <summary>
	/// Refuses when the boss is dead, when the new target is dead, or while the target-change lock
	/// is active and both the old and new targets are set; clearing a target or taking one when
	/// none is set still goes through. A null target sends the boss idle, and otherwise m_velocity
	/// becomes the unit direction to the target.
	/// </summary>
	public override void set_target(GameObject target)
	{
		if (m_chp <= 0) return;
		if (m_non_targetchange > 0.0f && target != null && m_target != null) return;
		if (target != null)
		{
			GClient attobj = target.GetComponent<GClient>();
			if (attobj.m_chp <= 0) return;
		}
		m_target = target;
		if (target == null)
		{
			set_anim(State.Idle, "idle");
			return;
		}
		m_velocity.x = target.transform.position.x - transform.position.x;
		m_velocity.y = target.transform.position.y - transform.position.y;
		m_velocity.z = 0.0f;
		m_velocity.Normalize();

		if (m_hitpoint > 0)
		{
			m_destination.Set(transform.position.x, transform.position.y);
		}
		find_normal_attposition();
	}

	/// <summary>
	/// Ignored during Unrival, at zero HP, or in states past Damage. On hard mode, AttBuff cuts
	/// damage by 30% (10 becomes 7), with a floor of 1. The value overwrites m_hitpoint and is
	/// applied in the next Update. Aggro is added only when m_aggle &gt; 0 and no target lock is
	/// active.
	/// </summary>
	public override void set_damage(GClient att, int point)
	{
		GTimeEvent gte = find_skillevent(GTimeEvent.EType.Unrival);
		if (m_changestate > State.Damage || m_chp <= 0 || gte != null) return;
		
		m_runs.play_wave(0);
		if (define._hard > 0)
		{
			GTimeEvent gte2 = find_skillevent(GTimeEvent.EType.AttBuff);
			if (gte2 != null)
			{
				point -= Mathf.RoundToInt(point * 0.3f);
			}
		}
		if (point < 1) point = 1;
		m_hitpoint = point;
		if (att != null)
		{
			if (m_aggle > 0 && m_non_targetchange == 0.0f)
				add_agglepoint(att);
		}
	}

	/// <summary>
	/// A dead boss cannot be healed; HP is capped at m_mhp, and the gauge shows for 2 s if the boss
	/// was below max.
	/// </summary>
	public override void set_healpoint(int point)
	{
		if (m_chp > 0)
		{
			if (m_chp < m_mhp)
				m_hpgage_timer = 2.0f;

			m_chp += point;
			if (m_chp > m_mhp) m_chp = m_mhp;
		}
	}

	/// <summary>
	/// Switches to a random Army member other than the current target, with aggro reset so the new
	/// one holds twice its m_aggle.
	/// </summary>
	public void set_newtarget()
	{
		if (m_target != null)
		{
			GClient attobj = m_target.GetComponent<GClient>();
			GameObject ga = find_att_target_random("Army", attobj.m_idnr);
			if (ga != null)
			{
				set_target(ga);
				set_move(m_attposition);
				for (int ii = 0; ii < 4; ii++) m_agglepoint[ii] = 0;
				GClient gg = ga.GetComponent<GClient>();
				m_agglepoint[gg.m_idnr] = gg.m_aggle * 2;
			}
		}
	}

	public override void StartAttack(int type, SmoothMoves.UserTriggerEvent evt)
	{
		if (m_changestate != State.Attack || m_chp <= 0) return;
		if (m_target != null)
		{
			GClient obj = m_target.GetComponent<GClient>();
			obj.set_damage(this, get_atk());
			// The hit effect is offset 40 toward the boss's side of the target; attackeft00 is
			// used for attack0 and attackeft01 for other animations.
			GameRuns.create_body_effect(m_target, string.Format("prefabs/attackeft{0:00}", type), (transform.position.x > m_target.transform.position.x) ? 40 : -40, 10, -1);
		}
	}

	public override void StartSkill(int type, SmoothMoves.UserTriggerEvent evt)
	{
		switch(m_skillbegin)
		{
		// Quickness for 10 s: attack and move speed +0.3 (+0.5 for 112), retarget to the weakest
		// army member, then lock the target for 10 s.
		case 42:
		case 59:
		case 69:
		case 112:
			m_runs.play_wave(7);
			float spdup = 0.3f;
			if (m_skillbegin == 112) spdup = 0.5f;
			create_skillevent(GTimeEvent.EType.Quickness, 10.0f, new Color(1.0f, 1.0f, 0.7f, 1.0f), spdup);
			set_anim_speed("attack0", m_anim["attack0"].speed + spdup);
			set_anim_speed("move", m_anim["move"].speed + spdup);
			change_aggle_lowhp();
			m_non_targetchange = 10.0f;
			break;
		// Single strike on a target in front within 120, dealing 2.5× for 43/46/50, 1× for 60 and
		// 3× otherwise. Skills 53 and 60 knock down instead of blowing back, and 60 throws harder
		// (5). Afterwards the boss picks a different target.
		case 43:
		case 46:
		case 50:
		case 53:
		case 60:
			if (m_target != null)
			{
				m_runs.play_wave(23);
				m_runs.set_camera_shake(0);
				if (is_frontage(m_target, 120.0f))
				{
					float pow = 3.0f;
					if (m_skillbegin == 43 || m_skillbegin == 46 || m_skillbegin == 50)
						pow = 2.5f;
					else
					if (m_skillbegin == 60)
						pow = 1.0f;

					uint stt = GObject.EF_BLOW;
					float str = 3f;
					if (m_skillbegin == 53 || m_skillbegin == 60)
						stt = GObject.EF_KNOCKDOWN;
					if (m_skillbegin == 60)
						str = 5f;

					GClient attobj = m_target.GetComponent<GClient>();
					attobj.set_damage(this, (int)(m_atk * pow));
					attobj.addFlag(stt);
					attobj.set_blow_velocity(m_target.transform.position.x > transform.position.x ? 1.0f : -1.0f, 0.0f, str, 0.8f);
					GameRuns.create_body_effect(m_target, "prefabs/skilldamage01", 0, 0, -1f);
					set_newtarget();
				}
			}
			break;
		// Two triggers. At "Ready", the boss becomes untargetable and players aiming at it go
		// idle. At the next trigger, every army member within 120 takes 1× (3× for 61), is blown
		// back and loses its target.
		case 52:
		case 61:
		case 109:
			if (evt.tag.Contains("Ready"))
			{
				m_non_targeted = true;
				foreach(GameObject ga in GClient.m_armies)
				{
					GPlayer player = ga.GetComponent<GPlayer>();
					if (player.m_target == this.gameObject)
					{
						player.set_anim(State.Idle, "idle");
						player.set_target(null);
						player.m_timer_idle = -0.5f;
					}
				}
			}
			else
			{
				m_runs.play_wave(9);
				m_runs.set_camera_shake(0);
				foreach(GameObject ga in GClient.m_armies)
				{
					float dist = define.Instance.get_distance(this.gameObject, ga);
					if (dist < 120.0f)
					{
						GClient attobj = ga.GetComponent<GClient>();
						float pow = 1.0f;
						if (m_skillbegin == 61) pow = 3f;
						attobj.set_damage(this, (int)(m_atk * pow));
						attobj.addFlag(GObject.EF_BLOW);
						attobj.set_blow_velocity(ga.transform.position.x > transform.position.x ? 1.0f : -1.0f, 0.0f, 4.0f, 0.6f);
						attobj.set_target(null);
						GameRuns.create_body_effect(ga, "prefabs/shockwave", 0, 0, -0.1f);
					}
				}
			}
			break;
		// Same Ready handling as above, then a 3× blow on army members inside a box 120 wide and
		// 60 tall around the boss.
		case 57:
		case 66:
			if (evt.tag.Contains("Ready"))
			{
				m_non_targeted = true;
				foreach(GameObject ga in GClient.m_armies)
				{
					GPlayer player = ga.GetComponent<GPlayer>();
					if (player.m_target == this.gameObject)
					{
						player.set_anim(State.Idle, "idle");
						player.set_target(null);
						player.m_timer_idle = -1f;
					}
				}
			}
			else
			{
				m_runs.play_wave(6);
				foreach(GameObject ga in GClient.m_armies)
				{
					float dx = Mathf.Abs(gameObject.transform.position.x - ga.transform.position.x);
					float dy = Mathf.Abs(gameObject.transform.position.y - ga.transform.position.y);
					if (dx < 120.0f && dy < 60)
					{
						GClient attobj = ga.GetComponent<GClient>();
						attobj.set_damage(this, (int)(m_atk * 3f));
						attobj.addFlag(GObject.EF_BLOW);
						attobj.set_blow_velocity(ga.transform.position.x > transform.position.x ? 1.0f : -1.0f, 0.0f, 3f, 0.6f);
						GameRuns.create_body_effect(ga, "prefabs/skilldamage00", 0, 0, -0.1f);
					}
				}
			}
			break;
		// Summons: genMax is the first war entry's maxno (default 1), plus 1 on hard. It spawns
		// until the mob array count reaches genMax + 1; for example, genMax 2 with 1 mob spawns 2.
		case 44:
		case 47:
		case 51:
		case 54:
		case 58:
		case 62:
		case 67:
		case 110:
		case 113:
			m_runs.play_wave(8);
			int genMax = 1;
			RegenData regen = m_runs.get_regendata();
			if (regen.warsno.Count > 0)
			{
				aBattle ddata = BattleData.arrays[regen.warsno[0]];
				genMax = ddata.maxno;
			}
			if (define._hard > 0) genMax++;
			int cmp = GClient.m_mobs.Length;
			for(int ii = 0; ii < genMax; ii++)
			{
				if (cmp < genMax + 1)
				{
					int mobkind = m_runs.get_mobindex();
					m_runs.create_enemy(mobkind, true);
					cmp++;
				}
			}
			break;
		// A 15 s BossSkill event that adds 60% attack in get_atk and sets movement to 0.5×. Move
		// animation speed drops by 0.5, or is set to 0.5 if that would reach zero.
		case 48:
		case 55:
		case 68:
			m_runs.play_wave(7);
			float slowdown = 0.5f;
			if (m_skillbegin == 55 || m_skillbegin == 68)
				create_skillevent(GTimeEvent.EType.BossSkill_55, 15.0f, new Color(1.0f, 0.6f, 0.0f, 1.0f), slowdown);
			else
			if (m_skillbegin == 48)
				create_skillevent(GTimeEvent.EType.BossSkill_45, 15.0f, new Color(1.0f, 0.6f, 0.0f, 1.0f), slowdown);

			float anispd = m_anim["move"].speed - slowdown;
			if (anispd <= 0) anispd = slowdown;
			set_anim_speed("move", anispd);
			change_aggle_lowhp();
			break;
		// Throws poison (firebomb02 for 56) from 50 units to the side m_velocity.x points to, at
		// the object chosen by find_object_from_dist.
		case 49:
		case 56:
			m_runs.play_wave(5);
			GClient gc = find_object_from_dist(true);
			if (gc != null && gc.m_chp > 0)
			{
				string elem = "prefabs/poison";
				if (m_skillbegin == 56)
					elem = "prefabs/firebomb02";
				Vector3 v3 = transform.position;
				GThrow gt = GameRuns.find_charobj(elem).GetComponent<GThrow>();
				if (gt != null)
				{
					define.Instance.setPosition(gt.transform, ((m_velocity.x < 0) ? -50 : 50) + v3.x, v3.y, gc.transform.position.z - 0.1f);
					gt.set_target(gc.gameObject);
					gt.set_atkpoint(0);
					gt.set_assailant(m_idnr);
				}
			}
			break;
		case 63:
			// Invulnerability, which set_damage checks, for 10 s, or 15 s on hard.
			float duration = (define._hard == 0) ? 10.0f : 15.0f;
			create_skillevent(GTimeEvent.EType.Unrival, duration, new Color(1.0f, 0.7f, 0.7f, 1.0f), 0.0f);
			break;
		// Jump: at Ready it tries to switch to another target, records the jump from the current
		// position to that target, and drops player targeting. The landing trigger deals 3.5× with
		// knockdown within 110.
		case 64:
			if (evt.tag.Contains("Ready"))
			{
				if (m_target != null)
				{
					GClient playerobj = m_target.GetComponent<GClient>();
					GameObject ga = find_att_target_random("Army", playerobj.m_idnr);
					if (ga != null)
					{
						set_target(ga);
					}
				}
				m_non_targeted = true;
				m_timer_jumpmove = 0.01f;
				m_timer_idle = 5f;
				m_jumpmove0.Set(transform.position.x, transform.position.y);
				m_jumpmove1.Set(m_target.transform.position.x, m_target.transform.position.y);
				foreach(GameObject ga in GClient.m_armies)
				{
					GPlayer player = ga.GetComponent<GPlayer>();
					if (player.m_target == this.gameObject)
					{
						player.set_anim(State.Idle, "idle");
						player.set_target(null);
						player.m_timer_idle = -1f;
					}
				}
			}
			else
			{
				m_runs.play_wave(6);
				m_runs.set_camera_shake(0);
				foreach(GameObject ga in GClient.m_armies)
				{
					float dist = define.Instance.get_distance(this.gameObject, ga);
					if (dist < 110.0f)
					{
						GClient attobj = ga.GetComponent<GClient>();
						attobj.set_damage(this, (int)(m_atk * 3.5f));
						attobj.addFlag(GObject.EF_KNOCKDOWN);
						attobj.set_blow_velocity(ga.transform.position.x > transform.position.x ? 1.0f : -1.0f, 0.0f, 2f, 0.8f);
						GameRuns.create_body_effect(ga, "prefabs/shockwave", 0, 0, -0.1f);
					}
				}
			}
			break;
		// Paralysis for 5 s (8 s on hard) on army members within 120, with a 1-point hit.
		case 65:
			foreach(GameObject ga in GClient.m_armies)
			{
				float dist = define.Instance.get_distance(ga.transform.position.x, ga.transform.position.y,
				                                          transform.position.x, transform.position.y);
				if (dist < 120.0f)
				{
					GClient attobj = ga.GetComponent<GClient>();
					attobj.addFlag(GObject.EF_PALSY);
					attobj.set_damage(this, 1);
					attobj.m_statustime = (define._hard == 0) ? 5f : 8f;
					GameRuns.create_body_effect(ga, "prefabs/murderous", 0, 10f, -1f);
				}
			}
			break;
		case 111:
			string[] prefabs = new string[5]{"prefabs/antimagic", "prefabs/antiphysic", "prefabs/antinear", "prefabs/antifar", "prefabs/antiheal"};
			// rnd is added to AntiMagic, so the enum order AntiMagic..AntiHeal must match the
			// order of this prefab array.
			int rnd = UnityEngine.Random.Range(0,5);
			foreach(GameObject ga in GClient.m_armies)
			{
				GPlayer player = ga.GetComponent<GPlayer>();
				player.create_skillevent(GTimeEvent.EType.AntiMagic + rnd, 10.0f, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.0f);
			}
			GameRuns.create_body_effect(this.gameObject, prefabs[rnd], 0, 0, -0.1f);
			break;
		case 45:
			string[] prefabs2 = new string[2]{"prefabs/antiphysic", "prefabs/antinear"};
			int rnd2 = UnityEngine.Random.Range(0,2);
			foreach(GameObject ga in GClient.m_armies)
			{
				GPlayer player = ga.GetComponent<GPlayer>();
				player.create_skillevent((rnd2==0) ? GTimeEvent.EType.AntiPhysicAtk : GTimeEvent.EType.AntiNearAtk, 10.0f, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.0f);
			}
			GameRuns.create_body_effect(this.gameObject, prefabs2[rnd2], 0, 0, -0.1f);
			break;
		case 114:
			string[] prefabs3 = new string[2]{"prefabs/antiphysic", "prefabs/antimagic"};
			int rnd3 = UnityEngine.Random.Range(0,2);
			foreach(GameObject ga in GClient.m_armies)
			{
				GPlayer player = ga.GetComponent<GPlayer>();
				player.create_skillevent((rnd3==0) ? GTimeEvent.EType.AntiPhysicAtk : GTimeEvent.EType.AntiMagic, 10.0f, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.0f);
			}
			GameRuns.create_body_effect(this.gameObject, prefabs3[rnd3], 0, 0, -0.1f);
			break;
		}
	}

	public override void EndAttack()
	{
		if (m_changestate != State.Attack || m_chp <= 0) return;
		set_anim(State.Idle, "idle");
		GameObject attobj = find_att_target_aggle();
		if (attobj != null)
		{
			set_target(attobj);
		}
	}

	/// <summary>
	/// Clears the untargetable flag set by the Ready phases.
	/// </summary>
	public override void EndSkill()
	{
		set_anim(State.Idle, "idle");
		m_timer_idle = 0f;
		m_non_targeted = false;
	}

	public override void EndDied()
	{
		set_blow_velocity(0,0,0,0);
		// Starts the 2-second fade that Update counts down.
		m_timer_died = 2.0f;
        m_runs.set_mobregen_clear();
    }

	public override void EndDown()
	{
		set_blow_velocity(0,0,0,0);
		set_anim(State.Idle, "idle");
	}

	public override void EndDamage()
	{
		if (m_changestate != State.Damage || m_chp <= 0) return;
		set_anim(State.Idle, "idle");
	}

	public override void PlaySound(string strTag)
	{
		// The sound id is read from the tag using the "PlaySound_" prefix.
		int sno = define.Instance.GetIndexFromString(strTag, "PlaySound_");
		m_runs.play_wave(sno);
	}
	
	public void CamShake(string strTag)
	{
		int camType = define.Instance.GetIndexFromString(strTag, "CamShake");
		m_runs.set_camera_shake(camType);
	}
}

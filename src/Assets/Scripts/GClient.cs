/*
 * Base for the combat units of both sides. It keeps each unit's state and animation, picks targets
 * from hate points and distance, draws the health bar and warp gauge, and tracks timed skill
 * effects. set_anim only records a requested state and clip name in m_changestate and m_aniname.
 * draw, called each frame, plays that clip once it differs from m_state. The static m_armies and
 * m_mobs arrays are shared by every unit and are scanned for targeting and for clearing targets on
 * death. create sets up the GameBasic reference, shadow and health bar, which set_died later uses
 * without null checks.
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class GClient: GObject
{
	public static float PSY = 40;
	public enum Side
    {
		Army = 0,
        Enemy,
    }
    public class AType { public const int Shield = 8; }
    /// <summary>
    /// The order of these values matters because the code compares them by number. States up to
    /// Damage count as valid targets, Down and later stop set_died, Skill0 to Skill6 are the skill
    /// states, and Skill0 or later doubles the hate points an attack gives.
    /// </summary>
    public enum State : int
    {
		None = 0,
        Idle,
        Move,
        Warp,
        Attack,
        Damage,
        Down,
        Died,
        Skill0,
        Skill1,
        Skill2,
        Skill3,
        Skill4,
        Skill5,
        Skill6,
        Victory,
        Appear,
    }
    
    /* 
     * Public Member Variables
     */
    public static GameObject[] m_armies;
    /// <summary>
    /// Shared by all units. find_att_target_random("Army") and find_army read m_armies, find_enemy
    /// reads m_mobs, and an Army-tagged unit measures distance to m_mobs, so each array serves as
    /// the other side's opponent list.
    /// </summary>
    public static GameObject[] m_mobs;
    public static float m_goldbuff;
    public static float m_catnipbuff;
    public Side m_side;
    public GameObject m_target;
    public GameBasic m_runs;
    public int m_target_backup;
    /// <summary>
    /// m_changestate is the state most recently requested through set_anim; m_state is the one draw
    /// has already played, and a mismatch triggers the clip switch.
    /// </summary>
    public State m_state;
    public State m_changestate;
    /// <summary>
    /// Used in two roles: as attacker, this value (doubled in skill states) is added to the
    /// victim's m_agglepoint; as victim, zero makes check_aggle ignore incoming hits.
    /// </summary>
    public int m_aggle;
    public float m_statustime;
	public float m_timer_idle;
	public float m_maxtime_idle;

    public bool m_non_targeted;
    public float m_non_targetchange;

    /// <summary>
    /// Indexed by the attacker's m_idnr. find_att_target_aggle scans indexes 0 to 3, so the array
    /// needs at least four entries.
    /// </summary>
    public int[] m_agglepoint;
    public int m_aimode;
    public bool m_badstatus;
    /*
     * Protected Member Variable
     */
    protected Vector2 m_destination = new Vector2(0, 0);
    protected Vector2 m_source = new Vector2(0, 0);
    protected Vector2 m_turnning = new Vector2(0, 0);
    protected Vector3 m_attposition = new Vector3(0, 0, 0);
	protected Color m_clr = new Color(1,1,1,1);
	protected Color m_originclr = new Color(1,1,1,1);
	protected string m_aniname = string.Empty;
	protected string m_blendname = string.Empty;
	protected string m_blendnamecopy = string.Empty;
	protected float m_timer_move = 0.0f;
	public GameObject m_shadow;
    protected float m_shadowsize = 1;
	protected int m_hitpoint;
    /// <summary>
    /// Saved per-clip speeds used to resume after set_anim_pause; with 20 slots, the animation must
    /// have at most 20 clips.
    /// </summary>
    protected float[] m_anispeed = new float[20]; 

    /// <summary>
    /// Scratch list refilled by each find_att_target_random call.
    /// </summary>
    protected List<GameObject> m_atts = new List<GameObject>(); 

    /// <summary>
    /// Seconds the health bar stays visible; draw counts it down and hides the bar at zero.
    /// </summary>
    protected float m_hpgage_timer = 0;
    protected float m_timer_died = 0.0f;
    protected float m_timer_recovery = 0.0f;
    protected GameObject m_healthBar;
    protected GameObject m_warpgauge;
    protected float m_healthyp = 0;
    protected bool m_anipause = false;

    /// <summary>
    /// Time left before a blended clip is stopped; draw sets it to 1 when a blend starts.
    /// </summary>
    protected float m_timer_blendanim = 0.0f;

    protected List<GTimeEvent> m_skillevents = new List<GTimeEvent>();
    public  float m_timer_warp = 0;
    /*
     * Virtual Functions
	 */
	public abstract void set_target(GameObject target);
	public abstract void set_damage(GClient att, int point);
	public abstract void set_healpoint(int point);
    /* 
     * Event Functions
     */
	public abstract void StartAttack(int type, SmoothMoves.UserTriggerEvent evt);
    public abstract void StartSkill(int type, SmoothMoves.UserTriggerEvent evt);
	public abstract void EndAttack();
	public abstract void EndSkill();
	public abstract void EndDied();
	public abstract void EndDamage();
	public abstract void EndDown();
    public abstract void PlaySound(string strTag);

    /*
	 * Protected Member Functions
	 */
	protected void create() 
	{
        // isFirst is taken before the shadow is created, so the shadow size and bar offset setup
        // below runs only on the first create call for this object, while the flags and bar reset
        // run on every call.
        m_anipause = false;
        m_hitpoint = 0;
        bool isFirst = m_shadow == null;
        if (m_runs == null)
        {
            m_runs = GameObject.FindWithTag("GameState").GetComponent<GameBasic>();
        }
        if (m_shadow == null)
        {
            m_shadow = (Instantiate(Resources.Load<GameObject>("prefabs/shadow")) as GameObject);
        }
        if (m_healthBar == null)
        {
            m_healthBar = (Instantiate(Resources.Load<GameObject>("prefabs/healthBar")) as GameObject);
        }
        
       
        define.Instance.setPosition(m_shadow.transform, transform.position.x, transform.position.y, transform.position.z);

        m_shadow.SetActive(true);
        m_healthBar.SetActive(false);
        
		m_target_backup = -1;

        if (isFirst)
        {
            // Bar height is the distance from the unit's position up to its head bone plus 100;
            // for example, a head 80 units up gives 180.
            m_healthyp = Mathf.Abs(transform.position.y - m_anim.GetBoneTransform("head").position.y) + 100;

            if (m_side == Side.Enemy)
            {
                if (m_kind >= 23)
                {
                    m_shadowsize = 1.3f;
                    m_healthyp += 20;
                }
                else if (m_kind == 3 ||m_kind == 11 || m_kind == 20 || m_kind == 21 || m_kind ==22)
                {
                    m_shadowsize = 1.5f;
                }
            }
        }
        // Army units always use a fixed 150 offset, overriding the head-based value on every call.
        if (m_side == Side.Army)
        {
            m_healthyp = 150;
        }

        GProgressBar slider = m_healthBar.GetComponent<GProgressBar>();
        slider.ResetToStart();
	}
	public void set_anim(State state, string anim) 
    {
        // A repeat request for the pending state is ignored, so its clip name isn't replaced until
        // a different state arrives.
        if (state == m_changestate)
        {
            return;
        }
        if (m_side == Side.Enemy)
        {
            // For enemy kind 17 in aimode 0, only Move and Died are accepted, and their clip names
            // get "1" appended, so "move" becomes "move1".
            if (m_kind == 17 && m_aimode == 0)
            {
                if (state != State.Move && state != State.Died)
                {
                    return;
                }
                if ((int)state <= (int)State.Died)
                {
                    anim += "1";
                }
            }
            else if (m_kind == 18)
            {
                // Enemy kind 18 accepts only the idle, die and damage clip names, whatever the
                // state.
                if (anim != "idle" && anim != "die" && anim != "damage")
                {
                    return;
                }
            }
        }
		m_changestate = state;
        m_aniname = anim;
        // Entering any of the seven skill states plays a wave sound for enemy kinds 20 and 21.
        if (state >= State.Skill0 && state <= State.Skill6)
        {
            if (m_side == Side.Enemy && m_kind == 20)
            {
                m_runs.play_wave(41);
            }
            else if (m_side == Side.Enemy && m_kind == 21)
            {
                m_runs.play_wave(42);
            }
        }
	}
	public bool is_inbattle_area() 
    {
		// Rect.Contains on a Vector3 checks only x and y, so depth does not matter.
		if (GameRuns.m_battlefield.Contains(transform.position))
        {
            return true;
        }
        return false;
	}
    
    protected void draw() 
    {
        // A zero frame time (game paused) skips the whole update, including any pending state
        // switch.
        if (Time.deltaTime == 0) return;

		// All clips are stopped before the pending clip plays, so nothing from the old state keeps
		// running.
		if (m_state != m_changestate) 
        {
			m_state = m_changestate;
			m_anim.Stop();
			m_anim.Play(m_aniname);
		}

        // A blend request is used once and then cleared. Names of one character or less are
        // ignored, and the two special enemy cases drop the request without blending.
        if (m_blendname.Length > 1)
        {
            if (m_side == Side.Enemy && m_kind == 17 && m_aimode == 0)
            {
            }
            else if (m_side == Side.Enemy && m_kind == 18)
            {
            }
            else
            {
                m_anim.Blend(m_blendname);
                m_blendnamecopy = m_blendname;
                m_timer_blendanim = 1;
            }
            m_blendname = string.Empty;
        }
        // The blended clip is stopped one second later, unless the unit is in Damage at that
        // moment, in which case it is left running.
        if (m_timer_blendanim > 0)
        {
            m_timer_blendanim -= Time.deltaTime;
            if (m_timer_blendanim <= 0)
            {
                m_timer_blendanim = 0;
                if (m_changestate != State.Damage)
                {
                    m_anim.Stop(m_blendnamecopy);
                }
            }
        }
        // The selected hero resets the timer every frame, so its bar never hides while it is
        // selected.
        if (GPlayer.m_selecthero == gameObject)
        {
            m_hpgage_timer = 1;
        }

        // The bar shows only while the timer runs and the unit has health left. Progress is
        // current over max health, so 30 of 120 gives 0.25.
        if (m_hpgage_timer > 0 && m_chp > 0)
        {
            if (m_healthBar != null)
            {
                m_hpgage_timer -= Time.smoothDeltaTime;
                if (m_hpgage_timer <= 0)
                {
                    m_hpgage_timer = 0;
                }
                else
                {
                    if (m_healthBar.activeSelf == false)
                    {
                        m_healthBar.SetActive(true);
                    }

                    // The warp gauge is turned on only while the warp timer is still below
                    // GPlayer.WARPTIME.
                    if (m_warpgauge != null && m_warpgauge.activeSelf == false && m_timer_warp < GPlayer.WARPTIME)
                    {
                        m_warpgauge.SetActive(true);
                    }
                    GProgressBar slider = m_healthBar.GetComponent<GProgressBar>();
                    slider.Progress = (float)(m_chp) / (float)m_mhp;
                    
                    if (m_warpgauge != null)
                    {
                        GProgressBar warpslider = m_warpgauge.GetComponent<GProgressBar>();
                        warpslider.Progress = m_timer_warp / GPlayer.WARPTIME;
                    }

                }
                
                
                // Both bars are repositioned only when the animation has a head bone. The warp
                // gauge sits 66 to the right and 5 above the health bar. This still runs on the
                // frame the timer reaches zero; hiding happens the next frame.
                Transform t = m_anim.GetBoneTransform("head");
                if (t != null)
                {
                    define.Instance.setPosition(m_healthBar.transform, transform.position.x, transform.position.y + m_healthyp, transform.position.z - 0.1f);
                    if (m_warpgauge != null)
                    {
                        define.Instance.setPosition(m_warpgauge.transform, transform.position.x + 66, transform.position.y + m_healthyp + 5, transform.position.z + 0.1f);
                    }
                }

            }
        }
        else
        {
            // The timer has expired or the unit has no health, so both bars are hidden.
            if (m_healthBar != null)
            {
                if (m_healthBar.activeSelf)
                {
                    m_healthBar.SetActive(false);
                }

                if (m_warpgauge != null && m_warpgauge.activeSelf)
                {
                    m_warpgauge.SetActive(false);
                }

            }
        }
    }
    /*
	 * Public Member Functions
	 */
    public void set_move(Vector3 dest)
    {
        set_anim(State.Move, "move");

        // Velocity becomes the unit direction in the x-y plane from the current position to dest.
        // If dest equals the current position, Vector3.Normalize yields a zero vector.
        m_destination.Set(dest.x, dest.y);
        m_velocity.x = dest.x - transform.position.x;
        m_velocity.y = dest.y - transform.position.y;
        m_velocity.z = 0;
        m_velocity.Normalize();

        if (m_target != null)
        {
            m_timer_idle = 0.6f;
        }
    }
    public void check_aggle(GClient source)
    {
        // Hits are ignored when this unit gives no hate or its m_atype is 1 or 7.
        if (m_aggle == 0 || m_atype == 1 || m_atype == 7) return;
        
        if (m_target == null)
        {
            set_target(source.gameObject);
            return;
        }
        // The unit switches targets only when the source has strictly more hate points than the
        // current target; on a tie it keeps the current target.
        GClient source_data = source.GetComponent<GClient>();
        GClient target_data = m_target.GetComponent<GClient>();
        if (m_agglepoint[source_data.m_idnr] > m_agglepoint[target_data.m_idnr])
        {
            set_target(source.gameObject);
        }
        
    }
    public GTimeEvent find_skillevent(GTimeEvent.EType type)
    {
        // Returns the first event of the type in list order, or null if there is none.
        foreach (GTimeEvent eve in m_skillevents)
        {
            if (eve.type == type) 
                return eve;
        }
        return null;
    }
    public GTimeEvent create_skillevent(GTimeEvent.EType type, float maxtime, Color clr, float power,int source = 0)
    {
        // Existing events of the same type are not removed; their time drops to 0.02, so they end
        // almost at once. Until then, find_skillevent returns the older entry first.
        foreach (GTimeEvent eve in m_skillevents)
        {
            if (eve.type == type)
            {
                eve.time = 0.02f;
            }
        }
        GTimeEvent evt = new GTimeEvent();
        
        evt.type = type;
        evt.time = maxtime;
        evt.clr = clr;
        evt.source = source;
        evt.power = power;
        m_skillevents.Add(evt);
        
        return evt;
    }
    public GameObject find_att_target_aggle()
    {
        // Without a current target, a random living Army unit is chosen instead.
        if (m_target == null) return find_att_target_random("Army");
        // Picks the index 0 to 3 with the most hate points; ties go to the lower index, and all
        // zeros pick index 0.
        int maxidnr = 0;
        for (int i = 1; i < 4; i++)
        {
            if (m_agglepoint[i] > m_agglepoint[maxidnr])
            {
                maxidnr = i;
            }
        }
        // If the top-hate unit is dead, its points are reset to zero and null is returned, so the
        // next call picks another index. Null is also returned when no Army unit has that index.
        foreach (GameObject target in m_armies)
        {
            GClient target_data = target.GetComponent<GClient>();
            if (target_data.m_idnr == maxidnr)
            {
                if (target_data.m_chp > 0)
                    return target_data.gameObject;
                else
                {
                    m_agglepoint[maxidnr] = 0;
                    break;
                }
            }
        }
        return null;
    }
	public GameObject find_att_target_random(string strTag, int exeption_idnr = -1)
    {
		m_atts.Clear();
        // Any tag other than "Army" searches m_mobs.
        GameObject[] groups = strTag == "Army" ? m_armies : m_mobs;
		foreach (GameObject target in groups)
        {
            GClient target_data = target.GetComponent<GClient>();
            if (exeption_idnr > -1)
            {
                if (target_data.m_idnr == exeption_idnr)
                    continue;
            }
            // Units with m_atype 5 skip targets closer than 60. Otherwise, enemy kinds 10 and 13
            // skip targets whose m_atype is 0.
            if (m_atype == 5)
            {
                float dist = define.Instance.get_distance(target, gameObject);

                if(dist < 60)
                    continue;
            }
            else
            {
                if (m_side == Side.Enemy)
                {
                    if ((m_kind == 10 || m_kind == 13) && target_data.m_atype == 0)
                        continue;
                }
            }
            // A candidate must be alive and in a state up to Damage, so downed, dying or skilling
            // units are left out.
            if (target_data.m_chp > 0 && (int)target_data.m_state <= (int)State.Damage)
            {
                m_atts.Add(target);
            }
		}
        if (m_atts.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so every candidate index is
            // reachable.
            return m_atts[Random.Range(0, m_atts.Count)];
         }
        // If no unit qualifies, the first group member is returned even if it is dead or excluded.
        if (groups.Length > 0)
        {
            return groups[0];
        }
        
        return null;
	}
    public bool is_frontage(GameObject target, float range)
    {

        if (target == null)
            return false;

        // With a negative x scale, only targets at or to the right count; otherwise, only targets
        // at or to the left count.
        if (transform.localScale.x < 0)
        {
            if (target.transform.position.x < transform.position.x)
            {
                return false;
            }
        }
        else
        {
            if (target.transform.position.x > transform.position.x)
            {
                return false;
            }
        }
        

        float distx = Mathf.Abs(target.transform.position.x - transform.position.x);
        float disty = Mathf.Abs(target.transform.position.y - transform.position.y);
        // The target must also be within range horizontally and 60 vertically. With range 100, a
        // target 80 across and 30 up passes.
        if (disty > 60 || distx > range)
        {
            return false;
        }
        return true;
    }
    public void set_destination(float x, float y)
    {
        m_destination.Set(x, y);
    }
    public void set_attposition(float x, float y) 
    {
        m_attposition.x = x;
        m_attposition.y = y;
        // Only enemy positions are clamped into the battlefield, 2 units inside the edge it
        // crossed. For a field starting at x 0, x -50 becomes 2. Army positions stay unclamped.
        Rect r = GameRuns.m_battlefield;
        if (m_side == Side.Enemy)
        {
            if (GameRuns.m_battlefield.Contains(m_attposition) == false)
            {
                if (m_attposition.x < r.x)
                {
                    m_attposition.x = r.x + 2;
                }
                if (m_attposition.y < r.y)
                {
                    m_attposition.y = r.y + 2;
                }
                if (m_attposition.x > r.xMax)
                {
                    m_attposition.x = r.xMax - 2;
                }
                if (m_attposition.y > r.yMax)
                {
                    m_attposition.y = r.yMax - 2;
                }
            }
        }
    }
    public void find_normal_attposition() 
    {
        if (m_target == null) return;

        // The unit stands 95 away on the side of the target it is already on; at x 500 with the
        // target at 400, it aims for 495.
        if (transform.position.x > m_target.transform.position.x)
        {
            set_attposition(m_target.transform.position.x + 95, m_target.transform.position.y);
        }
        else
        {
            set_attposition(m_target.transform.position.x - 95, m_target.transform.position.y);
        }
    }
	public GClient find_object_from_dist(bool isfarAway = true)
	{
		float dist = isfarAway ? 0 : 10000;
		GameObject obj = null;
        // An Army-tagged unit searches m_mobs, and any other tag searches m_armies. Dead units are
        // included, and the first entry is always taken as a starting candidate.
        GameObject[] items = tag == "Army" ? m_mobs : m_armies;
		foreach (GameObject target in items) 
		{
            float current = define.Instance.get_distance(this.gameObject, target);
			if (isfarAway)
			{
                if (obj == null || current > dist)
				{
					obj = target;
					dist = current;
				}
			}
			else 
			{
                if (obj == null || current < dist)
				{
					obj = target;
					dist = current;
				}
			}
		}
        if (obj != null)
            return obj.GetComponent<GClient>();

		return null;
	}
    protected void set_died()
    {
        // Any state ordered at or after Down returns early, which includes Died, so a second call
        // does nothing.
        if (m_state >= State.Down)
        {
            return;
        }
        set_anim(State.Died, "die");
        if (m_side == Side.Army)
        {
            m_runs.play_wave(33);
        }
        else
        {
            // The death wave is 34 plus the entry for m_kind. The table has 30 entries, so m_kind
            // must lie within 0 to 29 here.
            int[] table = { 
                              1, 1,            0,
                              2, 1, 1,         1, 0,
                              1, 1,            0,
                              2, 1, 1,         1,
                              1, 1, 3,         1,
                              3, 4, 5,         2,
                              2, 2, 2, 2, 3,  3,  1 
                          };
            m_runs.play_wave(34 + table[m_kind]);
        }
        // Each Army unit clears its target only if that target is this unit, through
        // set_targetcancel.
        foreach (GameObject obj in m_armies)
        {
            GClient data = obj.GetComponent<GClient>();
            if (data.m_target != null)
            {
                data.set_targetcancel(gameObject);
            }
        }
       
        foreach (GameObject obj in m_mobs)
        {
            GClient data = obj.GetComponent<GClient>();
            if (data.m_target != null && data.m_target == gameObject)
            {
                data.set_target(null);
            }
        }
        

        // Resets both the live clip speeds and the saved copies to 1, so a later resume cannot
        // bring back a slowed or paused speed.
        int max = m_anim.GetClipCount();
        for (int i = 0; i < max; i++)
        {
            m_anispeed[i] = m_anim[i].speed = 1;
        }
        m_skillevents.Clear();
        m_target = null;
        m_target_backup = -1;
        m_flag = 0;
        m_hpgage_timer = 0;
        
        m_shadow.SetActive(false);
        m_healthBar.SetActive(false);
        if (m_warpgauge != null)
        {
            m_warpgauge.SetActive(false);
        }
    }
	public void set_targetcancel(GameObject obj) {
		// A null argument clears the target unconditionally.
		if (obj == null || obj == m_target) {
			m_target = null;
		}
	}
	public void set_anim_pause(bool pause) 
    {
        // Repeating the current pause value is ignored, so the saved speeds are not overwritten
        // with the zeros set by the first pause.
        if (m_anipause == pause) return;
        // While m_badstatus is set, both pausing and resuming are refused.
        if (m_badstatus) return;
        m_anipause = pause;
        int max = m_anim.GetClipCount();
        for (int i = 0; i < max; i++)
        {
            if (pause)
            {
                m_anispeed[i] = m_anim[i].speed;
                m_anim[i].speed = 0;
            }
            else
            {
                m_anim[i].speed = m_anispeed[i];
            }
        }
	}
    public void set_anim_speed(float speed)
    {
        GTimeEvent eventIce = find_skillevent(GTimeEvent.EType.IceFreeze);
        GTimeEvent eventPalsy = find_skillevent(GTimeEvent.EType.Palsy);
        // While IceFreeze or Palsy is active, a request for normal speed 1.0 is ignored so the
        // slowdown stays. Any other speed still applies and is saved for resume.
        if (eventIce != null || eventPalsy != null)
        {
            if (speed == 1.0f)
            {
                return;
            }
        }
		int max = m_anim.GetClipCount();
        for (int i = 0; i < max; i++)
        {
			m_anispeed[i] = speed;
			m_anim[i].speed = speed;
		}
    }
    public void set_anim_speed(string anim, float speed)
    {
        int max = m_anim.GetClipCount();
        for (int i = 0; i < max; i++)
        {
            // Only the first clip with a matching name changes, and its saved speed is updated
            // too.
            if (m_anim[i].name == anim)
            {
                m_anim[i].speed = speed;
                m_anispeed[i] = speed;
                break;
            }
        }
    }
	public void set_color(float r, float g, float b, float a) 
    {
		// All-ones input restores the original RGB. Otherwise each channel is darkened from the
		// original by the input's distance from 1 and clamped at 0, so an original 0.8 with input
		// 0.5 gives 0.3. Alpha is used as given.
		if (r == 1 && g == 1 && b == 1 && a == 1)
        {
            r = m_originclr.r;
            g = m_originclr.g;
            b = m_originclr.b;
            
		}
        else
        {
			r = m_originclr.r - (1 - r);
			if (r < 0)
            {
                r = 0;
            }
			g = m_originclr.g - (1 - g);
			if (g<0)
            {
                g = 0;
            }
			b = m_originclr.b - (1 - b);
			if (b<0)
            {
                b = 0;
            }
		}
		m_clr.r = r;
		m_clr.g = g;
		m_clr.b = b;
		m_clr.a = a;
	}

    public static GClient find_enemy(int idnr)
    {
        // Linear search by m_idnr; returns null when no enemy matches.
        foreach (GameObject target in m_mobs)
        {
            GClient target_data = target.GetComponent<GClient>();
            if (target_data.m_idnr == idnr)
            {
                return target_data;
            }

        }
        return null;
    }
	public static GPlayer find_army(int idnr) 
    {
        foreach (GameObject target in m_armies)
		{
			// Reads the GPlayer component, so this returns null when no army unit has the index.
			GPlayer target_data = target.GetComponent<GPlayer>();
			if (target_data.m_idnr == idnr)
			{
				return target_data;
			}

		}
		return null;
	}
    protected void add_agglepoint(GClient att) 
    {
        // Attacks made in any state from Skill0 on add double hate, so an m_aggle of 5 adds 10.
        int point = att.m_state >= State.Skill0 ? att.m_aggle * 2 : att.m_aggle;
		m_agglepoint[att.m_idnr] += point;
        // The unit re-picks its target by hate only while moving; in other states the points just
        // build up.
        if (m_state == State.Move)
        {
            GameObject ret = find_att_target_aggle();
            if (ret != m_target )
            {
                set_target(ret);
            }
        }
	}
}

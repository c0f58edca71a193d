/*
 * Runs one army-side hero unit in battle. create_army builds its stats, active skills and passive
 * skill ids from saved items and skill levels, and Update then moves timers, queued damage and
 * heals, timed skill events and the Idle/Move/Died states forward on each running frame. Damage
 * comes in two steps: set_damage applies dodges and shield cuts and stores m_hitpoint, and the
 * next Update passes that to calc_hppoint, which subtracts defense and picks the hit reaction.
 * Animation user triggers reach StartAttack, StartSkill and the End handlers through
 * userTriggerEvent, which act on other units through the shared static lists m_mobs and m_armies.
 * Statics such as m_uimode, m_chivalry, m_selecthero and GameRuns.m_timer_skillrunning are shared
 * by every instance and gate what Update does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

/// <summary>
/// Hero behaviour built on GClient; each instance is one unit on the Army side.
/// </summary>
public class GPlayer : GClient {

	/// <summary>
	/// When true the hero is only displayed: initialize skips create(), OnGUI draws nothing, Update
	/// returns at once and create_army records no passive skills.
	/// </summary>
	public static bool m_uimode;
    /// <summary>
    /// Hero that can absorb near-fatal hits: set_damage sends a hit to it when the hit would leave
    /// the victim at or below 10% of max HP and this hero still has more than 30% of its own max.
    /// </summary>
    public static GPlayer m_chivalry;
    /// <summary>
    /// Seconds the warp gauge takes to refill; update_timer counts m_timer_warp up to this cap and
    /// set_warp resets it to 0.
    /// </summary>
    public static float WARPTIME = 3f;
    /// <summary>
    /// While GameRuns.m_timer_skillrunning is positive, only the hero whose GameObject equals this
    /// keeps running Update past the knockback step.
    /// </summary>
    public static GameObject m_selecthero;

	/// <summary>
	/// Three active skill slots, filled in create_army from skill entries of kind 0; the index
	/// lines up with m_timer_skill, m_sign_skill and StartSkill's type argument.
	/// </summary>
	public aSkill[] m_activeskill = new aSkill[3];
	/// <summary>
	/// Cooldown progress per slot; it starts at the full cooldown so every skill is ready at spawn,
	/// and update_timer caps it at cooltime.
	/// </summary>
	public float[] m_timer_skill = new float[3];
    /// <summary>
    /// Becomes 1 on the frame the cooldown passes 0.05 s before ready and returns to 0 once the
    /// cooldown completes.
    /// </summary>
    public int[] m_sign_skill = new int[3];
    /// <summary>
    /// One-based slot of a queued skill; set_attack uses value minus one and clears it, and
    /// EndSkill and EndDied also reset it. 0 means nothing is queued.
    /// </summary>
    public int m_haveto_skill;
	/// <summary>
	/// Ids of learned passive skills numbered 70 or higher, searched by find_passiveskill; unused
	/// slots stay 0.
	/// </summary>
	public int[] m_passiveskill = new int[4];
	/// <summary>
	/// Freezes the equipment look: change_equip returns early and create_army skips
	/// RestoreTextures.
	/// </summary>
	public bool m_disable_changeequip = false;

	/// <summary>
	/// Time left during which update_pushing shoves this hero and its target; skill 9's non-final
	/// hits set it to 0.1 s.
	/// </summary>
	private float m_timer_pushing = 0f;
	/// <summary>
	/// Skill idx last run by StartSkill, read later by active_skill_afterEffect.
	/// </summary>
	private int m_skillindex = 0;
    /// <summary>
    /// Fraction of max HP healed every 5 s in update_timer, summed from item option type 3.
    /// </summary>
    private float m_autoheal_factor = 0f;
    /// <summary>
    /// Set by an accessory with specialid 3; calc_hppoint uses it once to revive the hero instead
    /// of letting it die.
    /// </summary>
    private bool m_revival_factor = false;

	/// <summary>
	/// Caches the BoneAnimation and registers userTriggerEvent so clip triggers drive attacks,
	/// skills and state ends.
	/// </summary>
	void Awake () {
		m_anim = GetComponent<BoneAnimation> ();
		m_anim.updateColors = true;
		m_anim.RegisterUserTriggerDelegate (userTriggerEvent);
	}

	// Use this for initialization
	void Start () {

    }
	
	/// <summary>
	/// Outside UI mode, runs create(), makes the mesh opaque and, with the Warp passive, spawns a
	/// hidden warp gauge with a full warp timer. In all modes it then records each clip's current
	/// speed in m_anispeed.
	/// </summary>
	public void initialize()
    {
        if (!m_uimode) {
			create ();

            m_clr.a = 1f;
			m_anim.SetMeshColor(m_clr);

            // The gauge only appears if m_passiveskill already holds the Warp id, which
            // create_army fills.
            if (find_passiveskill((int)PassiveSkill.Warp)) {
                m_warpgauge = Instantiate(Resources.Load("prefabs/warpgauge")) as GameObject;
                m_warpgauge.gameObject.SetActive(false);

                GProgressBar pg = m_warpgauge.GetComponent<GProgressBar>();
                pg.ResetToStart();

                m_timer_warp = WARPTIME;
            }
		}

		for(int i=0; i < m_anim.GetClipCount(); i++){
			m_anispeed[i] = m_anim[i].speed;
		}
	}

	/// <summary>
	/// Returns the attack value. With a skill, m_atk is raised by skill.get_point() times itself:
	/// 100 atk with point 1.5 gives 250. Without a skill, song and PotenPower events add their
	/// power, and one of several chance-based passives may double the result or, against a non-hero
	/// target, set it to twice that target's max HP. Passive 85 or 105 then adds 10% or 15% in both
	/// paths.
	/// </summary>
	public int get_atk(aSkill skill = null)
    {
		int result = m_atk;

        if (skill != null) {
            result += (int)(result * skill.get_point());
        }
        else {
            // Each event adds to the running total, so they compound: 100 with powers 0.2 then 0.3
            // gives 120, then 156.
            GTimeEvent evt = find_skillevent(GTimeEvent.EType.SongOfWarrior);
            if (evt != null)
                result += (int)(result * evt.power);

            evt = find_skillevent(GTimeEvent.EType.PotenPower);
            if (evt != null)
                result += (int)(result * evt.power);

            //special
            if (find_passiveskill(73) && Random.Range(0, 100) < 7)
            {
                // The passives form one else-if chain: a passive that is missing or loses its roll
                // falls through to the next, and at most one of them applies.
                result *= 2;
            }
            else if (find_passiveskill(93) && Random.Range(0, 100) < 7)
            {
                result *= 2;
            }
            else if (find_passiveskill(94) && Random.Range(0, 100) < 4)
            {
                // The HP-based result applies only when tg.m_hero is 0, but the death effect plays
                // on the target either way.
                if (m_target != null)
                {
                    GClient tg = m_target.GetComponent<GClient>();
                    if (tg.m_hero == 0) result = tg.m_mhp * 2;

                    GameRuns.create_body_effect(tg.gameObject, "prefabs/death", 0f, 0f, -0.1f);
                }
            }
            else if (find_passiveskill(108) && Random.Range(0, 100) < 5)
            {
                if (m_target != null)
                {
                    GClient tg = m_target.GetComponent<GClient>();
                    if (tg.m_hero == 0) result = tg.m_mhp * 2;

                    GameRuns.create_body_effect(tg.gameObject, "prefabs/death", 0f, 0f, -0.1f);
                }
            }
        }

        // Applied last, to skill and normal attacks alike; when both are held, 85 wins over 105.
        if (find_passiveskill(85))
            result += (int)(result * 0.1f);
        else if (find_passiveskill(105))
            result += (int)(result * 0.15f);

		return result;
	}

	public int get_def(){
		return m_def;
	}

	/// <summary>
	/// Swaps the item's sprite in Hero00atlas from the old image to the new one. weapon06 also
	/// swaps a second sprite with the suffix _0. weapon05 also swaps a fixed weapon05_11 sprite for
	/// one numbered from the new image.
	/// </summary>
	public void change_equip(aItem ifrom, aItem ito)
    {
		if (m_disable_changeequip)
			return;

		m_anim.SwapTexture("Hero00atlas", ifrom.image ,"Hero00atlas", ito.image);
									   
		if(ifrom.image.Contains("weapon06")){
			m_anim.SwapTexture("Hero00atlas", ifrom.image + "_0" ,"Hero00atlas", ito.image + "_0");
		}
		else if(ifrom.image.Contains("weapon05")){
			// Takes the new image's last two characters as a number and adds 11: an image ending
			// in 03 selects weapon05_14. int.Parse throws if those characters are not digits.
			int fidx = int.Parse(ito.image.Substring(ito.image.Length-2,2)) + 11;
			m_anim.SwapTexture("Hero00atlas", "weapon05_11" ,"Hero00atlas", string.Format("weapon05_{0:00}",fidx));
		}
	}

	/// <summary>
	/// Prepares this hero for a battle. It resets runtime state and loads base stats for kind
	/// define._players[idx]. It then adds flat stats and percent buffs from four item slots and
	/// from stat-boost skills. Next it collects active and passive skills, applies the buff
	/// multipliers and cuts cooldowns. The hero finally starts moving toward dest.
	/// </summary>
	public void create_army(int idx, Vector3 dest)
    {
		m_movspeed = 100f;
		m_target = null;
		m_skillindex = 0;
        m_autoheal_factor = 0f;
        m_revival_factor = false;

		set_color(1f, 1f, 1f, 1f);
		m_anim.SetMeshColor(m_clr);
		set_anim_speed(1f);
		// Resets the first 20 stored clip speeds, so m_anispeed must hold at least 20 entries.
		for(int i=0; i < 20; i++){
			m_anispeed[i] = 1f;
		}

		int kind = define._players [idx];
		m_velocity.x = -1f;
		m_velocity.y = 0f;
		m_idnr = idx;
		m_kind = define._players [idx];
		m_side = GClient.Side.Army;
		// ArmyData is indexed by kind directly, while ItemData and SkillData below are indexed by
		// a one-based id minus one.
		aArmy at = ArmyData.arrays [kind];
		
		// hp,def,atk
		int hp = at.chp;
		int def = at.def;
		int atk = at.att;
		// m_movspeed was set to 100 above, so the final move speed is 100 times mvsbuff, rounded.
		float mvs = m_movspeed;
		if(!m_disable_changeequip)
			m_anim.RestoreTextures();

		// Every buff starts at 1 and options add fractions, so two +10% options give 1.2 by
		// addition, not 1.21.
		float atspeed = 1f;
		float skillbonus = 0f;
		float chpbuff = 1f;
		float atkbuff = 1f;
		float defbuff = 1f;
		float mvsbuff = 1f;

		// item
		for(int i=0; i < 4; i++){
			// A kind's items sit in four consecutive slots from kind*4. Slots 0 to 2 are weapon,
			// armor and shield and add flat stats and change the look. Slot 3 only gives special
			// effects.
			ItemSlot item = define._playeritem[kind*4 + i];
			if(item.idx > 0){
				// An idx of 0 marks an empty slot.
				aItem it = ItemData.arrays[item.idx-1];
				if(i < 3){ //add stamina, attack, defence
					hp += it.chp;
					def += it.get_def(item.Lv);
					atk += it.get_atk(item.Lv);
				
					// change image
					int e_idx = (i==0)?at.weapon:(i==1)?at.armor:
								(i==2)?at.shield:at.accessory;
					aItem be = ItemData.arrays[e_idx-1];
					// Textures change only when the equipped item differs from the kind's default
					// piece in that slot.
					if(be.idx != it.idx)
						change_equip( be, it );
				}
				else{ //add specical effect
					if(it.specialid == 1){
						float pp = it.specialpoint * 0.01f;
						// Gold and catnip buffs are shared statics that an accessory can only
						// raise, so the highest value applied wins; specialpoint 25 gives 0.25.
						if(pp > GClient.m_goldbuff)
							GClient.m_goldbuff = pp;
					}
					else if(it.specialid == 2){
						float pp = it.specialpoint * 0.01f;
						if(pp > GClient.m_catnipbuff)
							GClient.m_catnipbuff = pp;
					}
                    else if (it.specialid == 3) {
                        m_revival_factor = true;
                    }
				}
				
				// Each item carries three options; optype picks the buff and opvalue is a percent,
				// so type 0 with value 12 adds 0.12 to atkbuff.
				for(int j=0; j < 3; j++){
					if(item.opvalue[j] > 0){
						if(item.optype[j] == 0)// 상처 %
							atkbuff += item.opvalue[j] * 0.01f;
						else if(item.optype[j] == 1)// 방어 %
							defbuff += item.opvalue[j] * 0.01f;
						else if(item.optype[j] == 2)// 체력 %
							chpbuff += item.opvalue[j] * 0.01f;
						else if(item.optype[j] == 3)// 체력 회복
							m_autoheal_factor += item.opvalue[j] * 0.01f;
						else if(item.optype[j] == 4)// 통솔 %
							atspeed += item.opvalue[j] * 0.01f;
						else if(item.optype[j] == 5)// 이동속도 %
							mvsbuff += item.opvalue[j] * 0.01f;
						else if(item.optype[j] == 6)//  스킬 보너스 %
							skillbonus += item.opvalue[j] * 0.01f;
					}
				}
			}
		}
		// skill
		for(int i=0; i < 8; i++){
			// Skill levels for a kind are stored at kind*11 + slot. Only the first 8 slots are
			// checked for stat skills 37 to 41, which add their per-level point to the matching
			// buff.
			int slv = define.get_skillLv(kind*11 + i);
			if(slv > 0){
				switch(at.skill[i]){
					case 37:
						mvsbuff += SkillData.arrays[at.skill[i]-1].point[slv-1];
					break;
					case 38://체력 증가
						chpbuff += SkillData.arrays[at.skill[i]-1].point[slv-1];
					break;
					case 39://방어 증가
						defbuff += SkillData.arrays[at.skill[i]-1].point[slv-1];
					break;
					case 40://상처 증가
						atkbuff += SkillData.arrays[at.skill[i]-1].point[slv-1];
					break;
					case 41://통솔 증가
						atspeed += SkillData.arrays[at.skill[i]-1].point[slv-1];
					break;
				}
			}
		}
		
		m_aggle = at.aggle;
		m_atype = at.atype;
		// m_range feeds is_frontage checks: 100 units for atype 0 and 10000 for every other type.
		m_range = (m_atype == 0) ? 100f : 10000f;
		m_maxtime_idle	= at.maxidletime;
		set_move( dest );
		
		// j2 counts active skills in slot order and k counts passives. Active skills are copied
		// even at level 0 so the three slots stay filled, and update_timer skips level 0. A
		// passive is recorded only at level above 0, with an id of 70 or more, outside UI mode.
		int j2 = 0;
		int k = 0;
		for (int i = 0; i < 11; i++) {
			aSkill sk = SkillData.arrays [at.skill [i]-1];
			if (sk.kind == 0) {
				m_activeskill [j2] = new aSkill ();
				m_activeskill [j2].copy (sk);
				m_activeskill [j2].Lv = define.get_skillLv (kind * 11 + i);
				m_timer_skill[j2] = m_activeskill [j2].cooltime;
				j2++;
			}
			else if(sk.kind == 1 && !m_uimode && sk.idx >= 70 && define.get_skillLv(kind*11 + i) > 0)
				m_passiveskill[k++] = sk.idx;
		}

        // 81 and 98 add to skillbonus, which later cuts all three cooldowns. 88 and 103 each cut
        // slot 0 by 15% first, so the cuts compound: cooltime 10 with 88 becomes 8.5, and
        // skillbonus 0.1 then makes it 7.65.
        if (find_passiveskill(81)) skillbonus += 0.1f;
        if (find_passiveskill(98)) skillbonus += 0.15f;
        if (find_passiveskill(88)) {
            m_activeskill[0].cooltime -= m_activeskill[0].cooltime * 0.15f;
            m_timer_skill[0] = m_activeskill[0].cooltime;
        }
        if (find_passiveskill(90) || find_passiveskill(101)) atspeed += 0.15f;
        if (find_passiveskill(103)) {
            m_activeskill[0].cooltime -= m_activeskill[0].cooltime * 0.15f;
            m_timer_skill[0] = m_activeskill[0].cooltime;
        }
		// m_life 1 means alive; the death fade sets it to -1 and Update then hides the hero.
		m_life = 1;

		// HP starts full. Adding 0.5 before RoundToInt pushes values toward rounding up; for
		// example, 100 atk with atkbuff 1.25 gives 125.5, which rounds to 126.
		m_chp = m_mhp = Mathf.RoundToInt(hp * chpbuff + 0.5f);
		m_atk = Mathf.RoundToInt(atk * atkbuff + 0.5f);
		m_def = Mathf.RoundToInt(def * defbuff + 0.5f);
		m_movspeed = Mathf.RoundToInt(mvs * mvsbuff + 0.5f);
		
		// animation speed
		set_anim_speed("attack0", atspeed);
		set_anim_speed("attack1", atspeed);
		set_anim_speed("move", mvsbuff);
		
		//skill speed
		if(skillbonus > 0){
			// Applies the summed cooldown cut to all three slots and refills their timers so they
			// start ready.
			for(int i=0; i < 3; i++){
				m_activeskill[i].cooltime -= m_activeskill[i].cooltime * skillbonus;
				m_timer_skill[i] = m_activeskill[i].cooltime;
			}
		}

		// Clips left at speed zero or below go back to 1 so no animation stalls.
		for(int i=0; i < m_anim.GetClipCount(); i++){
			if(m_anim[i].speed <= 0f) m_anim[i].speed = 1f;
		}
    }

	void OnDestroy(){
	}

	/// <summary>
	/// Draws the base class overlay on each GUI pass, except in UI mode.
	/// </summary>
	void OnGUI(){
		if(m_uimode)
			return;

		draw ();
	}

    /// <summary>
    /// Starts the warp animation toward dest: stores the destination, turns m_velocity into a unit
    /// vector toward it and empties the warp gauge. The jump itself happens in MoveWarp when a
    /// trigger whose tag contains End fires.
    /// </summary>
    public void set_warp(Vector3 dest) {
        set_anim(State.Warp, "warp");

        m_destination.Set(dest.x, dest.y);

        m_velocity.x = dest.x - transform.position.x;
        m_velocity.y = dest.y - transform.position.y;
        m_velocity.z = 0f;
        m_velocity.Normalize();

        // With a target, the idle timer starts at 0.6 s of the m_maxtime_idle wait before the next
        // check_attack.
        if (m_target != null) m_timer_idle = 0.6f;

        m_timer_warp = 0f;
    }

    /// <summary>
    /// Linear search of the four passive slots; an id of 0 would match any empty slot.
    /// </summary>
    public bool find_passiveskill(int sid){
        for(int i=0; i < 4; i++){
            if(m_passiveskill[i] == sid)
				return true;
        }
        return false;
    }

    /// <summary>
    /// Moves every timed skill event on this hero forward. It applies per-frame motion for
    /// ShadowCut, Jumpping and Palsy and counts each timer down. When an event ends, it undoes
    /// speed buffs, snaps ShadowCut to its destination or starts a jump at an enemy. Finally it
    /// writes the position to the hero and its shadow and tints the mesh. It returns true while a
    /// Palsy event remains, which makes Update skip state handling.
    /// </summary>
    bool update_skillevent() {
        Vector3 position = transform.position;
        float palsy = 0f;

        for (int i = 0; i < m_skillevents.Count; i++) {
            GTimeEvent evt = m_skillevents[i];

            if (evt.type == GTimeEvent.EType.ShadowCut) {
                // ShadowCut slides the hero 600 units per second along m_velocity.x, about 10
                // units per frame at 60 fps.
                position.x += m_velocity.x * Time.deltaTime * 600f;
            }
            else if (evt.type == GTimeEvent.EType.Jumpping) {
                // The jump follows a Bezier curve from m_source through m_turnning to
                // m_destination; the event lasts 0.4 s, so 0.4 minus evt.time is the time elapsed.
                Vector2 tpos = define.Instance.GetBezierCurv2D(m_source, m_turnning, m_destination, 0, 0.4f, 0.4f - evt.time);
                position.x = tpos.x;
                position.y = tpos.y;
            }
            else if (evt.type == GTimeEvent.EType.Palsy) {
                // The fractional part of the remaining time times 100 serves as a sine phase,
                // adding an offset of up to 2 units in x each frame to make the hero shake.
                float a = (evt.time - (int)evt.time)*100f;
                position.x += Mathf.Sin(a) * 2f;
            }

            evt.time -= Time.deltaTime;
            if (evt.time <= 0f) {
                evt.time = 0f;
                // Quickness and PotenPower added evt.power to these three clip speeds when they
                // began; this takes it back off.
                if (evt.type == GTimeEvent.EType.Quickness || evt.type == GTimeEvent.EType.PotenPower) {
                    set_anim_speed("attack0", m_anim["attack0"].speed - evt.power);
                    set_anim_speed("attack1", m_anim["attack1"].speed - evt.power);
                    set_anim_speed("move", m_anim["move"].speed - evt.power);
                }
                else if (evt.type == GTimeEvent.EType.ShadowCut) {
                    position.x = m_destination.x;
                }
                else if (evt.type == GTimeEvent.EType.JumpBegin) {
                    // JumpBegin's source names an enemy. The landing point is 70 units back from
                    // it along m_velocity, and the curve's control point sits midway in x at the
                    // higher of the two y values.
                    GClient tg = GClient.find_enemy(evt.source);
                    if (tg != null) {
                        m_source.x = position.x; m_source.y = position.y;
                        m_destination.x = tg.transform.position.x - m_velocity.x * 70;
                        m_destination.y = tg.transform.position.y - m_velocity.y * 70;
                        m_turnning.x = (position.x + m_destination.x) * 0.5f;
                        m_turnning.y = (position.y > m_destination.y) ? position.y : m_destination.y;
                        create_skillevent(GTimeEvent.EType.Jumpping, 0.4f, new Color(1, 1, 1, 1), 0, 0);
                    }
                }

                if (evt.type == GTimeEvent.EType.IceFreeze || evt.type == GTimeEvent.EType.Palsy)
                    palsy = 1;

                // Decrementing i keeps the loop on the element that slides into the removed slot.
                m_skillevents.RemoveAt(i--);
            }
        }

        // Animation speed goes back to 1 only when a freeze or palsy ended this frame and no other
        // Palsy event is left.
        GTimeEvent tevt = find_skillevent(GTimeEvent.EType.Palsy);
        if (tevt == null && palsy > 0f)
            set_anim_speed(1f);

        transform.position = position;
        define.Instance.setPosition(m_shadow.transform, position.x, position.y, position.z + 0.1f);

        // set color factor
        bool changeColor = false;
        // Scans from the end so the last event in the list with a non-white colour sets the tint;
        // with none, the mesh returns to opaque white.
        for (int i = m_skillevents.Count - 1; i >= 0; i--) {
            GTimeEvent evt = m_skillevents[i];
            if (evt.clr.r < 1f || evt.clr.g < 1f || evt.clr.b < 1f) {
                changeColor = true;
                m_anim.SetMeshColor(evt.clr);
                break;
            }
        }

        if (!changeColor) {
            set_color(1f, 1f, 1f, 1f);
            m_anim.SetMeshColor(m_clr);
        }

        return (tevt != null);
    }

	/// <summary>
	/// Per-frame timers: skill cooldowns with their ready signal, a 5-second recovery tick, a check
	/// for passive 80 one second into each 5 s cycle, and the warp gauge refill.
	/// </summary>
	void update_timer()
    {
		for(int i=0; i < 3; i++){
            if (m_activeskill[i].Lv > 0) {
                // The signal fires only on the frame the timer crosses 0.05 s before ready, so
                // cooltime 5 signals once between 4.95 and 5. If one frame crosses both points,
                // the signal ends that frame at 0.
                float fPreTime = m_activeskill[i].cooltime - 0.05f;
                float preTime = m_timer_skill[i];
                m_timer_skill[i] += Time.deltaTime;

                if (preTime < fPreTime && m_timer_skill[i] >= fPreTime) m_sign_skill[i] = 1;
                if (m_timer_skill[i] >= m_activeskill[i].cooltime) {
                    m_sign_skill[i] = 0;
                    m_timer_skill[i] = m_activeskill[i].cooltime;
                }
            }
		}
		
		float lasttimer = m_timer_recovery;
		m_timer_recovery += Time.deltaTime;
		// Every 5 s the hero heals the sum of SongOfBlessing power, passive 79's 1% and the item
		// autoheal factor, each times max HP: 1000 max HP with power 0.05 and factor 0.02 heals 50
		// + 20 = 70.
		if(m_timer_recovery >= 5f){
			m_timer_recovery = 0f;

            int trecover = 0;
            GTimeEvent revt = find_skillevent(GTimeEvent.EType.SongOfBlessing);
            if (revt != null) trecover += (int)(m_mhp * revt.power);
            if (find_passiveskill(79)) trecover += Mathf.RoundToInt(m_mhp * 0.01f);
            if (m_autoheal_factor > 0f) trecover += Mathf.RoundToInt(m_mhp * m_autoheal_factor);

            if (trecover > 0)
                add_hp(trecover);
		}

        // Runs once per 5 s cycle, when the recovery timer passes 1 s. Below 30% HP with no
        // PotenPower, it adds a long PotenPower event of power 0.3, which raises attack, move and
        // clip speed and cuts damage taken. Once HP is back up, it sets the event's time to 0.01
        // so update_skillevent ends it next frame and removes the speed.
        if (lasttimer < 1f && m_timer_recovery >= 1f && find_passiveskill(80)) {
            bool lowhp = m_chp < (int)(m_mhp * 0.3f);
            GTimeEvent evt = find_skillevent(GTimeEvent.EType.PotenPower);
            if (lowhp && evt == null) {
                float skval = 0.3f;
                create_skillevent(GTimeEvent.EType.PotenPower, 10000f, new Color(1f, 0.6f, 0f, 1), skval, 0);

                set_anim_speed("attack0", m_anim["attack0"].speed + skval);
                set_anim_speed("attack1", m_anim["attack1"].speed + skval);
                set_anim_speed("move", m_anim["move"].speed + skval);
            }
            else if (!lowhp && evt != null) {
                evt.time = 0.01f;
            }
        }

        // Only heroes that own a warp gauge refill it, capped at WARPTIME.
        if (m_warpgauge != null) {
            m_timer_warp += Time.deltaTime;
            if (m_timer_warp >= WARPTIME)
                m_timer_warp = WARPTIME;
        }
	}

	/// <summary>
	/// While the push timer runs, moves this hero and its target together toward the side the hero
	/// faces, at 60 times |localScale.x| units per second. Both x values are clamped to 0..900 and
	/// their shadows follow.
	/// </summary>
	void update_pushing() {
		Vector3 pos = transform.position;
		if (m_timer_pushing > 0f) {
			m_timer_pushing -= Time.deltaTime;
			if(m_timer_pushing <= 0f) m_timer_pushing = 0f;

            if (m_target != null) {
                Vector3 ttpos = m_target.transform.position;
                ttpos.x -= transform.localScale.x * 60 * Time.deltaTime;

                pos.x -= transform.localScale.x * 60 * Time.deltaTime;
                if (pos.x < 0f) pos.x = 0f;
                if (pos.x > 900f) pos.x = 900f;
                if (ttpos.x < 0f) ttpos.x = 0f;
                if (ttpos.x > 900f) ttpos.x = 900f;

                m_target.transform.position = ttpos;
                transform.position = pos;

                GClient target = m_target.GetComponent<GClient>();
                define.Instance.setPosition(m_shadow.transform, pos.x, pos.y, pos.z + 0.1f);
                define.Instance.setPosition(target.m_shadow.transform, ttpos.x, ttpos.y, ttpos.z + 0.1f);
            }
		}
	}

	// Update is called once per frame
	void Update () {
		// Returns at once after the Run state, in UI mode, while paused (deltaTime 0) or without a
		// shadow. Pushing and knockback still run during another hero's skill cut-in, but timers,
		// damage and state logic then pause for every hero except m_selecthero.
		if (GameRuns.m_state > GameRuns.GameState.Run || m_uimode || Time.deltaTime == 0f || (m_shadow == null))
			return;
		
		update_pushing ();

		Vector3 pos = transform.position;
		Vector3 scale = transform.localScale;

		// Knockback: during Damage or Down the hero slides m_velblow.x times 60 times
		// m_knockdown_factor units per second, clamped to x 50..850.
		if(m_timer_blow > 0f) {
			m_timer_blow -= Time.deltaTime;

			if(m_timer_blow <= 0f) m_timer_blow = 0f;

			if(m_changestate == State.Damage || m_changestate == State.Down){
				pos.x += m_velblow.x * 60f * m_knockdown_factor * Time.deltaTime;

				if(pos.x < 50f) pos.x = 50f;
				if(pos.x > 850f) pos.x = 850f;
			}
		}

		if(GameRuns.m_timer_skillrunning > 0 && m_selecthero != gameObject)
			return;

		// cool timer
		update_timer ();

		// Each set_damage or set_hitpoint call overwrites m_hitpoint, so the value applied here is
		// the latest one stored before this frame.
		if (m_hitpoint > 0) {
			calc_hppoint (m_hitpoint);
			m_hitpoint = 0;
		}
		// A queued heal is added only while alive with an active shadow, capped at max HP.
		if (m_healpoint > 0 && m_chp > 0 && m_shadow.activeSelf) {
			m_chp += m_healpoint;
			if(m_chp > m_mhp) m_chp = m_mhp;
			m_healpoint = 0;
		}

        // skill event update
        m_badstatus = update_skillevent();
        // While a Palsy event runs, the position still comes from update_skillevent, but state
        // logic, turning and the death check below are skipped.
        if (m_badstatus) return;

        switch (m_changestate) {
            // Idle waits m_maxtime_idle seconds between check_attack calls while alive.
            case State.Idle:
                if (m_chp > 0) {
                    m_timer_idle += Time.deltaTime;
                    if (m_timer_idle >= m_maxtime_idle) {
                        m_timer_idle = 0f;
                        check_attack();
                    }
                }
                break;
            case State.Move:
                // Steps toward m_destination at m_movspeed scaled by Quickness and PotenPower
                // powers (0.3 makes it 1.3 times). Arrival is detected when a step no longer
                // brings the hero closer, and the hero then snaps onto the destination and idles.
                // Units other than atype 1 that have a target re-check their attack on every step.
                if (m_chp > 0 && GameRuns.m_timer_skillrunning <= 0f) {
                    float dis1 = define.Instance.get_distance(pos.x, pos.y, m_destination.x, m_destination.y);

                    GTimeEvent tevt = find_skillevent(GTimeEvent.EType.Quickness);
                    GTimeEvent tevt2 = find_skillevent(GTimeEvent.EType.PotenPower);

                    float ffactor = 1f;
                    if (tevt != null) ffactor += tevt.power;
                    if (tevt2 != null) ffactor += tevt2.power;

                    pos.x += m_velocity.x * m_movspeed * Time.deltaTime * ffactor;
                    pos.y += m_velocity.y * m_movspeed * Time.deltaTime * ffactor;

                    float dis2 = define.Instance.get_distance(pos.x, pos.y, m_destination.x, m_destination.y);
                    if (dis2 >= dis1) {
                        pos.x = m_destination.x; pos.y = m_destination.y;
                        m_timer_move = 0f;
                        set_anim(State.Idle, "idle");
                    }
                    else if (m_atype != 1 && m_target != null) check_attack();
                }
                break;
            case State.Died:
                // Over the 2 s set by EndDied, Lerp clamps t, so alpha holds at 2 for the first
                // second and then falls linearly to 0; with 0.5 s left it is 1. When the timer
                // ends, m_life becomes -1.
                if (m_timer_died > 0f) {
                    m_timer_died -= Time.deltaTime;
                    if (m_timer_died <= 0f){
                        m_timer_died = 0f;
                        m_life = -1;
                    }
                    m_clr.a = Mathf.Lerp(0f, 2f, m_timer_died);
                    m_anim.SetMeshColor(m_clr);
                }
                break;
        }

        // Depth comes from y: z = (640 - |y|) * 0.05, so y -320 gives z 16, and the shadow sits
        // 0.1 behind.
        pos.z = (640f - Mathf.Abs(pos.y)) * 0.05f;
        transform.position = pos;
        define.Instance.setPosition(m_shadow.transform, pos.x, pos.y, pos.z + 0.1f);
		
		// The hero turns only in Idle or Move: scale.x is positive when the target (or, without
		// one, the movement) lies to the left and negative otherwise.
		if(m_state == State.Idle || m_state == State.Move){
			if( m_target != null )
            {	
                scale.x = (m_target.transform.position.x < transform.position.x) ? 
							Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
				transform.localScale = scale;
			}
			else{

					scale.x = (m_velocity.x < 0f) ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
                    transform.localScale = scale;
			}
		}

        // Once the fade ends, the hero is reset to idle and hidden along with its shadow.
        if(m_life == -1){
			m_anim.Stop();
            m_anim.Play("idle");
            m_changestate = m_state = State.Idle;
            gameObject.SetActive(false);
            m_shadow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Removes raw HP with no defense or reactions, as calc_hppoint does for a Sacrifice source. At
    /// 0 the hero dies and GameRuns is told; otherwise the HP bar shows for 2.5 s.
    /// </summary>
    public void subtract_hitpoint(int p){
		m_chp -= p;

		if (m_chp <= 0) {
			m_chp = 0;
			set_died ();
			m_runs.set_die_hero(gameObject);
		}
		else
			m_hpgage_timer = 2.5f;
	}

	/// <summary>
	/// Applies a stored hit. It does nothing during a skill cut-in, in states after Down, when dead
	/// or for values below 1. Unless EF_NONE_MOTION is set, defense is subtracted but at least a
	/// fifth of the hit remains (minimum 1): 50 against def 45 gives 10. A lethal hit uses the
	/// revival accessory if present and otherwise kills the hero. A hit the hero survives picks a
	/// reaction from m_flag.
	/// </summary>
	void calc_hppoint(int p){
		if (GameRuns.m_timer_skillrunning > 0f || m_changestate > State.Down || m_chp <= 0 || p < 1)
			return;
		
		// Check defense
		if((m_flag & EF_NONE_MOTION) == 0 ){
			int minpoint = p / 5;
			if(minpoint < 1) minpoint = 1;
			p -= get_def ();
			if(p < minpoint) p = minpoint;
		}
		GTimeEvent evt = find_skillevent (GTimeEvent.EType.Sacrifice);
		// set_damage marks hits redirected to m_chivalry with EF_NONE_MOTION, so those skip
		// defense here and are not passed on through Sacrifice again.
		if (evt != null && (m_flag & EF_NONE_MOTION) == 0) {
			GPlayer tg = GClient.find_army(evt.source);
			if(tg != null)
				tg.subtract_hitpoint(p);
		} else {
			m_chp -= p;
		}

		if (m_chp <= 0) {
            // Revival restores 30% of max HP (1000 gives 300), empties item slot 3 of this hero's
            // kind and saves, so it works only once.
            if (m_revival_factor) {
                m_chp = Mathf.RoundToInt(m_mhp*0.3f);
                m_revival_factor = false;
                define._playeritem[define._players[m_idnr] * 4 + 3].empty();
                define.Instance.save_information();
                GameRuns.create_body_effect(gameObject, "prefabs/revival", 0f, 0f, -0.1f);
            }else{
				m_chp = 0;
				set_died(); 
				m_runs.set_die_hero(gameObject);
			}
		} else { 
			// change state damage
			if(m_flag == 0){
				if(m_changestate == State.Down)
					m_blendname = "downdamage";
				else if(m_changestate == State.Attack || m_changestate == State.Move){
					m_blendname = "damage";
				}
				else
					set_anim(State.Damage, "damage");
			}
			else if((m_flag & EF_BLOW) != 0){
				popFlag(EF_BLOW);

				if(m_changestate == State.Down)
					m_blendname = "downdamage";
				else
					set_anim(State.Damage, "damage");
			}
			else if((m_flag & EF_NONE_MOTION) != 0){
				popFlag(EF_NONE_MOTION);
			}
			else if((m_flag & EF_KNOCKDOWN) != 0){
				popFlag(EF_KNOCKDOWN);

				if(m_changestate == State.Down)
					m_blendname = "downdamage";
				else 
					set_anim(State.Down, "down");
			}
            else if((m_flag & EF_PALSY) != 0) {
                popFlag(EF_PALSY);
                // Palsy sets all clip speeds to 0 for m_statustime seconds; update_skillevent
                // brings them back to 1 when the event ends.
                set_anim_speed(0f);
                create_skillevent(GTimeEvent.EType.Palsy, m_statustime, new Color(1f, 1f, 0.3f, 1f), 0, 0);
            }
			
			// check hp gage
			if(p > 1) m_hpgage_timer = 2.5f;
		}
	}

	/// <summary>
	/// With a skill queued, asks GameRuns to run that slot's skill animation; otherwise plays
	/// attack0 60% of the time and attack1 40%.
	/// </summary>
	void set_attack(){
		if (m_haveto_skill > 0) {
			int cidx = m_haveto_skill - 1;
			m_haveto_skill = 0;
			m_runs.run_skillanim(this, cidx);
		}
		else {
			int rr = Random.Range(0,100);
			set_anim(State.Attack, (rr < 60)?"attack0":"attack1");
		}
	}
	
	/// <summary>
	/// Coroutine: a living hero idles for a random 0 to 2 s before the victory pose, so the poses
	/// do not start together.
	/// </summary>
	IEnumerator set_victory(){
		if(m_chp > 0){
			set_anim(State.Idle, "idle");
			yield return new WaitForSeconds(Random.Range(0f, 2f));
			set_anim(State.Victory, "victory");
		}
	}

	/// <summary>
	/// Chooses the next action. It first restores the target id in m_target_backup for atype above
	/// 0, searching armies for atype 1 and mobs otherwise. With a live target, atype 0 attacks only
	/// when facing it in range and within 10 units of its attack spot, and otherwise walks there;
	/// other types attack at once. With no target, an idle hero near a screen edge (x &lt; 20 or
	/// &gt; 940) targets the first army or mob unit, or walks to the centre.
	/// </summary>
	public void check_attack(){
        if (m_chp <= 0) return;
		if(m_target == null && m_target_backup > -1 && m_atype > 0){
			GameObject[] tgobjs = (m_atype == 1)?GClient.m_armies:GClient.m_mobs;
			foreach(GameObject obj in tgobjs){
				GClient tg = obj.GetComponent<GClient>();
				if(tg.m_chp > 0 && tg.m_idnr == m_target_backup ){
					set_target(obj);
					break;
				}
			}
			m_target_backup = -1;
		}
        
		if(m_target != null){
			GClient tg = m_target.GetComponent<GClient>();
			if(tg.m_chp > 0){
				if(m_atype == 0){ // cinda
					if(is_frontage(m_target, m_range) && define.Instance.get_distance(m_attposition, transform.position) < 10f)
						set_attack();
					else
						set_move( m_attposition );
				}
				else if(m_atype == 1){ // citizen
					if(tg.m_chp > 0)
						set_attack();
				}
				else{
					if(tg.m_chp > 0)
						set_attack();
				}
				return;
			}
		}
		else{
			if(m_state == State.Idle && (transform.position.x < 20f || transform.position.x > 940f)){
				if(m_atype == 1){
					if(GClient.m_armies.Length > 0)
						set_target(GClient.m_armies[0]);
					else
						set_move(new Vector3(480f, -320f, 0f));
				}
				else{
					if(GClient.m_mobs.Length > 0)
						set_target(GClient.m_mobs[0]);
					else
						set_move(new Vector3(480f, -320f, 0f));
				}
				return;
			}
		}
		
		// Reached with no target or a dead one: any unit except atype 1 picks the closest live mob
		// within 130 units (dmin 120 plus 10).
		if(m_atype != 1){ // cinda
			float dmin = 120f;
			float distance = 10000f;
			GameObject target = null;
			foreach(GameObject obj in GClient.m_mobs){
				GClient tg = obj.GetComponent<GClient>();
				if(tg.m_chp > 0){
					float tgdis = define.Instance.get_distance(obj.transform.position.x, obj.transform.position.y,
									transform.position.x, transform.position.y);
					if(tgdis <= dmin + 10f && tgdis < distance ){
						distance = tgdis;
						target = obj;
					}
				}
			}
			if(target != null)
				set_target(target);
		}
    }

    /// <summary>
    /// Routes animation user triggers by tag: StartAttack and the End tags must match exactly, the
    /// others match as substrings, and the first matching branch wins. A StartAttack from clip
    /// attack0 passes type 0 and any other clip passes type 1.
    /// </summary>
    public void userTriggerEvent(UserTriggerEvent evt){
        if(evt.tag == "StartAttack"){
            StartAttack(evt.animationName == "attack0"?0:1, evt);
        }
		else if(evt.tag.Contains("StartSkill0")){
            StartSkill(0, evt);
        }
        else if(evt.tag.Contains("StartSkill1")){
            StartSkill(1, evt);
        }
        else if(evt.tag.Contains("StartSkill2")){
            StartSkill(2, evt);
        }
        else if(evt.tag.Contains("PlaySound")){
            PlaySound(evt.tag);
        }
        else if(evt.tag == "EndAttack"){
            EndAttack();
        }
		else if(evt.tag == "EndSkill"){
            EndSkill();
        }
        else if(evt.tag == "EndDie"){
            EndDied();
        }
        else if(evt.tag == "EndDamage"){
            EndDamage();
        }
        else if(evt.tag == "EndDown"){
            EndDown();
        }
        else if(evt.tag.Contains("Warp")){
            MoveWarp(evt);
        }
        else if(evt.tag.Contains("CreateAnim")) {
            CreateAnim(evt.tag);
        }
        else if(evt.tag.Contains("CamShake")){
            CamShake(evt.tag);
        }
    }

    /// <summary>
    /// Dead heroes and dead targets are ignored. Null clears the target and idles the hero. A
    /// target marked m_non_targeted is still stored, but no movement toward it is set up. Otherwise
    /// the hero's destination and unit velocity point at the target, and find_normal_attposition
    /// picks the attack spot.
    /// </summary>
    public override void set_target(GameObject target) {
		if (m_chp <= 0)
			return;
		
		if (target != null) {
			GClient tg = target.GetComponent<GClient>();
			if(tg.m_chp <= 0) return;
		}

        m_target = target;
        if (target == null) {
			m_timer_idle = 1f;
			set_anim(State.Idle, "idle");
		}
		else {
			GClient tg = target.GetComponent<GClient>();
			if(tg.m_non_targeted)
				return;
			
			m_timer_idle = 1f;
			m_destination.Set(target.transform.position.x, target.transform.position.y);
			
			m_velocity.x = target.transform.position.x-transform.position.x;
			m_velocity.y = target.transform.position.y-transform.position.y;
			m_velocity.z = 0;
			m_velocity.Normalize();

			find_normal_attposition();
		}
	}

	/// <summary>
	/// Queues a hit of at least 1 with no dodge or shield cuts; m_chivalry receives redirected
	/// damage this way.
	/// </summary>
	public void set_hitpoint(int point){
		if (point < 1) 
			point = 1;
		m_hitpoint = point;
	}
	
	/// <summary>
	/// Entry point for incoming damage. It does nothing while warping, during a skill cut-in, in
	/// states after Down, when dead or under Unrival. When the attacker is in a state up to Attack,
	/// passive 70, 78 or 100 voids the hit with a 7% roll. Passive 75 then cuts 15%, and each
	/// shield or PotenPower event cuts its power fraction in turn: 100 with HolyShield 0.3 and
	/// StrongShield 0.2 becomes 70, then 56.
	/// </summary>
	public override void set_damage(GClient att, int point) {
        if (m_changestate == State.Warp || GameRuns.m_timer_skillrunning > 0 || m_changestate > State.Down || m_chp <= 0)
			return;
		
		GTimeEvent tevt = find_skillevent (GTimeEvent.EType.Unrival);
		if(tevt != null) return;
		
		if(att != null && att.m_changestate <= State.Attack){
			if(find_passiveskill (70) && Random.Range(0, 100) < 7){
				m_runs.play_wave(33);
				return;
			}
			else if(find_passiveskill (78) && Random.Range(0, 100) < 7){
				m_runs.play_wave(33);
				return;
			}
            else if (find_passiveskill(100) && Random.Range(0, 100) < 7)
            {
				m_runs.play_wave(33);
				return;
			}
		}

        if (find_passiveskill(75))
			point -= (int)(point*0.15f);

        m_runs.play_wave(0);

        // Check damage effection
        GTimeEvent evt = find_skillevent (GTimeEvent.EType.HolyShield);
		if (evt != null)
			point -= (int)(point*evt.power);
		evt = find_skillevent (GTimeEvent.EType.StrongShield);
		if (evt != null)
			point -= (int)(point*evt.power);
		evt = find_skillevent (GTimeEvent.EType.SongOfPatience);
		if (evt != null)
			point -= (int)(point*evt.power);
		evt = find_skillevent (GTimeEvent.EType.PotenPower);
		if (evt != null)
			point -= (int)(point*evt.power);

		// If the remaining hit would leave this hero at or below 10% of max HP and m_chivalry is
		// above 30% of its own, m_chivalry takes the whole hit with no defense and no motion, and
		// this hero takes 1.
		if (m_chp-point <= (int)(m_mhp * 0.1f) && m_chivalry != null && 
			m_chivalry.m_chp > (int)(m_chivalry.m_mhp * 0.3f)) {
			
			m_chivalry.set_hitpoint(point);
			m_chivalry.addFlag(EF_NONE_MOTION);
            point = 1;
		}

        if (point < 1) point = 1;
        m_hitpoint = point;
    }
	
	/// <summary>
	/// Heals at once rather than queuing, only while alive with an active shadow, capped at max HP;
	/// the bar shows only if the hero was hurt.
	/// </summary>
	public override void set_healpoint(int point) {
		if (m_chp > 0 && m_shadow.activeSelf) {
			if(m_chp < m_mhp)
				m_hpgage_timer = 2.0f;
			
			m_chp += point;
			if(m_chp > m_mhp) m_chp = m_mhp;
		}
	}

	/// <summary>
	/// Plays the heal effect and heals the target, by 0 while this healer has AntiHeal. Healing
	/// also draws aggro: one random mob, or two different mobs when there are at least 4, gets
	/// m_aggle added toward this hero, or 1.5 times that in states from Skill0 on.
	/// </summary>
	public void begin_heal(GameObject target, int point){
		GameRuns.create_body_effect (target, "prefabs/heal", 0f, 0f, -1f);
		
		GTimeEvent evt = find_skillevent (GTimeEvent.EType.AntiHeal);
		if (evt != null)
			point = 0;
		
		GClient tg = target.GetComponent<GClient>();
		tg.set_healpoint (point);
		
		int gg = m_aggle;
		if(m_state >= State.Skill0)
			gg = (int)(m_aggle * 1.5f);
		if(GClient.m_mobs.Length > 0){
			int cut = (GClient.m_mobs.Length >= 4)?2:1;
			int ccnt = 0;
			int preidx = -1;
			while(ccnt < cut){
				// Rerolls until the index differs from the last pick; with fewer than 4 mobs only
				// one pick is made.
				int idx = Random.Range(0, GClient.m_mobs.Length);
				if(idx == preidx)
					continue;
				GClient mob = GClient.m_mobs[idx].GetComponent<GClient>();
				mob.m_agglepoint[m_idnr] += gg;
				preidx = idx;
				ccnt++;
			}
		}
	}

	/// <summary>
	/// Resolves the hit frame of a normal attack, only while still in Attack, alive and outside a
	/// skill cut-in. atype 0 damages a target in front within m_range + 50 and otherwise walks back
	/// to its attack spot. atype 1 heals the target, atype 2 launches a fireball from the weapon
	/// bone, and atype 3 launches an arrow 50 units ahead; both projectiles carry the damage and
	/// attacker id.
	/// </summary>
	public override void StartAttack(int type, UserTriggerEvent evt) {
		if (m_changestate != State.Attack || m_chp <= 0 || GameRuns.m_timer_skillrunning > 0f)
			return;
		
		if(m_target != null){
            if (m_atype == 0) // cinda 
            {
				if(is_frontage(m_target, m_range+50f)){
					int point = get_atk();
					
					GTimeEvent tevt = find_skillevent(GTimeEvent.EType.AntiPhysicAtk);
					GTimeEvent tevt2 = find_skillevent(GTimeEvent.EType.AntiNearAtk);
					
					GClient tg = m_target.GetComponent<GClient>();
					// When an anti event on this hero zeroes the damage, the passive knockdown,
					// poison and palsy effects are skipped.
					if(tevt != null || tevt2 != null)
						point = 0;
                    else if (find_passiveskill(71) && Random.Range(0, 100) < 4) {
						tg.addFlag(EF_KNOCKDOWN);
						tg.set_blow_velocity(m_target.transform.position.x>transform.position.x?1f:-1f, 0, 2f, 0.8f);
					}
                    else if (find_passiveskill(92) && Random.Range(0, 100) < 10)
                    {
						tg.addFlag(EF_POISON_DEBUFF);
					}
                    else if (find_passiveskill(106) && Random.Range(0, 100) < 5)
                    {
						tg.addFlag(EF_PALSY);
						tg.m_statustime = 5f;
					}
					tg.set_damage(this, point);
					
					tg.check_aggle(this);
					
					// Kinds 2 and 10 always use hit effect 02; other kinds use attackeft00 or
					// attackeft01 by clip.
					if(m_kind == 2 || m_kind == 10) type = 2;
					GameRuns.create_body_effect(m_target, "prefabs/attackeft" + string.Format("{0:00}", type), 
                        (transform.position.x>m_target.transform.position.x)?40:-40, 10f);
				}
				else
					set_move( m_attposition );
			}
			else if(m_atype == 1){ // citizen
				int point = get_atk();
				// Kind 7 heals 15% less unless it has passive 96: 200 becomes 170.
				if(m_kind == 7){
                    if (!find_passiveskill(96))
						point = Mathf.RoundToInt(point*0.85f);
				}
				
				begin_heal(m_target, point);

                // The splash heals every other hero for 10% of the main heal through add_hp, so
                // AntiHeal and aggro do not apply to it.
                if (find_passiveskill(77)){
					foreach(GameObject obj in GClient.m_armies){
						if(obj != m_target && obj != gameObject){
							GPlayer player = obj.GetComponent<GPlayer>();
							player.add_hp( (int)(point*0.1f));
						}
					}
				}
				m_runs.play_wave(31);
			}
			else if(m_atype == 2){// wizard
				Vector3 footpos = m_anim.GetBoneTransform("weapon").position;
				GThrow cb = GameRuns.find_charobj("prefabs/fireball").GetComponent<GThrow>();
				define.Instance.setPosition(cb.transform, footpos.x, footpos.y, footpos.z-0.1f);
				
				int point = get_atk();
				GTimeEvent tevt = find_skillevent(GTimeEvent.EType.AntiMagic);
				GTimeEvent tevt2 = find_skillevent(GTimeEvent.EType.AntiFarAtk);
				if(tevt != null || tevt2 != null)
					point = 0;
				cb.set_target(m_target);
				cb.set_atkpoint(point);
				cb.set_assailant(m_idnr);
			}
			else if(m_atype == 3){
				Vector3 footpos = transform.position;
				GThrow cb = GameRuns.find_charobj("prefabs/arrow00").GetComponent<GThrow>();
				define.Instance.setPosition(cb.transform, 
				((m_velocity.x<0)?-50f:50f)+footpos.x, footpos.y, footpos.z-0.1f);
				
				int point = get_atk();
				GTimeEvent tevt = find_skillevent(GTimeEvent.EType.AntiFarAtk);
				if(tevt != null)
					point = 0;
				cb.set_target(m_target);
				cb.set_atkpoint(point);
				cb.set_assailant(m_idnr);
			}
		}
    }

	/// <summary>
	/// Keeps the current target when it is in front within m_range. Otherwise it picks the mob in
	/// front with the smallest horizontal distance, stores it in m_target (null if none) and
	/// returns it.
	/// </summary>
	protected GameObject find_front_enemy(){
		if(m_target != null && is_frontage(m_target, m_range))
			return m_target;
		
		GameObject found = null;
		float range = 10000f;
		foreach(GameObject tg in GClient.m_mobs){
			if( is_frontage(tg, m_range) ){
				float tgdis = Mathf.Abs(tg.transform.position.x-transform.position.x);
				if(tgdis < range){
					found = tg;
					range = tgdis;
				}
			}
		}
		m_target = found;
		return found;
	}

	/// <summary>
	/// Resolves an active skill's trigger, keyed by the idx of the skill in slot type, and saves
	/// that idx for active_skill_afterEffect. Skills hit targets directly, launch projectiles or
	/// effects, or add timed events to heroes. Most single-target skills set
	/// GameRuns.m_timer_skillrunning to 0.05 when they have no target.
	/// </summary>
	public override void StartSkill(int type, UserTriggerEvent evt) {
		int skidx = m_activeskill[type].idx;
		
		m_skillindex = skidx;
		switch(skidx){
			case 1:
			case 14:{//sword storm, provocation
				int j = 0;
				foreach(GameObject mob in GClient.m_mobs){
					GClient monster = mob.GetComponent<GClient>();
					if(monster.m_aggle == 0)
						continue;
                    
					// Clears each mob's aggro toward all four hero slots and sets this hero's to
					// the skill point times 100 (1.2 gives 120), pulling the mob onto this hero.
					// Skill 1 reads slot 0 and skill 14 reads slot 1, and only the first four mobs
					// with nonzero m_aggle are affected.
					for(int i=0; i < 4; i++)
						monster.m_agglepoint[i] = 0;
                    
					int point = (int)(((skidx == 1)?m_activeskill[0].get_point():m_activeskill[1].get_point())*100);
					monster.m_agglepoint[m_idnr] = point;
					monster.set_target(gameObject);
					
					monster.set_destination(transform.position.x, transform.position.y);
					if(++j >= 4) break;
				}
				m_runs.play_wave(7);
			}
			break;
			case 2:
			case 7:
			case 19:{
				GameObject target = find_front_enemy();
				if(target != null){
					int point = 0;
					if(skidx == 2){
						point = get_atk(m_activeskill[1]);
						m_runs.play_wave(23);
					}
					else if(skidx == 7){
						point = get_atk(m_activeskill[0]);
						m_runs.play_wave(20);
					}
					else{
						point = get_atk(m_activeskill[0]);
						m_runs.play_wave(5);
					}
					
					GClient tg = target.GetComponent<GClient>();
					tg.set_damage(this, point);
					
					string effname = "prefabs/attackeft00";
					if(skidx == 7){
						effname = "prefabs/punchef";
						tg.addFlag(EF_KNOCKDOWN);
						tg.set_blow_velocity(target.transform.position.x>transform.position.x?1f:-1f, 0, 3, 0.8f);
						m_runs.set_camera_shake(0);
					}
					else if(skidx == 19){
						effname = "prefabs/attackeft01";
						tg.addFlag(EF_BLOW);
						tg.set_blow_velocity(target.transform.position.x>transform.position.x?1f:-1f, 0, 2f, 0.8f);
					}
					else if(skidx == 2){
						tg.addFlag(EF_BLOW);
						tg.set_blow_velocity(target.transform.position.x>transform.position.x?1f:-1f, 0, 2f, 0.8f);
						m_runs.set_camera_shake(1);
					}
					
					GameRuns.create_body_effect(target, effname, 
					(transform.position.x>target.transform.position.x)?40:-40, 10f);
				}
				else{
					// With no enemy in front, only the short skill-running timer is set.
					GameRuns.m_timer_skillrunning = 0.05f;
				}
			}
			break;
			case 4:{// healing light
				m_runs.play_wave(10);
				foreach(GameObject obj in GClient.m_armies){
					GPlayer hero = obj.GetComponent<GPlayer>();
					// Heals every hero by its max HP times slot 0's point (0.2 on 1000 gives 200),
					// through begin_heal, so AntiHeal and aggro apply.
					int point = (int)(hero.m_mhp * m_activeskill[0].get_point());
					begin_heal(obj, point);				
				}
			}
            break;
            case 5:
                {// holy shield
                    // Without a target the caster targets itself. The shield lasts 10 s, or 15
                    // with passive 74, and goes on m_target's GPlayer.
                    if (m_target == null)
                        set_target(gameObject);

                    m_runs.play_wave(7);

                    GPlayer gp = m_target.GetComponent<GPlayer>();
                    float skilltime = 10f;
                    if (find_passiveskill(74)) skilltime += 5f;
                    gp.create_skillevent(GTimeEvent.EType.HolyShield, skilltime, new Color(0.7f, 0.7f, 1f, 1f), m_activeskill[1].get_point(), 0);
                    GameRuns.create_body_effect(m_target, "prefabs/holyshield");
                }
			break;
			case 3:
			case 6:{
				string effname = "";
				// Skill 3 hits mobs in front within 200 units and skill 6 within 1000, both with
				// slot 2's damage and a light blow.
				float range = 1000f;
				if(skidx == 3){
					effname = "prefabs/skilldamage01";
					m_runs.play_wave(15);
					range = 200f;
					m_runs.set_camera_shake(0);
				}
				else if(skidx == 6){
					effname = "prefabs/skilldamage00";
					m_runs.play_wave(12);
					range = 1000f;
				}

				int point = get_atk(m_activeskill[2]);
				foreach(GameObject obj in GClient.m_mobs){
					if(!is_frontage(obj, range))
						continue;

					GClient mc = obj.GetComponent<GClient>();
					mc.set_damage(this, point);
					mc.addFlag(EF_BLOW);
					mc.set_blow_velocity(obj.transform.position.x>transform.position.x?1f:-1f, 0, 1f, 0.8f);
					GameRuns.create_body_effect(obj, effname, 
					(transform.position.x>obj.transform.position.x)?40:-40, 10f);
				}
			}
			break;
			case 8:{
				m_runs.play_wave(7);

				// The duration is slot 1's point times 100 seconds (0.05 gives 5 s), and
				// set_damage ignores every hit meanwhile.
				float skilltime = m_activeskill[1].get_point() * 100f;
				create_skillevent (GTimeEvent.EType.Unrival, skilltime, new Color(1f, 0.7f, 0.7f, 1f), 0, 0);
			}
			break;
			case 9:{
				// Multi-hit punch needing the target in front within 110. Earlier triggers call
				// set_damage with 0 and start pushing unless the target has a bad status. The
				// trigger whose tag contains Last deals slot 2's damage with a strong knockdown.
				if(m_target != null && is_frontage(m_target, 110f)){
					int point = 0;
					string effname = "prefabs/punchef";
					GClient tg = m_target.GetComponent<GClient>();
					if(evt.tag.Contains("Last")){
						m_runs.play_wave(20);
						point = get_atk(m_activeskill[2]);
						effname = "prefabs/skilldamage01";
						m_runs.set_camera_shake(0);
						tg.addFlag(EF_KNOCKDOWN);
						tg.set_blow_velocity(m_target.transform.position.x>transform.position.x?1f:-1f, 0, 7f, 0.8f);
					}
					else{
						m_runs.play_wave(27 + Random.Range(0, 2));
						if(!tg.m_badstatus)
							m_timer_pushing = 0.1f;
					}

					tg.set_damage(this, point);
					tg.set_anim_speed("idle", 1f);
					tg.set_anim_speed("damage", 1f);
					GameRuns.create_body_effect(m_target, effname, 
					(transform.position.x>m_target.transform.position.x)?40:-40, Random.Range(0, 40));
				}
			}
			break;
			case 10:
            case 11:
            {// fire ball , ice ball
				// Spawns the projectile 50 units ahead on the facing side and hands it the target,
				// damage, attacker id and source; skill 10 also tags it as FireBomb.
				if(m_target != null){
					int point = 0;
					string effname = "";
					if(skidx == 10){
						point = get_atk(m_activeskill[0]);
						effname = "prefabs/firebomb01";
                    }
					else if(skidx == 11){
						point = get_atk(m_activeskill[1]);
						effname = "prefabs/iceball";
                    }
					
					Vector3 footpos = transform.position;
					GameObject obj = GameRuns.find_charobj(effname);
					define.Instance.setPosition(obj.transform, 
					((m_velocity.x<0)?-50f:50f)+footpos.x, footpos.y, footpos.z-1f);
					
					GThrow cb = obj.GetComponent<GThrow>();
					if(cb != null){
						cb.set_target(m_target);
						cb.set_atkpoint(point);
						cb.set_skillobject(true);
						cb.set_assailant(m_idnr);
						cb.m_source = m_target.GetComponent<GClient>();
						if(skidx == 10)
							cb.m_identifier = GThrow.TIdentifier.FireBomb;
					}
				}
				else{
					GameRuns.m_timer_skillrunning = 0.05f;
				}
			}
			break;
			case 12:{
				int point = get_atk(m_activeskill[2]);
				// Damages and freezes every mob for 3 s with an ice effect tied to each mob; the
				// sound plays only when any mob exists.
				foreach(GameObject obj in GClient.m_mobs){
					GClient mob = obj.GetComponent<GClient>();
					mob.set_damage(this, point);
					mob.m_statustime = 3f;
					mob.addFlag(EF_FREEZE);
					
					OnceAnimation onf = GameRuns.create_body_effect (obj, "prefabs/icefreeze", 0, 0);
					onf.set_lifetime(3f);
					onf.set_source(mob);
				}
                if (GClient.m_mobs.Length > 0) {
                    m_runs.play_wave(13);
                }
			}
			break;
			case 13:{// strong shield
				float skilltime = 10f;
				float skillpoint = m_activeskill[0].get_point();
				create_skillevent (GTimeEvent.EType.StrongShield, skilltime, new Color(0.7f, 0.7f, 1f, 1f), skillpoint, 0);
			}
			break;
            case 15:
            case 29:
            {
				int point = 0;
				// Circle hit around the caster: skill 15 uses radius 130 and slot 2's damage,
				// skill 29 radius 180 and slot 1's damage.
				float radius = 120f;
				
				if(skidx == 15){
					point = get_atk(m_activeskill[2]);
					m_runs.play_wave(15);
					radius = 130f;
					m_runs.set_camera_shake(0);
				}
				else if(skidx == 29){
					point = get_atk(m_activeskill[1]);
					m_runs.play_wave(11);
					radius = 180f;
				}
				
				foreach(GameObject obj in GClient.m_mobs){
					float dist = define.Instance.get_distance(obj, gameObject);
					if(dist <= radius){
						GClient mc = obj.GetComponent<GClient>();
						mc.addFlag(EF_BLOW);
						mc.set_blow_velocity(obj.transform.position.x>transform.position.x?1f:-1f, 0, 3, 0.8f);
						mc.set_damage(this, point);

						GameRuns.create_body_effect (obj, "prefabs/attackeft02", 0, 0);
					}
				}
			}
			break;
			case 16:
            case 17:
            {
				if(m_target != null){
					GClient tg = m_target.GetComponent<GClient>();
					int point = 0;
					string effname = "";
					if(skidx == 16){
						point = get_atk(m_activeskill[0]);
						effname = "prefabs/arrow01";
						// Arrow 16 sets the target's status time to 3 s, or 6 with passive 87.
						tg.m_statustime = 3f;
                        if (find_passiveskill(87))	
                            tg.m_statustime += 3f;
					}
					else if(skidx == 17){
						point = get_atk(m_activeskill[1]);
						effname = "prefabs/arrow02";
                    }
					
					Vector3 footpos = transform.position;
					GThrow cb = GameRuns.find_charobj(effname).GetComponent<GThrow>();
					define.Instance.setPosition(cb.transform, 
					((m_velocity.x<0)?-50f:50f)+footpos.x, footpos.y+40f, footpos.z-1f);
					
					cb.set_target(m_target);
					cb.set_atkpoint(point);
					cb.set_skillobject(true);
					cb.set_assailant(m_idnr);
				}
				else{
					GameRuns.m_timer_skillrunning = 0.05f;
				}
			}
			break;
			case 18:{
				int point = get_atk(m_activeskill[2]);
				foreach(GameObject obj in GClient.m_mobs){
					GClient mc = obj.GetComponent<GClient>();
					mc.set_damage(this, point);
					mc.addFlag(EF_BLOW);
					mc.set_blow_velocity(obj.transform.position.x>transform.position.x?1f:-1f, 0, 3, 0.8f);

					GameRuns.create_body_effect (obj, "prefabs/skilldamage00", 0f, 0f);
				}
			}
			break;
			case 20:{
				m_runs.play_wave(7);

				// Quickness lasts slot 1's point times 100 s. It adds 0.3 to clip speeds now and
				// to Update's move factor, and update_skillevent removes that when the event ends.
				float skilltime = m_activeskill[1].get_point() * 100f;
				float skval = 0.3f;
				create_skillevent (GTimeEvent.EType.Quickness, skilltime, new Color(0.7f, 0.7f, 1f, 1f), skval, 0);

				set_anim_speed("attack0", m_anim["attack0"].speed + skval);
				set_anim_speed("attack1", m_anim["attack1"].speed + skval);
				set_anim_speed("move", m_anim["move"].speed + skval);
			}
			break;
			case 21:{
				int point = get_atk(m_activeskill[2]);
				foreach(GameObject obj in GClient.m_mobs){
					GClient mc = obj.GetComponent<GClient>();
					if(is_frontage(obj, 130f)){
						mc.set_damage(this, point);
						mc.addFlag(EF_KNOCKDOWN);
						mc.set_blow_velocity(obj.transform.position.x>transform.position.x?1f:-1f, 0, 3, 0.8f);

						GameRuns.create_body_effect (obj, "prefabs/attackeft01", 0f, 10f);
					}
				}

				// Damages and knocks down mobs in front within 130, then dashes 130 units along
				// m_velocity.x, clamped to 50..900. The 0.2 s ShadowCut event moves the hero 600
				// units per second and snaps it to the destination when it ends.
				float destx = transform.position.x + m_velocity.x * 130f;
				if(destx < 50f) destx = 50f;
				if(destx > 900f) destx = 900f;
				set_destination(destx, transform.position.y);
				create_skillevent (GTimeEvent.EType.ShadowCut, 0.2f, new Color(1f, 1f, 1f, 1f), 0, 0);
			}
			break;
			case 22:
			case 23:
			case 24:{
				string effname = null;
				float skilltime = 0f;
				// Here skilleft is the event duration (20 s, 25 with passive 95 or 97) and
				// skilltime the power given to every hero. For example, SongOfWarrior 0.2 adds 20%
				// in get_atk, SongOfPatience cuts damage by that fraction and SongOfBlessing heals
				// that fraction of max HP every 5 s.
				float skilleft = 20f;
				Color clr;
                GTimeEvent.EType skilltype;
				if(skidx == 22){
					skilltime = m_activeskill[0].get_point(); 
					effname = "prefabs/musicef00";
					clr = new Color(1f, 0.9f, 0.9f, 1f);
					skilltype = GTimeEvent.EType.SongOfWarrior;
					if (find_passiveskill(95))
						skilleft += 5f;
				}
				else if(skidx == 23){
					skilltime = m_activeskill[1].get_point();
					effname = "prefabs/musicef01";
					clr = new Color(0.9f, 0.9f, 1f, 1f);
					skilltype = GTimeEvent.EType.SongOfPatience;
					if (find_passiveskill(97))
                        skilleft += 5f;
				}
				else{
					skilltime = m_activeskill[2].get_point();
					effname = "prefabs/musicef02";
					clr = new Color(0.9f, 1f, 0.9f, 1f);
					skilltype = GTimeEvent.EType.SongOfBlessing;
				}
				foreach(GameObject obj in GClient.m_armies){
					GPlayer hero = obj.GetComponent<GPlayer>();
					hero.create_skillevent(skilltype, skilleft, clr, skilltime, 0);
					GameRuns.create_body_effect(obj, effname, 0f, 0f);
				}
			}
			break;
			case 25:
            case 34:
            {
				// Needs the target in front within 120; skill 25 knocks down and skill 34 blows
				// back.
				if(m_target != null && is_frontage(m_target, 120.0f)){
					m_runs.play_wave(23);
					
					int point = get_atk(m_activeskill[0]);
					
					GClient target = m_target.GetComponent<GClient>();
					target.set_damage(this, point);
					target.addFlag(skidx == 25?EF_KNOCKDOWN:EF_BLOW);
					target.set_blow_velocity(m_target.transform.position.x>transform.position.x?1f:-1f, 0, 3, 0.8f);
					
					GameRuns.create_body_effect(m_target, "prefabs/skilldamage01", 0f, 0f);
					m_runs.set_camera_shake(0);
				}
				else{
					GameRuns.m_timer_skillrunning = 0.05f;
				}
			}
			break;
			case 26:{
				// Mobs within 150 units, or 250 with passive 99, get EF_PALSY through a 1-point
				// set_damage, with status time of slot 1's point times 100 s.
				float skilltime = m_activeskill[1].get_point() * 100f;
                float skillwidth = find_passiveskill(99) ? 250f : 150f;
				foreach(GameObject obj in GClient.m_mobs){
					float distance = define.Instance.get_distance(obj.transform.position.x, obj.transform.position.y, 
																transform.position.x, transform.position.y);
					if(distance < skillwidth){
						GClient target = obj.GetComponent<GClient>();
						target.addFlag(EF_PALSY);
						target.set_damage(this, 1);
						target.m_statustime = skilltime;

						GameRuns.create_body_effect(obj, "prefabs/murderous", 0f, 10f);
					}
				}
			}
			break;
            case 27:
                {
                    GameObject found = find_front_enemy();
                    if (found != null)
                    {
                        // Each trigger deals a fifth of slot 2's damage, and the trigger whose tag
                        // contains Last also knocks down.
                        int point = get_atk(m_activeskill[2]) / 5;
                        GClient monster = found.GetComponent<GClient>();
                        monster.set_damage(this, point);
                        monster.set_anim_speed("idle", 1f);
                        monster.set_anim_speed("damage", 1f);
                        if (evt.tag.Contains("Last"))
                        {
                            m_runs.play_wave(23);
                            monster.addFlag(EF_KNOCKDOWN);
                            monster.set_blow_velocity(found.transform.position.x > transform.position.x ? 1f : -1f, 0, 3, 0.8f);
                        }

                        GameRuns.create_body_effect(found, "prefabs/attackeft04",
                        (transform.position.x > found.transform.position.x) ? 40 : -40, Random.Range(0, 40));
                        m_runs.set_camera_shake(1);
                    }
                }
                break;
            case 28:{
				m_runs.play_wave(7);
				
				float skilltime = 10f;
				float skillpoint = m_activeskill[0].get_point();
				create_skillevent (GTimeEvent.EType.HolyShield, skilltime, new Color(0.7f, 0.7f, 1f, 1f), skillpoint, 0);
			}
			break;
			case 30:{//silver shield
				float skilltime = 10f;
				float skillpoint = m_activeskill[2].get_point();
				if(find_passiveskill(102))
					skilltime += 5f;

				// Gives every hero a HolyShield with slot 2's power for 10 s, or 15 with passive
				// 102.
				foreach(GameObject obj in GClient.m_armies){
					GPlayer hero = obj.GetComponent<GPlayer>();
					hero.create_skillevent (GTimeEvent.EType.HolyShield, skilltime, new Color(0.7f, 0.7f, 1f, 1f), skillpoint, 0);
					GameRuns.create_body_effect(obj, "prefabs/holyshield");
				}
			}
			break;
            case 31:
            case 32:
            {// stun bonk, skyfire laser
				// Only the effect is spawned here, with this hero as source; the damage of skills
				// 31 and 32 is dealt in active_skill_afterEffect, keyed by m_skillindex.
				if(m_target != null){
					if(skidx == 31){
						OnceAnimation onc = GameRuns.create_body_effect (m_target, "prefabs/lightning", 0f, 0f);
						onc.set_source(this);
						m_runs.play_wave(16);
					}
					else if(skidx == 32){
						OnceAnimation onc = GameRuns.create_body_effect (m_target, "prefabs/explosionef", 0f, 0f);
						onc.set_source(this);
						m_runs.play_wave(9);
					}
				}
				else{
					GameRuns.m_timer_skillrunning = 0.05f;
				}
			}
			break;
            case 33:
                {// meteor storm
                    GameObject obj = GameRuns.find_charobj("prefabs/meteo");
                    OnceAnimation onc = obj.GetComponent<OnceAnimation>();
                    onc.initialize(false);
                    // The meteor effect is placed at a fixed scene position with this hero as
                    // source; its damage is also dealt in active_skill_afterEffect.
                    onc.set_position(new Vector3(468f, -359f, 14.5f));
                    onc.set_source(this);
                }
			break;
			case 35:{
				float skilltime = 10f;
				// Self-only SongOfWarrior whose power is slot 1's point minus 1, so a point of 1.3
				// adds 30% attack for 10 s, or 15 with passive 107.
				float skillpoint = m_activeskill[1].get_point() - 1f;
				if (find_passiveskill(107)) skilltime += 5f;
				create_skillevent(GTimeEvent.EType.SongOfWarrior, skilltime, new Color(1f, 0.6f, 0f, 1), skillpoint, 0);
			}
			break;
			case 36:{
				m_runs.play_wave(15);
				m_runs.set_camera_shake(0);

				int point = get_atk(m_activeskill[2]);
				foreach(GameObject obj in GClient.m_mobs){
					// Blows back and damages every mob closer than 150 units with slot 2's damage.
					float dist = define.Instance.get_distance(gameObject, obj);
					if(dist < 150f){
						GClient mc = obj.GetComponent<GClient>();
						mc.addFlag(EF_BLOW);
						mc.set_blow_velocity(obj.transform.position.x>transform.position.x?1f:-1f, 0, 2f, 0.8f);
						mc.set_damage(this, point);
					}
				}
			}
			break;
		}
	}
	
    /// <summary>
    /// Deals the delayed damage of effect-based skills, chosen by m_skillindex from the last
    /// StartSkill. Skill 31 hits the target, skill 32 hits every mob within 110 of the target
    /// (knockdown with passive 104), and skill 33 hits every mob.
    /// </summary>
    public void active_skill_afterEffect(){
		switch(m_skillindex){
			case 31:
				if(m_target != null){
					int point = get_atk(m_activeskill[0]);
					GClient tg = m_target.GetComponent<GClient>();
					tg.set_damage(this, point);
					tg.addFlag(EF_BLOW);
					tg.set_blow_velocity(m_target.transform.position.x>transform.position.x?1f:-1f, 0, 2f, 0.8f);
				}
			break;
			case 32:
				if(m_target != null){
					int point = get_atk(m_activeskill[1]);
					foreach(GameObject obj in GClient.m_mobs){
						float dist = define.Instance.get_distance(m_target, obj);
						if(dist < 110f){
							GClient mc = obj.GetComponent<GClient>();
							if(find_passiveskill(104))
								mc.addFlag(EF_KNOCKDOWN);
							else
								mc.addFlag(EF_BLOW);
							mc.set_blow_velocity(obj.transform.position.x>transform.position.x?1f:-1f, 0, 2f, 0.8f);
							mc.set_damage(this, point);
						}
					}
				}
			break;
			case 33:{
				int point = get_atk(m_activeskill[2]);
				foreach(GameObject obj in GClient.m_mobs){
					GClient mc = obj.GetComponent<GClient>();
					mc.addFlag(EF_BLOW);
					mc.set_blow_velocity(obj.transform.position.x>transform.position.x?1f:-1f, 0, 2f, 0.8f);
					mc.set_damage(this, point);
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Returns to Idle when the attack clip ends, unless the state already changed or the hero is
	/// dead.
	/// </summary>
	public override void EndAttack(){
        if (m_changestate != State.Attack || m_chp <= 0)
			return;

        set_anim (State.Idle, "idle");
	}
	
	/// <summary>
	/// Restores the landscape colour even for a dead hero, then idles and clears any queued skill.
	/// </summary>
	public override void EndSkill(){
		m_runs.return_landscapecolor ();
		if(m_chp <= 0)
			return;

		set_anim (State.Idle, "idle");
		m_haveto_skill = 0;
	}
	
	/// <summary>
	/// Starts the 2 s fade that Update's Died case runs.
	/// </summary>
	public override void EndDied ()
    {
		m_timer_died = 2.0f;
		m_haveto_skill = 0;
	}
	
	/// <summary>
	/// After a damage reaction, a hero of any atype except 1 with no target turns on the first mob
	/// that is targeting it.
	/// </summary>
	public override void EndDamage(){
        if (m_changestate != State.Damage || m_chp <= 0)
			return;

		set_anim (State.Idle, "idle");
		
		if(m_atype != 1 && m_target == null){
			foreach(GameObject obj in GClient.m_mobs){
				GClient mob = obj.GetComponent<GClient>();
				if(mob.m_target == gameObject){
					set_target(obj);
					break;
				}
			}
		}
	}
	
	public override void EndDown(){
        if (m_changestate != State.Down || m_chp <= 0)
			return;

        set_anim (State.Idle, "idle");
	}

    /// <summary>
    /// Plays the sound whose index follows PlaySound_ in the tag.
    /// </summary>
    public override void PlaySound(string strTag){
        int idx = define.Instance.GetIndexFromString(strTag, "PlaySound_");
        m_runs.play_wave(idx);
    }

    /// <summary>
    /// Drops the first 11 characters of the tag and spawns the rest as a prefab under prefabs/ at
    /// the hero's x and y, at z 27.1.
    /// </summary>
    void CreateAnim(string strTag) {
        string name = strTag.Substring(11);

        if (name != null) {
            GameObject obj = GameRuns.find_charobj("prefabs/" + name);
            OnceAnimation onc = obj.GetComponent<OnceAnimation>();
            onc.initialize(false);
            onc.set_position(new Vector3(transform.position.x, transform.position.y, 27.1f));
        }
    }

    /// <summary>
    /// Shakes the camera with the index that follows CamShake in the tag.
    /// </summary>
    void CamShake(string strTag){
        int idx = define.Instance.GetIndexFromString(strTag, "CamShake");
        m_runs.set_camera_shake(idx);
    }

    /// <summary>
    /// Warp steps come from clip triggers. A tag containing End moves the hero to m_destination and
    /// shows its shadow. One containing Idle ends the warp state. Any other warp tag plays the warp
    /// sound and hides the shadow.
    /// </summary>
    void MoveWarp(UserTriggerEvent evt){
        if (evt.tag.Contains("End")){
            define.Instance.setPosition(transform, m_destination.x, m_destination.y, transform.position.z);
            m_shadow.SetActive(true);
        }
        else if (evt.tag.Contains("Idle")) {
            set_anim(State.Idle, "idle");
        }
        else{
            m_runs.play_wave(43);
            m_shadow.SetActive(false);
        }
    }
}

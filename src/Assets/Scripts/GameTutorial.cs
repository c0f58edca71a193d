/*
 * Runs a scripted tutorial battle scene. Awake clears the static state shared through GPlayer,
 * GClient and GameRuns, and Start spawns the heroes, markers and pooled effect objects. Each
 * frame, Update re-reads the tagged armies and mobs. It then turns touches into hero selection,
 * drag targeting and move orders, and calls the skill, timer, attack-slot and tutorial-step
 * helpers. The counter m_step_explaian drives the lesson. A tap on the explanation panel
 * (onClickExplain) sets up the current step and switches to Run. update_tutorial watches for that
 * step's goal and calls set_explaianText, which moves to the next step and returns to Explain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EasyMotion2D;
using SmoothMoves;


/// <summary>
/// Scene controller derived from GameBasic. It overrides that base's hooks (play_wave,
/// set_camera_shake, run_skillanim, set_die_hero, create_enemy and others) for the tutorial.
/// </summary>
public class GameTutorial : GameBasic
{
    public AudioSource m_bgm;
    /// <summary>
    /// Sound table indexed by the idx passed to play_wave; m_overlapsnd holds a matching cooldown
    /// for each entry.
    /// </summary>
    public AudioClip[] m_snd;
    public UIImageButton    m_butActiveSkill;
    public UISlider         m_slidActiveskill;
    /// <summary>
    /// Needs at least two entries: index 1 does all touch raycasts and world/screen conversions,
    /// and both are handed to CameraShake.
    /// </summary>
    public EasyMotion2D.Camera2D[]    m_camera;
    public Camera           m_uicamera;
    /// <summary>
    /// m_cameras[0] tests touches against the move area; the whole array goes to SubmitScreenRatio.
    /// </summary>
    public Camera[]         m_cameras;
    /// <summary>
    /// m_panels[1] is the full-screen tutorial touch panel; its collider is enabled only while an
    /// explanation is waiting for a tap.
    /// </summary>
    public UIPanel[]        m_panels;
    public UISysFontLabel m_strExplaian;
    /// <summary>
    /// Its collider limits where the drag marker may be placed (see restriction_dragfocus).
    /// </summary>
    public GameObject m_moveArea;
    public GameObject m_objLeftTop;

    /// <summary>
    /// Pulse timer for the skill button. It is set to 0.5 and Update drains it five times faster
    /// than real time, so a pulse lasts 0.1 s.
    /// </summary>
    float m_skillclicktimer;
    /// <summary>
    /// Scratch buffer holding the attackers of one target inside update_adjust_attposition; it has
    /// ten slots.
    /// </summary>
    GClient[] m_selection = new GClient[10];

    /// <summary>
    /// Largest screen distance the finger has moved from m_touchbegin during the current touch;
    /// dragging starts once it passes 20.
    /// </summary>
    private float   m_touchlength;
	private Vector3 m_touchpoint = new Vector3();
	private Vector3 m_touchbegin = new Vector3();

    private bool    m_touchdown;
    /// <summary>
    /// Reset at the start of every Update and set when the press lands on any UIImageButton, so
    /// world touch handling skips that frame.
    /// </summary>
    private bool    m_buttondown;
    /// <summary>
    /// True when the current touch began on a selectable army actor; only such touches can drag out
    /// a move or target order.
    /// </summary>
    private bool    m_touchchar;
    private GameObject  m_herofocus;
    private BoneAnimation m_dragfocus;
    private LineRenderer m_lineRenderer;
    
    private int m_takecoin;
    private int m_takecatnip;
    /// <summary>
    /// Per-sound cooldown in seconds; LateUpdate counts each entry down to zero, and play_wave
    /// plays a sound only while its entry is exactly zero.
    /// </summary>
    private float[] m_overlapsnd;
    private EasyMotion2D.SpriteRenderer     m_landspace;
    
    /// <summary>
    /// ActionSkill id of a skill whose 0.6 s wind-up is running; 0 means none, which update_skill
    /// treats as the signal to resume all actors.
    /// </summary>
    private int m_startskillidx;
    /// <summary>
    /// Slot index of the clicked skill, passed to run_skillanim or stored (plus one) in
    /// m_haveto_skill.
    /// </summary>
    private int m_skillindex;
    private int m_flashtype;
    private CameraShake m_camshake;
    /// <summary>
    /// Seeded in Awake with a random value from 0 to 5; create_enemy uses and increments it when
    /// sametime is true.
    /// </summary>
    private int m_appearcount;
    /// <summary>
    /// While true, update_timer brightens the landscape each frame until it is back to full white.
    /// </summary>
    private bool m_landscape_color_white;
    private TutorialState m_state;
    private Vector3[] m_camposition = new Vector3[2];
    /// <summary>
    /// Current tutorial step; the explanation text id is 595 plus this value, so step 0 shows
    /// string 595 and step 17 shows 612.
    /// </summary>
    private int     m_step_explaian;
    private GameObject m_handfocus;
    private GameObject m_handskill;
    /// <summary>
    /// Goal circles taken from the pool by onClickExplain in step 1; update_tutorial measures hero
    /// distances against them.
    /// </summary>
    private GameObject[] m_circle = new GameObject[2];
    private Vector3[] m_position = new Vector3[2];
    /// <summary>
    /// Direction flag for the step 9 hand animation: an even value moves the hand forward along the
    /// path, an odd value moves it back.
    /// </summary>
    private int m_handfocus_flag;
    
    /// <summary>
    /// Set to 1.0 when a drag is released. OnGUI drains it at double speed, so the drag marker
    /// stays about half a second.
    /// </summary>
    private float m_timer_dragfocus;
    /// <summary>
    /// Delay before the WhiteFlash effect fires after a flash skill starts; update_timer counts it
    /// down.
    /// </summary>
    private float m_timer_whiteflash;
    private float m_timer_starttutorial;
    private float m_timer_handmove;
    /// <summary>
    /// Step timer. It counts up during steps 3 and 12 and counts down during step 15, where
    /// onClickActiveSkill starts it at 4.0.
    /// </summary>
    private float m_timer_tutorial;
    

	/// <summary>
	/// Statics on GPlayer, GClient and GameRuns outlive a scene, so they are cleared here before
	/// anything in this scene reads them.
	/// </summary>
	private void Awake()
	{
        GPlayer.m_selecthero = null;
        GameRuns.m_timer_skillrunning = 0.0f;
        GameRuns.m_state = GameRuns.GameState.Ready;
        // The integer overload excludes the upper bound, so this yields 0 to 5.
        m_appearcount = UnityEngine.Random.Range(0, 6);
        
        GClient.m_armies = null;
        GClient.m_mobs = null;
        GPlayer.m_chivalry = null;

        // Sized to match m_snd so one index addresses both the clip and its cooldown.
        m_overlapsnd = new float[m_snd.Length];

        // The define singleton is initialized only when _appstarted is not yet set; option and
        // save data are read again on every load of this scene.
        if(!define._appstarted)
        {
            define.Instance.initialize();
        }

        define.Instance.read_option();
        define.Instance.read_information();

        BattleData.initialize();
        
        // New pool for prepare_resources; OnDestroy sets it back to null.
        GameRuns.m_prefabs = new System.Collections.Generic.List<GameObject>();

        m_camposition[0] = m_camera[0].transform.position;
        m_camposition[1] = m_camera[1].transform.position;
        GameRuns.m_texhp = Resources.Load("data/hp") as Texture2D;
        GPlayer.m_uimode = false;
        
        // The scene opens in Entry; Update waits 6 s before showing the first explanation.
        m_state = TutorialState.Entry;

        // 배너 안뜬다면
        if(!define._isEnableBanner)
        {
            // Moves the top-left UI group when banners are disabled.
            m_objLeftTop.transform.localPosition = new Vector3(0, 60, 0);
        }
	}

	/// <summary>
	/// Builds the scene objects. Heroes must exist before prepare_resources fills the pool, and the
	/// loading screen is stopped only after both are done.
	/// </summary>
	private void Start()
	{
		define.Instance.PlayBGM(m_bgm);
        
        GameObject obj = (GameObject)Instantiate(Resources.Load("prefabs/landscape00"));
		// The landscape's SpriteRenderer colour is what set_landscape_color and update_timer dim
		// and brighten.
		m_landspace = obj.GetComponent<EasyMotion2D.SpriteRenderer>();
        
        m_herofocus = Instantiate(Resources.Load("prefabs/herochoiced")) as GameObject;
        m_herofocus.SetActive(false);
        
        GameObject temp = Instantiate(Resources.Load("prefabs/dragfocus")) as GameObject;
        temp.SetActive(false);
        // Kept as a BoneAnimation so SetMeshColor can recolour the marker by target type during a
        // drag.
        m_dragfocus = temp.GetComponent<BoneAnimation>();
        
        m_handskill = Instantiate(Resources.Load("prefabs/tutorial_skill")) as GameObject;
        m_handskill.SetActive(false);
        
        Shader additive = Resources.Load("data/MyAdditive") as Shader;
        // Two-point line from the selected-hero marker to the drag marker, updated in OnGUI and
        // collapsed to the origin when the drag marker hides.
        m_lineRenderer = gameObject.AddComponent<LineRenderer>();
        m_lineRenderer.material = new Material(additive);
        m_lineRenderer.SetColors(Color.green, Color.green);
        m_lineRenderer.SetWidth(3.5f, 3.5f);
        m_lineRenderer.SetVertexCount(2);

        // 스킬 쓰는 튜토리얼 전까지 숨김
        m_butActiveSkill.gameObject.SetActive(false);
        m_slidActiveskill.gameObject.SetActive(false);
        
        // panel[1] : 튜토리얼 터치용 패널
        // 설명 나오기 전까지 막음
        define.Instance.set_active_collider(m_panels[1].gameObject, false);
        
        GPlayer.m_uimode = false;
        // Hero slots. The loop indexes this array by player index, so it relies on define._players
        // holding at most four entries.
        Vector3[] pos = new Vector3[] 
        { 
            new Vector3(480, -320, 100), 
            new Vector3(276, -320, 10), 
            new Vector3(480, -466, 10),
            new Vector3(276, -466, 10)
        };
        
        for(int i = 0; i < define._players.Count; i++)
        {
            bool playerobj_cached = false;
            // Hero objects survive scene loads through DontDestroyOnLoad. A reused one is flagged
            // with m_disable_changeequip, while a new one is created from a prefab such as
            // "prefabs/army03" for player id 3.
            if(define.Instance.m_players[i] == null)
            {
                define.Instance.m_players[i] = Instantiate(Resources.Load(string.Format("prefabs/army{0:00}", define._players[i]))) as GameObject;
                DontDestroyOnLoad(define.Instance.m_players[i]);
            }
            else
            {
                playerobj_cached = true;
            }
            
            define.Instance.m_players[i].SetActive(true);
		    // Each hero is placed 600 units left of its slot and mirrored on x. The slot at x 480
		    // ends up at world x -120, while create_army still receives the unshifted slot
		    // position.
		    define.Instance.setPosition(define.Instance.m_players[i].transform, pos[i].x - 600, pos[i].y, pos[i].z);
            define.Instance.setScale(define.Instance.m_players[i].transform, -1.0f, 1.0f, 1.0f);
            GPlayer player = define.Instance.m_players[i].GetComponent<GPlayer>();
            player.m_disable_changeequip = playerobj_cached;
            player.create_army(i, pos[i]);
            player.initialize();
        }

        prepare_resources();

        AutoFade.Instance.stop_loading();

        define.Instance.SubmitScreenRatio(m_cameras);
	}

	private void OnDestroy()
	{
        GameRuns.m_texhp = null;
        GameRuns.m_prefabs = null;
	}

	/// <summary>
	/// Fills GameRuns.m_prefabs with one inactive instance of each effect and of two monster
	/// prefabs. It must run after Awake creates that list.
	/// </summary>
	private void prepare_resources()
	{
        string[] effect_path =
        {
            "heal",
            "attackeft00",
            "attackeft01",
            "attackeft02",
            "attackeft03",
            "attackeft04",
            "skillready",
            "tutorial_circle",
            "tutorial_hand"
        };
        foreach(string val in effect_path)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("prefabs/" + val));
            go.SetActive(false);
            GameRuns.m_prefabs.Add(go);
        }

        string[] player_path =
        {
            "prefabs/m00",
            "prefabs/m02"
        };
        foreach(string val in player_path)
        {
            // Monster instances start far off-screen at x -10000 as well as inactive.
            GameObject go = (GameObject)Instantiate(Resources.Load(val), new Vector3(-10000.0f, 0.0f, 10.0f), Quaternion.identity);
            go.SetActive(false);
            GameRuns.m_prefabs.Add(go);
        }
	}

	/// <summary>
	/// Orders objects by ascending world y, for example y -466 before y -320.
	/// </summary>
	int compare_sort(GameObject a, GameObject b)
	{
		if(a.transform.position.y < b.transform.position.y)
			return -1;
		if(a.transform.position.y > b.transform.position.y)
			return 1;
		return 0;
	}
	
	/// <summary>
	/// Starts the gradual return of the landscape to white instead of snapping it.
	/// </summary>
	public override void return_landscapecolor()
	{
        m_landscape_color_white = true;
	}

	/// <summary>
	/// Replaces any running shake. update_timer drops it once updae_timer returns true, and
	/// onClickActiveSkill refuses to fire while one exists.
	/// </summary>
	public override void set_camera_shake(int type)
	{
		m_camshake = null;
        m_camshake = new CameraShake();
        m_camshake.initialize(m_camera[0], m_camera[1], type);
	}
	
	/// <summary>
	/// Finds the first living actor under m_touchpoint, so callers must set m_touchpoint first.
	/// "Army" searches armies and any other string searches mobs. The shared static array is sorted
	/// in place by y, so when colliders overlap the actor with the smaller world y wins. Actors
	/// with zero or negative HP are skipped.
	/// </summary>
	GameObject check_touch_actor(string strTag)
	{
		Array.Sort(strTag == "Army" ? GClient.m_armies : GClient.m_mobs, compare_sort);
        GameObject[] objs = strTag == "Army" ? GClient.m_armies : GClient.m_mobs;
        RaycastHit hit;
        // The ray comes from the second Camera2D, the same camera GetScreenPosition and the
        // auto-select code use.
        Ray ray = m_camera[1].camera.ScreenPointToRay(m_touchpoint);
		if (objs != null && objs.Length > 0)
		{
			foreach (GameObject ob in objs)
			{
                GClient ac = ob.GetComponent<GClient>();
                
				// 체력이 없으면 선택하지 않는다.
				if (ac.m_chp <= 0)
					continue;

                if (ob.collider.Raycast(ray, out hit, 100000.0f))
				{
					return ob;
				}
			}
		}
		return null;
	}

    public Vector3 GetScreenPosition(Vector3 source)
    {
        return m_camera[1].camera.WorldToScreenPoint(source);
    }

	/// <summary>
	/// Keeps the hero marker, drag marker and connecting line in step with the actors. OnGUI can
	/// run several times per frame, so the countdown is tied to Repaint events only.
	/// </summary>
	void OnGUI()
	{
        // Nothing to draw until Start has created the drag marker.
        if (m_dragfocus == null)
            return;

        if (GPlayer.m_selecthero != null)
        {
            Vector3 pos = GPlayer.m_selecthero.transform.position;
            define.Instance.setPosition(m_herofocus.transform, pos.x, pos.y, pos.z + 0.3f);
        }
		
		// The line is drawn while the release timer runs or while both markers are visible, always
		// at z 27.
		if (m_timer_dragfocus > 0 || (m_dragfocus.gameObject.activeSelf && m_herofocus.activeSelf))
        {
            Vector3 start = m_herofocus.transform.position;
            start.z = 27;
            Vector3 end = m_dragfocus.transform.position;
            end.z = 27;
			m_lineRenderer.SetPosition(0, start);
			m_lineRenderer.SetPosition(1, end);
        }
		
		if (m_timer_dragfocus > 0.0f && Event.current.type == EventType.Repaint)
		{
			// Doubled so the 1.0 set by onTouchEnd lasts about 0.5 s.
			m_timer_dragfocus -= Time.deltaTime * 2.0f;
			if (m_timer_dragfocus <= 0.0f)
			{
				// On expiry the drag marker hides and both line points go to the origin, which
				// removes the line.
				m_dragfocus.gameObject.SetActive(false);
				m_lineRenderer.SetPosition(0, new Vector3(0.0f, 0.0f, 0.0f));
				m_lineRenderer.SetPosition(1, new Vector3(0.0f, 0.0f, 0.0f));
			}
			
			// PingPong over 0.8 makes the marker pulse between scale 1.0 and 1.8; with 0.9 left,
			// the timer maps to 0.7 and the scale is 1.7.
			float timer = Mathf.PingPong(m_timer_dragfocus, 0.8f);
            define.Instance.setScale(m_dragfocus.transform, 1.0f + timer, 1.0f + timer, 27.0f);
            
            if (GPlayer.m_selecthero != null)
            {
                GClient character = GPlayer.m_selecthero.GetComponent<GClient>();
                // While fading, the marker follows the selected hero's current target rather than
                // staying where the finger was released.
                if (character.m_target != null)
                {
                    Vector3 pos = character.m_target.transform.position;
                    define.Instance.setPosition(m_dragfocus.transform, pos.x, pos.y, 27.0f);
                }
            }
		}
	}

	/// <summary>
	/// Starts a skill's cast animation: the landscape is dimmed to half brightness,
	/// GameRuns.m_timer_skillrunning is set to the skill's runtime, and every actor except the
	/// caster is paused. update_skill resumes them when that timer expires.
	/// </summary>
	public override void run_skillanim(GPlayer plr, int indexskill)
	{
		set_landscape_color(0.5f, 0.5f, 0.5f);
        
        // The animation state is found by offset from Skill0: slot 1 gives state Skill0 + 1 with
        // clip "skill1".
        plr.set_anim((GClient.State)((int)GClient.State.Skill0 + indexskill), "skill" + indexskill);
        GameRuns.m_timer_skillrunning = plr.m_activeskill[indexskill].runtime;
        
        int idx = plr.m_activeskill[indexskill].idx;
		
		// Flash skills only arm a delay here; update_timer starts the WhiteFlash when
		// m_timer_whiteflash reaches zero.
		if(idx == (int)ActionSkill.WhiteFlash)
		{
			m_timer_whiteflash = 1.5f;
            m_flashtype = (int)WhiteFlash.FlashType.IceAge;
		}
		else if(idx == (int)ActionSkill.BlueFlash)
		{
			m_timer_whiteflash = 1.1f;
            m_flashtype = (int)WhiteFlash.FlashType.BlueSky;
		}
		else if(idx == (int)ActionSkill.MoveJump)
		{
            // MoveJump reads the caster's target, so it expects plr.m_target to be set.
            GClient taget = plr.m_target.GetComponent<GClient>();
			plr.create_skillevent(GTimeEvent.EType.JumpBegin, 0.9f, new Color(1, 1, 1, 1), 0, taget.m_idnr);
		}
		
		set_actors_animpause(true);
        plr.set_anim_pause(false);
        
		// Clearing the pending id makes the next expiry of the running timer take the resume
		// branch in update_skill.
		m_startskillidx = 0;
	}

	/// <summary>
	/// Updates the cooldown slider and finishes the two-phase skill start. onClickActiveSkill arms
	/// a 0.6 s wind-up with m_startskillidx set. When that expires, the skill either runs now
	/// through run_skillanim or is queued on the hero through m_haveto_skill. When a run started by
	/// run_skillanim expires, all actors resume.
	/// </summary>
	void update_skill()
	{
        if (GPlayer.m_selecthero == null)
			return;
			
        GPlayer selecthero = GPlayer.m_selecthero.GetComponent<GPlayer>();
        if (selecthero.m_activeskill[0].Lv > 0)
        {
            // The slider shows the remaining cooldown fraction: with 3 s elapsed of a 12 s
            // cooldown it reads 1 - 3/12 = 0.75, and once elapsed time passes the cooldown the
            // value is clamped to 0.
            m_slidActiveskill.sliderValue = 1.0f - (selecthero.m_timer_skill[0] / selecthero.m_activeskill[0].cooltime);
            if (m_slidActiveskill.sliderValue < 0.0f)
                m_slidActiveskill.sliderValue = 0.0f;

            if (!m_slidActiveskill.gameObject.activeSelf && m_slidActiveskill.sliderValue > 0.0f)
                m_slidActiveskill.gameObject.SetActive(true);

            // When the hero signals its skill, the slider hides and the button pulse restarts.
            if (selecthero.m_sign_skill[0] > 0)
            {
                m_slidActiveskill.gameObject.SetActive(false);
                m_skillclicktimer = 0.5f;
            }
        }

        if (GameRuns.m_timer_skillrunning > 0.0f)
        {
            GameRuns.m_timer_skillrunning -= Time.deltaTime;
            if (GameRuns.m_timer_skillrunning <= 0.0f)
            {
                GameRuns.m_timer_skillrunning = 0.0f;
                int type = 0;
                if (m_startskillidx > 0)
                {
                    // For these skill ids, type becomes 1 and the skill is queued, unless
                    // is_frontage reports true for the target at the hero's range, which makes
                    // type 2. Any other id keeps type 0. Types 0 and 2 both run the animation
                    // immediately.
                    int[] checkskill = new int[]
                    {
                        (int)ActionSkill.SelfRangeAttackDie,
                        (int)ActionSkill.SelfRangeAttack,
                        (int)ActionSkill.CanPrisonSelfRangeAttack,
                        (int)ActionSkill.GoodBadStatus,
                        (int)ActionSkill.SelfRangeHeal,
                        (int)ActionSkill.MoveJump,
                        (int)ActionSkill.GoodBadStatusRangeHealDel,
                        (int)ActionSkill.SelfRangeAttackDel,
                    };
                    for (int i = 0; i < checkskill.Length; i++)
                    {
                        if (checkskill[i] == m_startskillidx)
                        {
                            type = 1;
                            if (selecthero.is_frontage(selecthero.m_target, selecthero.m_range))
                                type = 2;
                            break;
                        }
                    }
                    
                    m_startskillidx = 0;
                    
                    if (type == 1)
                    {
                        // Stored as slot plus one, so 0 keeps meaning no queued skill, the same
                        // value onTouchEnd writes when cancelling.
                        selecthero.m_haveto_skill = m_skillindex + 1;
                        m_landscape_color_white = true;
                        set_actors_animpause(false);
                    }
                    else
                    {
                        run_skillanim(selecthero, m_skillindex);
                    }
                }
                else
                {
                    m_landscape_color_white = true;
                    set_actors_animpause(false);
                }
            }
        }
	}

	/// <summary>
	/// Drives three independent effects: the delayed white flash, the camera shake lifetime and the
	/// landscape fade back to white.
	/// </summary>
	void update_timer()
	{
		if(m_timer_whiteflash > 0.0f)
		{
			m_timer_whiteflash -= Time.deltaTime;
			if(m_timer_whiteflash <= 0.0f)
			{
				m_timer_whiteflash = 0.0f;
                
                GameObject go = GameRuns.find_charobj("prefabs/whiteef");
                WhiteFlash wf = go.GetComponent<WhiteFlash>();
                wf.initialize((WhiteFlash.FlashType)m_flashtype);
			}
		}

        if (m_camshake != null && m_camshake.updae_timer())
        {
            m_camshake = null;
        }
        
		if(m_landscape_color_white)
		{
			// Brightens at 3 units per second; from the 0.5 dim used by skills, it passes 1.0
			// after about 0.17 s.
			float change = Time.deltaTime * 3.0f;
			m_landspace.color.r += change;
			m_landspace.color.g += change;
			m_landspace.color.b += change;
            if (m_landspace.color.r > 1.0f)
            {
                // set_landscape_color only clears the flag for values below 1, so the flag is
                // cleared explicitly here.
                set_landscape_color(1.0f, 1.0f, 1.0f);
                m_landscape_color_white = false;
            }
		}
	}
    
	/// <summary>
	/// Spreads attackers around their target. It runs once with armies attacking mobs and once with
	/// mobs attacking armies. A target with one attacker lets that attacker choose its own spot.
	/// With several attackers, each in turn takes the nearest free slot of four around the target,
	/// and that slot is removed so no two share it.
	/// </summary>
	void update_adjust_attposition()
	{
        List<Vector2> posadjust = new List<Vector2>();
		for(int k = 0; k < 2; k++)
		{
            GameObject[] targets = (k == 0 ? GClient.m_mobs : GClient.m_armies);
            GameObject[] attackers = (k == 0 ? GClient.m_armies : GClient.m_mobs);
            
		    // Cleared once per side; for each target, only the first selectcount entries are read
		    // after being written.
		    for(int m = 0; m < 10; m++) m_selection[m] = null;
            
			foreach(GameObject target in targets)
			{
				int selectcount = 0;
				foreach(GameObject attacker in attackers)
				{
					GClient client = attacker.GetComponent<GClient>();
					if(client.m_target == target)
					{
						m_selection[selectcount++] = client;
					}
				}
				
				if(selectcount > 0)
				{
					if(selectcount == 1)
					{
						m_selection[0].find_normal_attposition();
					}
					else
					{
						posadjust.Clear();
						// Offsets from the target, two on each side. An attacker at (90, 20)
						// relative to the target picks (95, 26) first, and the next attacker
						// chooses among the remaining three.
						posadjust.Add(new Vector2(95, 26));
						posadjust.Add(new Vector2(85, -26));
						posadjust.Add(new Vector2(-95, 26));
						posadjust.Add(new Vector2(-85, -26));
						
                        for(int i = 0; i < selectcount; i++)
                        {
                            int index = -1;
                            float resultdistance = 10000;
                            Vector3 attackerpos = m_selection[i].transform.position;
                            
                            for(int m = 0; m < posadjust.Count; m++)
                            {
                                float distance = define.Instance.get_distance(attackerpos.x, attackerpos.y, target.transform.position.x + posadjust[m].x, target.transform.position.y + posadjust[m].y);
                                if (distance < resultdistance)
                                {
                                    index = m;
                                    resultdistance = distance;
                                }
                            }

                            // Once all four slots are taken, index stays -1 and the extra
                            // attackers keep whatever position they had.
                            if (index > -1)
                            {
                                m_selection[i].set_attposition(target.transform.position.x + posadjust[index].x, target.transform.position.y + posadjust[index].y);
                                m_selection[i] = null;
                                posadjust.RemoveAt(index);
                            }
                        }
					}
				}
			}
		}
        
        posadjust = null;
	}

    /// <summary>
    /// Ends a Run phase. It hides the hand and circles, re-enables the touch panel so the next tap
    /// reaches onClickExplain, and shows text 595 plus the step. If the selected hero is among the
    /// armies, set_die_hero is used to clear the selection and its skill UI.
    /// </summary>
    void set_explaianText()
    {
        m_state = TutorialState.Explain;
        
        if (m_handfocus != null)
        {
            m_handfocus.SetActive(false);
        }

        if (m_circle[0] != null)
        {
            m_circle[0].SetActive(false);
        }

        if (m_circle[1] != null)
        {
            m_circle[1].SetActive(false);
        }

        define.Instance.set_active_collider(m_panels[1].gameObject, true);
        m_strExplaian.Text = define.Instance.get_string(595 + m_step_explaian);
        
        foreach (GameObject hero in GClient.m_armies)
        {
            if (hero == GPlayer.m_selecthero)
            {
                set_die_hero(hero);
            }
        }
    }
    
    /// <summary>
    /// Places the hint hand between two points. Each endpoint is raised by its own height, and the
    /// hand sits just in front of p2 in z. The hand shows only when the points are more than 100
    /// apart and the selected hero is not already moving or attacking, or holding a target when its
    /// kind is 1. This reads GPlayer.m_selecthero, so a hero must be selected.
    /// </summary>
    void update_move_handfocus(Vector3 p1, Vector3 p2, float p1_h, float p2_h, float ctime)
    {
        // p1 에서 p2 까지의 거리
        float distance = define.Instance.get_distance(p1, p2);
        if(distance > 100)
        {
            GPlayer player = GPlayer.m_selecthero.GetComponent<GPlayer>();
            if(player.m_state == GClient.State.Move || player.m_state == GClient.State.Attack || (player.m_kind == 1 && player.m_target != null))
            {
                if(m_handfocus.activeSelf) m_handfocus.SetActive(false);
            }
            else
            {
                if(!m_handfocus.activeSelf) m_handfocus.SetActive(true);
            }
        }
        else
        {
            if(m_handfocus.activeSelf) m_handfocus.SetActive(false);
        }
        
        // 중간 위치 계산
        Vector2 result = define.Instance.GetLinerVector2D(p1.x, p1.y + p1_h, p2.x, p2.y + p2_h, 0.0f, 1.0f, ctime);
        define.Instance.setPosition(m_handfocus.transform, result.x, result.y, p2.z - 0.1f);
    }
    
    /// <summary>
    /// Loops the hand along the path: the timer grows 0.7 per second and wraps at 1.0, so one sweep
    /// takes about 1.43 s.
    /// </summary>
    void update_move_handfocus(Vector3 p1, Vector3 p2, float p1_h, float p2_h)
    {
        m_timer_handmove += Time.deltaTime * 0.7f;
        if(m_timer_handmove >= 1.0f) m_timer_handmove = 0.0f;
        
        update_move_handfocus(p1, p2, p1_h, p2_h, m_timer_handmove);
    }
    
    /// <summary>
    /// Checks each frame whether the current step's goal is met. When it is, the step advances and
    /// set_explaianText is called, which also leaves Run.
    /// </summary>
    void update_tutorial()
    {
        // 꾹 누르고 주인공을 길 입구로 보냄
        if(m_step_explaian == 1)
        {
            if(GPlayer.m_selecthero != null)
            {
                update_move_handfocus(GPlayer.m_selecthero.transform.position, m_circle[0].transform.position, 100, 50);

                GPlayer player0 = GPlayer.m_selecthero.GetComponent<GPlayer>();
                // The hero must be idle as well as within 50 of the circle, so passing through
                // without stopping does not count.
                if(player0.m_state == GClient.State.Idle && define.Instance.get_distance(GPlayer.m_selecthero, m_circle[0]) < 50)
                {
                    m_step_explaian ++;
                    set_explaianText();
                }
            }
        }
        //  모두 길 입구로 보냄
        else if(m_step_explaian == 2)
        {
            // Counts idle armies within 50 of either circle, summed over both circles; two hits
            // advance the step.
            int check = 0;
            for(int j = 0; j < 2; j++)
            {
                foreach(GameObject o in GClient.m_armies)
                {
                    GPlayer p = o.GetComponent<GPlayer>();
                    
                    // 멈춰있고 서클과의 거리가 50 미만이면
                    if(p.m_state == GClient.State.Idle && define.Instance.get_distance(o, m_circle[j]) < 50)
                    {
                        check ++;
                    }
                }
            }
            
            if(check >= 2)
            {
                m_step_explaian ++;
                set_explaianText();
            }
        }
        // 쓰라린 패배
        // 공격력 약한놈 공격
        else if(m_step_explaian == 3 || m_step_explaian == 12)
        {
            m_timer_tutorial += Time.deltaTime;
            // Step 3 waits 4 s after the enemy spawns and step 12 waits 1.1 s. Then the first mob
            // is held in idle with a very long idle time while the lesson text shows.
            if(m_timer_tutorial > (m_step_explaian == 3 ? 4.0f : 1.1f))
            {
                m_timer_tutorial = 0;
                GClient mob = GClient.m_mobs[0].GetComponent<GClient>();
                mob.m_maxtime_idle = 10000;
                mob.set_anim(GClient.State.Idle, "idle");
                
                m_step_explaian ++;
                set_explaianText();
            }
        }
        // 부끄러운 승리 - 일반 공격 튜토리얼
        else if(m_step_explaian == 4 || m_step_explaian == 13)
        {
            GPlayer player = GClient.find_army(0);
            if(GClient.m_mobs.Length > 0)
            {
                GClient mob = GClient.m_mobs[0].GetComponent<GClient>();
                float distance = define.Instance.get_distance(player.transform.position, GClient.m_mobs[0].transform.position);
                // Once hero 0 is within 110 of the held mob, its idle limit drops to 1.2 so it
                // fights again; the step ends when no mobs remain.
                if(distance < 110 && mob.m_maxtime_idle > 1000)
                {
                    mob.m_maxtime_idle = 1.2f;
                    m_handfocus.SetActive(false);
                }
                else
                {
                    update_move_handfocus(player.transform.position, GClient.m_mobs[0].transform.position, 100, 100);
                }
            }
            else
            {
                m_step_explaian ++;
                set_explaianText();
            }
        }
        else if(m_step_explaian == 7 || m_step_explaian == 9)
        {
            GPlayer player = GClient.find_army(0);
            GPlayer boss = GClient.find_army(1);

            if(m_step_explaian == 7)
            {
                update_move_handfocus(boss.transform.position, player.transform.position, 100, 100);

                // Step 7 ends when hero 0 is back to full HP. The second army actor then drops its
                // target, goes idle and has its HP set to 70 percent, for example 140 of 200, for
                // the step 9 lesson.
                if(player.m_chp >= player.m_mhp)
                {
                    m_step_explaian ++;
                    set_explaianText();
                    boss.set_target(null);
                    boss.set_anim(GClient.State.Idle, "idle");
                    boss.m_chp = Mathf.RoundToInt(boss.m_mhp * 0.7f);
                }
            }
            else
            {
                // Step 9 moves the hand back and forth instead of wrapping: one second forward,
                // then one second back, with the flag's parity choosing the direction.
                if(m_handfocus_flag % 2 == 0)
                {
                    m_timer_handmove += Time.deltaTime;
                    if(m_timer_handmove >= 1.0f)
                    {
                        m_timer_handmove = 1.0f;
                        m_handfocus_flag ++;
                    }
                }
                else
                {
                    m_timer_handmove -= Time.deltaTime;
                    if(m_timer_handmove <= 0.0f)
                    {
                        m_timer_handmove = 0.0f;
                        m_handfocus_flag ++;
                    }
                }

                update_move_handfocus(boss.transform.position, m_circle[0].transform.position, 0, 0, m_timer_handmove);
                
                if(boss.m_chp >= boss.m_mhp)
                {
                    m_step_explaian ++;
                    set_explaianText();
                    boss.set_target(null);
                    boss.set_anim(GClient.State.Idle, "idle");
                }
            }
        }
        // 체력 회복
        else if(m_step_explaian == 15)
        {
            // The timer is 0 when step 15 starts, so the step cannot end until onClickActiveSkill
            // sets it to 4.0; four seconds after a skill click, the lesson advances.
            if(m_timer_tutorial > 0.0f)
            {
                m_timer_tutorial -= Time.deltaTime;
                if(m_timer_tutorial <= 0.0f)
                {
                    m_timer_tutorial = 0.0f;
                    m_step_explaian ++;
                    set_explaianText();
                }
            }
        }

        // Army HP is floored at 30 every Run frame, so tutorial heroes cannot be killed by damage
        // taken between frames.
        foreach(GameObject o in GClient.m_armies)
        {
            GClient ac = o.GetComponent<GClient>();
            if(ac.m_chp < 30) ac.m_chp = 30;
        }
    }

	/// <summary>
	/// Re-queries tagged actors every frame, so the static arrays include enemies spawned or
	/// removed since the last frame; every helper called below reads these arrays.
	/// </summary>
	private void Update()
	{
        m_buttondown = false;
		GClient.m_armies = GameObject.FindGameObjectsWithTag("Army");
        GClient.m_mobs = GameObject.FindGameObjectsWithTag("Mob");

        if (m_state == TutorialState.Entry)
        {
            // Entry lasts 6 s before the first explanation (step 0, text 595) appears.
            m_timer_starttutorial += Time.deltaTime;
            if(m_timer_starttutorial > 6.0f)
            {
                m_state = TutorialState.Explain;
                set_explaianText();
            }
        }
        else if (m_state == TutorialState.Run)
        {
            if (m_skillclicktimer > 0)
            {
                m_skillclicktimer -= Time.deltaTime * 5.0f;
                if (m_skillclicktimer <= 0)
                {
                    m_skillclicktimer = 0;
                }

                // PingPong over 0.25 scales the button between 1.0 and 1.25 while the pulse timer
                // drains.
                float timer = Mathf.PingPong(m_skillclicktimer, 0.25f);
                Vector3 scale = m_butActiveSkill.transform.localScale;
                scale.x = scale.y = 1.0f + timer;
                m_butActiveSkill.transform.localScale = scale;
            }

            if (InputHelper.IsPress)
            {
                Vector3 pos = InputHelper.TouchPos;
                RaycastHit hit;
                Ray ray = m_uicamera.ScreenPointToRay(pos);
                // Any UIImageButton under the press marks this frame as a button press, so the
                // world touch handlers below are skipped for that frame.
                UIImageButton[] buttons = FindObjectsOfType(typeof(UIImageButton)) as UIImageButton[];
                foreach(UIImageButton button in buttons)
                {
                    if (button.collider.Raycast(ray, out hit, 100000.0f))
                    {
                        m_buttondown = true;
                        break;
                    }
                }

                if(!m_buttondown)
                {
                    // The first pressed frame begins a touch and later frames report movement;
                    // release ends it only if a touch had begun.
                    if(!m_touchdown)
                    {
                        m_touchdown = true;
                        onTouchBegin(pos);
                    }
                    else
                    {
                        onTouchMove(pos);
                    }
                }
            }
            else if (m_touchdown)
            {
                m_touchdown = false;
                onTouchEnd();
            }

            // All per-frame game logic runs only in Run, so actors are not steered and no step can
            // advance while an explanation is showing.
            update_skill();
            update_timer();
            update_adjust_attposition();
            update_tutorial();
        }
        else if(m_state == TutorialState.Explain)
        {
        }
    }

	/// <summary>
	/// Counts each sound's cooldown down to exactly zero, which play_wave requires before the sound
	/// can play again.
	/// </summary>
	private void LateUpdate()
	{
		for (int i = 0; i < m_overlapsnd.Length; ++i)
		{
			if (m_overlapsnd[i] > 0.0f)
			{
				m_overlapsnd[i] -= Time.deltaTime;
				if (m_overlapsnd[i] <= 0.0f)
					m_overlapsnd[i] = 0.0f;
			}
		}
	}

    /// <summary>
    /// Pauses or resumes the animation of every army and mob in the current tag arrays; callers
    /// that exempt one actor unpause it afterwards.
    /// </summary>
    void set_actors_animpause(bool pause)
    {
        foreach (GameObject armys in GClient.m_armies)
        {
            GClient ac = armys.GetComponent<GClient>();
            ac.set_anim_pause(pause);
        }

        foreach (GameObject mobs in GClient.m_mobs)
        {
            GClient ac = mobs.GetComponent<GClient>();
            ac.set_anim_pause(pause);
        }
    }

    /// <summary>
    /// Takes a monster of the given kind from GameRuns.find_charobj and spawns it at x 1000 in one
    /// of three vertical lanes. The lane is random unless sametime is set. Each enemy gets the next
    /// GameRuns.m_enemycount id, and the counter wraps to 11 once it reaches 20000.
    /// </summary>
    public override GameObject create_enemy(int kind, bool sametime = false)
    {
        float[] posx = new float[] { 1000f, 1000f, 1000f };
        float[] posy = new float[] { -150, -550, -350 };
        
        string path = string.Format("prefabs/m{0:00}", kind);
        GameObject go = GameRuns.find_charobj(path);
        if(go != null)
        {
            int index = sametime ? m_appearcount ++ : UnityEngine.Random.Range(0, 3);
            if(m_appearcount > 5)
            {
                m_appearcount = 0;
            }
            GMob mob = go.GetComponent<GMob>();
            mob.create_enemy(kind, GameRuns.m_enemycount ++, posx[index], posy[index], 1.0f);

            if (GameRuns.m_enemycount >= 20000)
                GameRuns.m_enemycount = 11;
        }

        return go;
    }

    /// <summary>
    /// With no body, the effect plays at the given absolute position; otherwise init_recycling
    /// receives the body together with x, y and z.
    /// </summary>
    public static OnceAnimation create_body_effect(GameObject body, string path, float x, float y, float z)
    {
        GameObject go = GameRuns.find_charobj(path);
        OnceAnimation oa = go.GetComponent<OnceAnimation>();
        if(body == null)
        {
            oa.initialize(false);
            oa.set_position(new Vector3(x, y, z));
        }
        else
        {
            oa.init_recycling(body, x, y, z);
        }
        return oa;
    }
    
    /// <summary>
    /// Clears selection state only when the given object is the selected hero. The drag marker is
    /// hidden only if it sits exactly on the hero's x and y, and the skill button and slider are
    /// hidden.
    /// </summary>
    public override void set_die_hero(GameObject ob)
    {
        if (ob == GPlayer.m_selecthero)
        {
            Vector3 dragpos = m_dragfocus.transform.position;
            Vector3 heropos = GPlayer.m_selecthero.transform.position;
            if (dragpos.x == heropos.x && dragpos.y == heropos.y)
            {
                m_dragfocus.gameObject.SetActive(false);
            }
            GPlayer.m_selecthero = null;
            m_herofocus.SetActive(false);
            m_butActiveSkill.gameObject.SetActive(false);
            m_slidActiveskill.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Starts a touch and may select a hero. Which heroes are selectable depends on the step: steps
	/// 1, 4 and 13 accept only kind 0, and steps 7, 9 and 15 accept only kind 1. Steps 3 and 12
	/// record the touch but select nothing, and a touch on empty ground passes the filters without
	/// changing the selection.
	/// </summary>
	void onTouchBegin(Vector3 point)
	{
        if (m_buttondown)
        {
            return;
        }
        
		m_touchlength = 0.0f;
		m_touchchar = false;
		// Both the live and starting points are recorded; check_touch_actor reads m_touchpoint and
		// onTouchMove measures drag length from m_touchbegin.
		m_touchpoint.Set(point.x, point.y, point.z);
		m_touchbegin.Set(point.x, point.y, point.z);
        
        if(m_step_explaian == 3 || m_step_explaian == 12)
        {
            return;
        }

        GameObject temp = check_touch_actor("Army");
        if(m_step_explaian == 1 || m_step_explaian == 4 || m_step_explaian == 13)
        {
            if(temp != null)
            {
                GClient ac = temp.GetComponent<GClient>();
                if(ac.m_kind != 0)
                {
                    return;
                }
            }
        }
        else if(m_step_explaian == 7 || m_step_explaian == 9 || m_step_explaian == 15)
        {
            if(temp != null)
            {
                GClient ac = temp.GetComponent<GClient>();
                if(ac.m_kind != 1)
                {
                    return;
                }
            }
        }
        
		if (temp != null)
		{
            m_touchchar = true;

			if (GPlayer.m_selecthero != temp)
			{
				GPlayer.m_selecthero = temp;
                Vector3 pos = GPlayer.m_selecthero.transform.position;
                define.Instance.setPosition(m_herofocus.transform, pos.x, pos.y, pos.z + 0.3f);
                m_herofocus.SetActive(true);
                
                play_wave((int)Sound.Select);
                
                GPlayer player = GPlayer.m_selecthero.GetComponent<GPlayer>();
                // The skill button appears only from step 15 onward, for a kind 1 hero whose first
                // skill has a level above zero; the slider shows while elapsed cooldown is below
                // the full cooldown.
                if(player.m_activeskill[0].Lv > 0 && m_step_explaian >= 15 && player.m_kind == 1)
                {
                    m_slidActiveskill.gameObject.SetActive(true);
                    m_butActiveSkill.gameObject.SetActive(true);
                    define.Instance.set_image_NGUIImageButton(m_butActiveSkill, player.m_activeskill[0].image, player.m_activeskill[0].image);
                    define.Instance.set_image_NGUISlider(m_slidActiveskill, player.m_activeskill[0].image, "skillblock");
                    m_slidActiveskill.gameObject.SetActive(player.m_timer_skill[0] < player.m_activeskill[0].cooltime);
                }
                else
                {
                    m_butActiveSkill.gameObject.SetActive(false);
                    m_slidActiveskill.gameObject.SetActive(false);
                }
			}
		}
	}

    /// <summary>
    /// Moves the drag marker only while the current touch is over the move area's collider. Here a
    /// negative y is read as a world position, such as an actor's; otherwise x and y are a screen
    /// point converted through the second camera.
    /// </summary>
    void restriction_dragfocus(float x, float y)
    {
        RaycastHit hit;
        Ray ray = m_cameras[0].ScreenPointToRay(m_touchpoint);
        if(m_moveArea.collider.Raycast(ray, out hit, 10000.0f))
        {
            Vector3 ortograpic = m_camera[1].camera.ScreenToWorldPoint(new Vector3(x, y, 0.0f));
            
            float orthopos_x = (y < 0 ? x : ortograpic.x);
            float orthopos_y = (y < 0 ? y : ortograpic.y);
            define.Instance.setPosition(m_dragfocus.transform, orthopos_x, orthopos_y, 27.0f);
        }
    }

	/// <summary>
	/// Extends the drag once a hero was touched. Past 20 pixels, or once the marker is visible, the
	/// marker follows the finger. Heroes with m_atype 1 target allies and snap yellow onto them;
	/// other heroes snap red onto mobs. Empty ground shows white with a green line.
	/// </summary>
	void onTouchMove(Vector3 point)
	{
        if (m_buttondown)
        {
            return;
        }
        
		m_touchpoint.Set(point.x, point.y, point.z);
		Vector3 sub = m_touchpoint - m_touchbegin;
			
		if (sub.magnitude > m_touchlength)
			m_touchlength = sub.magnitude;

		if (m_touchchar && GPlayer.m_selecthero != null)
		{
			if (m_touchlength > 20.0f || m_dragfocus.gameObject.activeSelf)
			{
				if (!m_dragfocus.gameObject.activeSelf)
					m_dragfocus.gameObject.SetActive(true);

				GPlayer plr = GPlayer.m_selecthero.GetComponent<GPlayer>();
				if (plr.m_atype == 1)
				{
					GameObject army = check_touch_actor("Army");
					if (army != null)
					{
						restriction_dragfocus(army.transform.position.x, army.transform.position.y);
                        m_dragfocus.SetMeshColor(Color.yellow);
                        m_lineRenderer.SetColors(Color.yellow, Color.yellow);
					}
					else
					{
                        restriction_dragfocus(point.x, point.y);
						m_dragfocus.SetMeshColor(Color.white);
                        m_lineRenderer.SetColors(Color.green, Color.green);
					}
				}
				else
				{
					GameObject mob = check_touch_actor("Mob");
					if (mob != null)
					{
						restriction_dragfocus(mob.transform.position.x, mob.transform.position.y);
                        m_dragfocus.SetMeshColor(Color.red);
						m_lineRenderer.SetColors(Color.red, Color.red);
					}
					else
					{
                        restriction_dragfocus(point.x, point.y);
                        m_dragfocus.SetMeshColor(Color.white);
						m_lineRenderer.SetColors(Color.green, Color.green);
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns a finished drag into an order, if the hero is not at or beyond the Died state.
	/// Releasing on a valid actor retargets the hero, and a hero with m_atype above 0 also resets
	/// to idle. Releasing on the same target does nothing. Releasing on empty ground cancels the
	/// target and any queued skill, then warps or moves to the marker.
	/// </summary>
	void onTouchEnd()
	{
        if (m_buttondown)
        {
            return;
        }
        
		m_touchlength = 0;

		if (m_touchchar && m_dragfocus.gameObject.activeSelf && GPlayer.m_selecthero != null)
		{
			// Starts the marker fade in OnGUI whether or not an order is issued below.
			m_timer_dragfocus = 1.0f;
			GPlayer plr = GPlayer.m_selecthero.GetComponent<GPlayer>();
            if (plr.m_changestate < GClient.State.Died)
            {
                play_wave((int)Sound.TouchEnd);

                GameObject targetsel = check_touch_actor(plr.m_atype == 1 ? "Army" : "Mob");
                if (targetsel != null)
                {
                    if (targetsel.gameObject != plr.m_target)
                    {
                        plr.set_target(targetsel);
                        if(plr.m_atype > 0) plr.set_anim(GClient.State.Idle, "idle");
                    }
                }
                else
                {
                    // Saves the previous target's id, or -1 when there was none, before the target
                    // is cancelled.
                    plr.m_target_backup = plr.m_target == null ? -1 : plr.m_target.GetComponent<GClient>().m_idnr;
                    plr.set_targetcancel(null);
                    plr.m_haveto_skill = 0;
                    if (plr.find_passiveskill((int)PassiveSkill.Warp))
                    {
                        plr.set_warp(m_dragfocus.transform.position);
                    }
                    else
                    {
                        plr.set_move(m_dragfocus.transform.position);
                    }
                }
            }
		}
	}

    /// <summary>
    /// Any channel below 1 cancels a running fade to white, so a new dim always overrides a
    /// brighten in progress.
    /// </summary>
    public void set_landscape_color(float r, float g, float b)
    {
        if(r < 1.0f || g < 1.0f || b < 1.0f)
            m_landscape_color_white = false;
        m_landspace.color.r = r;
        m_landspace.color.g = g;
        m_landspace.color.b = b;
    }

    public void didend_skillready()
    {
    }

    /// <summary>
    /// Starts a skill from its button. The click is refused while a skill runs, while the hero is
    /// at or beyond Died, while the camera shakes, or while the cooldown slider is visible.
    /// Otherwise the hint hands are hidden, the cooldown restarts, and the 0.6 s wind-up that
    /// update_skill completes is armed. All actors are then paused behind a dimmed landscape.
    /// </summary>
    void onClickActiveSkill(string type)
    {
        GPlayer selecthero = GPlayer.m_selecthero.GetComponent<GPlayer>();
        if (GameRuns.m_timer_skillrunning > 0.0f || selecthero.m_changestate >= GClient.State.Died)
            return;

        m_startskillidx = 0;
		
		int idx = define.Instance.GetIndexFromString(type, "butActiveSkill");
		if(m_camshake != null || m_slidActiveskill.gameObject.activeSelf)
		{
			return;
		}
		int skillidx = selecthero.m_activeskill[idx].idx;
        
        play_wave((int)Sound.TouchEnd);
        
        m_handfocus.SetActive(false);
        m_handskill.SetActive(false);
        m_skillindex = idx;
		
        // Elapsed cooldown goes back to zero, so update_skill shows the slider full and counts it
        // down as time accumulates.
        selecthero.m_timer_skill[idx] = 0.0f;
        GameRuns.m_timer_skillrunning = selecthero.m_activeskill[idx].runtime - 0.4f;
        // Starts the step 15 countdown in update_tutorial.
        m_timer_tutorial = 4.0f;
        
        if (m_skillclicktimer == 0.0f)
            m_skillclicktimer = 0.5f;
        
        m_startskillidx = skillidx;
        GameRuns.m_timer_skillrunning = 0.6f;
		
		m_slidActiveskill.gameObject.SetActive(true);
		set_landscape_color(0.5f, 0.5f, 0.5f);
        set_camera_shake(0);
        play_wave((int)Sound.PredictSkill);
		GameRuns.create_body_effect(GPlayer.m_selecthero, "prefabs/skillready", 0.0f, 40.0f, -1.0f);
        set_actors_animpause(true);
    }

    /// <summary>
    /// Handles a tap on the explanation panel. A step with a setup disables the panel, prepares
    /// that step and switches to Run, where update_tutorial watches for the goal. Any other step
    /// only advances the text. Steps that auto-select a hero simulate a touch at the hero's screen
    /// position.
    /// </summary>
    void onClickExplain()
    {
        play_wave((int)Sound.TouchEnd);
        
        if(m_state == TutorialState.Explain)
        {
            if(m_step_explaian == 1)
            {
                define.Instance.set_active_collider(m_panels[1].gameObject, false);
                // Both circles come from the pool; the second stays hidden until step 2 places it.
                m_circle[0] = GameRuns.find_charobj("prefabs/tutorial_circle");
                define.Instance.setPosition(m_circle[0].transform, 746, -197, 26.5f);
                m_circle[1] = GameRuns.find_charobj("prefabs/tutorial_circle");
                m_circle[1].SetActive(false);
                
                m_handfocus = GameRuns.find_charobj("prefabs/tutorial_hand");
                
                m_state = TutorialState.Run;
                
                // 첫번째 용사 길입구로 보내기
                GClient army = GClient.find_army(0);
                Vector3 pos = m_camera[1].camera.WorldToScreenPoint(army.transform.position);
                onTouchBegin(pos);
            }
            else if(m_step_explaian == 2)
            {
                define.Instance.set_active_collider(m_panels[1].gameObject, false);
                m_circle[0].SetActive(true);
                m_circle[1].SetActive(true);
                define.Instance.setPosition(m_circle[0].transform, 584, -319, 26.5f);
                define.Instance.setPosition(m_circle[1].transform, 335, -550, 26.5f);
                
                m_state = TutorialState.Run;
            }
            else if(m_step_explaian == 3 || m_step_explaian == 12)
            {
                define.Instance.set_active_collider(m_panels[1].gameObject, false);
                int kind = m_step_explaian == 3 ? 0 : 2;
                GPlayer army = GClient.find_army(0);
                // Step 3 spawns a kind 0 enemy and step 12 a kind 2 enemy, aimed at hero 0 and
                // placed at (1000, -550).
                GMob mob = create_enemy(kind).GetComponent<GMob>();
                mob.set_target(army.gameObject);
                define.Instance.setPosition(mob.transform, 1000, -550, 0);
                
                m_timer_tutorial = 0.0f;
                m_state = TutorialState.Run;
            }
            else if(m_step_explaian == 4 || m_step_explaian == 13)
            {
                define.Instance.set_active_collider(m_panels[1].gameObject, false);
                m_handfocus.SetActive(true);
                m_timer_handmove = 0;
                
                GClient client = GClient.find_army(0);
                Vector3 pos = m_camera[1].camera.WorldToScreenPoint(client.transform.position);
                onTouchBegin(pos);
                
                m_state = TutorialState.Run;
            }
            else if(m_step_explaian == 7 || m_step_explaian == 9)
            {
                define.Instance.set_active_collider(m_panels[1].gameObject, false);
                m_handfocus.SetActive(true);
                m_timer_handmove = 0;
                
                GClient client = GClient.find_army(1);
                Vector3 pos = m_camera[1].camera.WorldToScreenPoint(client.transform.position);
                onTouchBegin(pos);
                
                if(m_step_explaian == 9)
                {
                    // In step 9 the first circle is reused as the hand's end point, 100 units up
                    // and right of the second hero.
                    define.Instance.setPosition(m_circle[0].transform, client.transform.position.x + 100, client.transform.position.y + 100, 0);
                }
                
                m_state = TutorialState.Run;
            }
            else if(m_step_explaian == 15)
            {
                define.Instance.set_active_collider(m_panels[1].gameObject, false);
                
                m_handfocus.SetActive(false);
                m_handskill.SetActive(true);
                m_position[0] = new Vector3(125, -43, 26.5f);
                m_position[1] = new Vector3(135, -43, 26.5f);
                
                GClient client = GClient.find_army(1);
                Vector3 pos = m_camera[1].camera.WorldToScreenPoint(client.transform.position);
                onTouchBegin(pos);
                
                m_timer_tutorial = 0.0f;
                
                m_state = TutorialState.Run;
            }
            else if(m_step_explaian == 17)
            {
                define.Instance.set_active_collider(m_panels[1].gameObject, false);
                
                // Finishing the tutorial sets the coin and prologue values, saves them, then fades
                // to the lobby over 1.5 s.
                define._coin = 100;
                define._prologue = 1;
                define.Instance.save_information();
                
                AutoFade.Instance.start_loading();
                AutoFade.LoadLevel("GameLobby", 1.5f, 1.5f, Color.black);
            }
            else
            {
                // Steps without a setup only advance the text, for example from 5 to 6, showing
                // string 601.
                m_step_explaian ++;
                m_strExplaian.Text = define.Instance.get_string(595 + m_step_explaian);
            }
        }
    }
	
    /// <summary>
    /// A clip plays only if idx is below the table length and its cooldown is zero. Only sound 0
    /// gets a cooldown, 0.1 s, so repeats of it within that time are dropped while other sounds can
    /// always replay.
    /// </summary>
    public override void play_wave(int idx)
    {
        if (idx < m_snd.Length && m_overlapsnd[idx] == 0.0f)
        {
            if (idx == 0)
                m_overlapsnd[idx] = 0.1f;
			define.Instance.PlayWave(audio, m_snd[idx]);
		}
    }
    
	public override void GUIGameEndMode_Destory()
	{
	}
	
	public override void did_fade_end()
	{
	}

    #region 유니티 버튼 입력 이벤트   함수

    void OnClickButtonUp(string type)
    {
        // Releasing the tutorial touch panel button advances the explanation.
        if (type == "butTutorialTouch")
        {
            onClickExplain();
        }
    }

    void OnClickButtonDown(string type)
    {
        // Matched with Contains, so any button whose name includes this text reaches
        // onClickActiveSkill, which derives the slot index from the name.
        if (type.Contains("butActiveSkill"))
        {
            onClickActiveSkill(type);
        }
    }

    void OnActivate(UICheckbox check)
    {
    }

    #endregion
    // end

    #region 스테이트 TutorialState

    public enum TutorialState
    {
		Ready,
        Entry,
        /// <summary>
        /// Run is the only state in which touches, skills, timers and step goals are processed each
        /// frame.
        /// </summary>
        Run,
        Explain,
    }

    #endregion
    // end
}

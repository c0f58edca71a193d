/*
 * Runs one battle scene. Awake resets the static battle state and loads saved data. Start reads
 * the wave's regen data, places the heroes, fills the object pool and measures the walkable screen
 * area. While the state is Run, Update refreshes the static Army and Mob lists, turns touches into
 * hero selection, targeting and move orders, then runs spawning, skill timers, other timers and
 * attack-slot assignment in that order. An empty battle queue with no mobs left leads to
 * set_gameclear (rewards, loot, save), and losing every army leads to set_gamefailed; LateUpdate
 * then fades the music and Update returns to the lobby after a delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;

public class GameRuns : GameBasic
{
	/// <summary>
	/// Only Run lets Update process input and battle logic. GameClear and Failed only count down to
	/// the scene change, and Pause is set by the pause and escape buttons.
	/// </summary>
	public enum GameState
	{
		Ready,
		Run,
		Pause,
		Failed,
		GameClear,
	}

	public AudioSource m_bgm;
	public AudioClip[] m_snd;
	public UISprite m_bootyicon;
	public UISprite[] m_bootyitem;
	public UISprite[] m_imggameclear;
	public Camera[] m_cameras;
	public GameObject m_moveArea;
	public GameObject m_resultBack;
	public UIImageButton[] m_butActiveSkill;
	public UISlider[] m_slidActiveskill;
	public EasyMotion2D.Camera2D[] m_camera;
	public Camera m_uicamera;
	public UIPanel[] m_panels;
	public UILabel m_strGold;
	public UILabel m_strCatnip;
	public UISysFontLabel[] m_strNotic;
	public AudioClip m_bossbgmclip;
	public AudioClip m_clearbgmclip;
	public AudioClip m_failbgmclip;
	public UILabel[] m_strEventTime;
	public UIImageButton m_butTempGameClear;
	public GameObject m_objLeftTop;
	public GameObject m_objRightTop;
	/// <summary>
	/// Read by Start to load this wave's regen data. set_gameclear also uses them to build the
	/// wave-clear key 30 * world + wave.
	/// </summary>
	public static int m_worldno;
	public static int m_waveno;
	/// <summary>
	/// Pool of inactive instances that find_charobj reuses. It is created in Awake and set to null
	/// in OnDestroy.
	/// </summary>
	public static List<GameObject> m_prefabs;
	public static Texture2D m_texhp;
	public static GameState m_state;
	/// <summary>
	/// Running id handed to each spawned enemy. create_enemy wraps it back to 11 once it reaches
	/// 20000.
	/// </summary>
	public static int m_enemycount = 11;
	public static Rect m_battlefield = new Rect(150f, -580f, 690f, 410f);
	/// <summary>
	/// While this is positive, update_monster does nothing and the boss countdown holds. It is 0.6
	/// during a skill's ready phase and the skill's runtime during its animation.
	/// </summary>
	public static float m_timer_skillrunning;
	private RegenData m_regen;
	/// <summary>
	/// Largest distance, in screen pixels, that the current touch has moved from m_touchbegin.
	/// Dragging starts once it passes 20.
	/// </summary>
	private float m_touchlength;
	private bool m_touchdown;
	private bool m_buttondown;
	/// <summary>
	/// True only when the current touch began on a living army member. Only then do move and
	/// release handle dragging.
	/// </summary>
	private bool m_touchchar;

	private GameObject m_herofocus;
	private BoneAnimation m_dragfocus;
	private LineRenderer m_lineRenderer;

	private Vector3 m_touchpoint = new Vector3();
	private Vector3 m_touchbegin = new Vector3();
	private int m_takecoin;
	private int m_takecatnip;
	/// <summary>
	/// Per-clip cooldown used by play_wave. A nonzero entry blocks that clip until LateUpdate
	/// counts it back to 0.
	/// </summary>
	private float[] m_overlapsnd;
	private EasyMotion2D.SpriteRenderer m_landspace;
	/// <summary>
	/// ActionSkill idx of a skill waiting in its ready phase. 0 means none is pending, which
	/// update_skill checks when the ready timer ends.
	/// </summary>
	private int m_startskillidx;
	private int m_skillindex;
	private int m_flashtype;
	private CameraShake m_camshake;
	private Vector3[] m_camposition = new Vector3[2];
	/// <summary>
	/// Spawn-point index used for enemies that appear together. create_enemy cycles it through
	/// 0..5.
	/// </summary>
	private int m_appearcount = 0;
	private bool m_landscape_color_white;
	/// <summary>
	/// Which loot icon step_gameclear shows: 1 and 4 use m_bootyitem[1], 2 and 3 use
	/// m_bootyitem[0], and 0 means no loot.
	/// </summary>
	private int m_havebooty = 0;
	/// <summary>
	/// 1 makes LateUpdate fade to the clear music, 2 to the fail music, and 0 means no fade.
	/// </summary>
	private int m_changebgmfade;
	private bool m_isLastWave;
	private bool m_goEnding = false;
	private Vector2 m_screenMax = Vector2.zero;
	private Vector2 m_screenMin = Vector2.zero;
	private Vector3 m_pos = Vector3.zero;
	/// <summary>
	/// Cursor into the first queued battle's mob list for get_mobindex. It wraps to 0 at the list's
	/// end.
	/// </summary>
	private int m_bossmobcount = 0;
	private GPlayer m_skillbeginner;
	private float m_timer_dragfocus = 0f;
	private float m_timer_mobregen = 0f;
	private float m_timer_bossgen = 0f;
	private float m_timer_gameclear = 0f;
	private float m_timer_checkfail = 0f;
	private float m_timer_whiteflash = 0f;
	private float m_timer_notic = 0f;
	private float m_timer_skillready = 0f;
	private float m_timer_eventrun = 0f;
	/// <summary>
	/// Scratch buffer in update_adjust_attposition for the attackers that share one target.
	/// </summary>
	private GClient[] m_selection = new GClient[10];
	/// <summary>
	/// Per skill button pulse timers. Update scales the button while a timer is above 0.
	/// </summary>
	private float[] m_skillclicktimer = new float[3];

	/// <summary>
	/// Going to the background during Run pauses the game without the click sound.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == true && m_state == GameState.Run)
		{
			onClickPause(false);
		}
	}

	/// <summary>
	/// Static fields outlive scene loads, so the shared battle state left by the previous battle is
	/// reset here before any other component reads it.
	/// </summary>
	private void Awake()
	{
		m_timer_skillrunning = 0f;
		// The first mob wave waits 8 seconds, and the simultaneous-spawn cycle starts at a random
		// point.
		m_appearcount = UnityEngine.Random.Range(0, 6);
		m_timer_mobregen = 8f;
		GClient.m_goldbuff = 1f;
		GClient.m_catnipbuff = 1f;
		GClient.m_armies = null;
		GClient.m_mobs = null;
		GPlayer.m_chivalry = null;
		GPlayer.m_selecthero = null;
		
		// Sized from m_snd so play_wave can index a cooldown for any clip.
		m_overlapsnd = new float[m_snd.Length];
		if (define._appstarted == false)
		{
			define.Instance.initialize();
		}
		define.Instance.read_option();
		define.Instance.read_information();
		BattleData.initialize();
		m_prefabs = new List<GameObject>();
		m_camposition[0] = m_camera[0].transform.position;
		m_camposition[1] = m_camera[1].transform.position;
		m_texhp = Resources.Load("data/hp") as Texture2D;
		m_state = GameState.Run;
		GPlayer.m_uimode = false;
		
		// Without the banner, the top-left and top-right UI groups move to local y 60.
		if (define._isEnableBanner == false)
		{
			m_objLeftTop.transform.localPosition = new Vector3(0f, 60f, 0f);
			m_objRightTop.transform.localPosition = new Vector3(0f, 60f, 0f);
		}
	}

	private void Start()
	{
		m_regen = new RegenData();
		m_regen.read_regen(m_worldno, m_waveno);
		// Boss waves swap to the boss music before it starts. Boss ids 23..26 mark the last wave,
		// which lets set_gameclear advance the world.
		if (m_regen.bossidnr > 0)
		{
			m_bgm.Stop();
			m_bgm.clip = m_bossbgmclip;
			if (m_regen.bossidnr >= 23 && m_regen.bossidnr <= 26)
			{
				m_isLastWave = true;
			}
		}
		define.Instance.PlayBGM(m_bgm);

		// The landscape prefab is chosen by a two-digit landno; for example, landno 3 loads
		// prefabs/landscape03.
		GameObject land = (GameObject)Instantiate(Resources.Load(string.Format("prefabs/landscape{0:00}", m_regen.landno)));
		m_landspace = land.GetComponent<EasyMotion2D.SpriteRenderer>();

		// Both markers start hidden. m_herofocus follows the selected hero, and m_dragfocus marks
		// the drag target; OnGUI joins them with the line renderer.
		m_herofocus = Instantiate(Resources.Load("prefabs/herochoiced")) as GameObject;
		m_herofocus.SetActive(false);
		GameObject obj = Instantiate(Resources.Load("prefabs/dragfocus")) as GameObject;
		obj.SetActive(false);
		m_dragfocus = obj.GetComponent<BoneAnimation>();

		m_strNotic[0].alpha = m_strNotic[1].alpha = 0f;

		Shader shader = Resources.Load("data/MyAdditive") as Shader;
		m_lineRenderer = gameObject.AddComponent<LineRenderer>();
		m_lineRenderer.material = new Material(shader);
		m_lineRenderer.SetColors(Color.green, Color.green);
		m_lineRenderer.SetWidth(3.5f, 3.5f);
		m_lineRenderer.SetVertexCount(2);

		// Skill buttons stay hidden until onTouchBegin selects a hero.
		for (int j = 0; j < 3; j++)
		{
			m_butActiveSkill[j].gameObject.SetActive(false);
			m_slidActiveskill[j].gameObject.SetActive(false);
		}

		GPlayer.m_uimode = false;
		// Four formation slots, so define._players may hold at most four heroes. Each hero is
		// placed 600 units left of its slot and mirrored, and create_army receives the slot
		// itself.
		Vector3[] pos = new Vector3[4]
		{
			new Vector3(480f, -320f, 100f),
			new Vector3(276f, -320f, 10f),
			new Vector3(480f, -466f, 10f),
			new Vector3(276f, -466f, 10f),
		};

		for (int j = 0; j < define._players.Count; j++)
		{
			bool isCached = false;
			// Heroes are kept across scenes in define.Instance.m_players with DontDestroyOnLoad. A
			// reused hero is flagged through m_disable_changeequip.
			if (define.Instance.m_players[j] == null)
			{
				define.Instance.m_players[j] = Instantiate(Resources.Load(string.Format("prefabs/army{0:00}", define._players[j]))) as GameObject;
				DontDestroyOnLoad(define.Instance.m_players[j]);
			}
			else
			{
				isCached = true;
			}

			define.Instance.m_players[j].SetActive(true);
			define.Instance.setPosition(define.Instance.m_players[j].transform, pos[j].x - 600f, pos[j].y, pos[j].z);
			define.Instance.setScale(define.Instance.m_players[j].transform, -1, 1, 1);
			GPlayer st = define.Instance.m_players[j].GetComponent<GPlayer>();
			st.m_disable_changeequip = isCached;
			st.create_army(j, pos[j]);
			st.initialize();
			// A hero with the ChivalryCount passive becomes GPlayer.m_chivalry. If several heroes
			// have it, the last one in order wins.
			if (st.find_passiveskill((int)PassiveSkill.ChivalryCount))
			{
				GPlayer.m_chivalry = st;
			}
		}

		if (m_regen.bossidnr > 0)
		{
			bool isEnableBoss = false;
			// Boss 28 can replace the wave's boss only when the furthest world is past this one,
			// or is this world with this wave already cleared. Range(0,100) > 50 then passes on
			// 51..99, which is 49 chances in 100.
			if (define._worldno > m_worldno || (define._worldno >= m_worldno && define.get_waveclear((30 * define._worldno) + m_waveno) > 0))
			{
				if (UnityEngine.Random.Range(0, 100) > 50)
				{
					isEnableBoss = true;
				}
			}
			// In boss waves the boss appears after 8 seconds through update_timer.
			// m_timer_mobregen becomes a 5-second grace period that update_monster counts down
			// once everything is cleared.
			m_timer_bossgen = 8f;
			m_timer_mobregen = 5f;

			if (isEnableBoss == true)
			{
				m_regen.bossidnr = 28;
			}
		}

		// Event type 1 gets a three-minute countdown. Starting at 181 means the first whole-second
		// drop (181 to 180) redraws 03:00, and 02:59 follows a second later.
		if (GameLobby._Eventtype != 1)
		{
			m_strEventTime[0].gameObject.SetActive(false);
			m_strEventTime[1].gameObject.SetActive(false);
		}
		else
		{
			m_timer_eventrun = 181f;
			m_strEventTime[0].text = "03";
			m_strEventTime[1].text = ":00";
		}

		if (define.debug == false)
		{
			m_butTempGameClear.gameObject.SetActive(false);
		}

		// The pool must be filled before the first frame, because create_enemy and effects draw on
		// it.
		prepare_resources();

		AutoFade.Instance.stop_loading();
		define.Instance.SubmitScreenRatio(m_cameras);

		MakeScreenArea();
	}

	/// <summary>
	/// Clears the static references so the pool and texture are not held after this scene is
	/// destroyed.
	/// </summary>
	private void OnDestroy()
	{
		m_texhp = null;
		m_prefabs = null;
		m_selection = null;
		m_skillclicktimer = null;
		m_camposition = null;
	}

	/// <summary>
	/// Finds the walkable area's screen bounds. From each screen edge it steps 2 pixels at a time
	/// along the center line and raycasts m_moveArea; for example, if the area starts at pixel 101,
	/// the scan tests 100, then 102, and records 102. A direction with no hit keeps its previous
	/// value, which starts at zero. restriction_dragfocus clamps drags to these bounds.
	/// </summary>
	private void MakeScreenArea()
	{
		Vector3 pos = Vector3.zero;
		int i = 0;
		int j = 0;
		int maxx = Screen.width;
		int maxy = Screen.height;

		for (; i < Screen.width; i += 2)
		{
			pos.x = i;
			pos.y = Screen.height / 2f;
			RaycastHit rc;
			Ray r = m_cameras[0].ScreenPointToRay(pos);
			if (m_moveArea.collider.Raycast(r, out rc, 10000))
			{
				m_screenMin.x = pos.x;
				break;
			}
		}

		for (; j < Screen.height; j += 2)
		{
			pos.x = Screen.width / 2f;
			pos.y = j;
			RaycastHit rc;
			Ray r = m_cameras[0].ScreenPointToRay(pos);
			if (m_moveArea.collider.Raycast(r, out rc, 10000))
			{
				m_screenMin.y = pos.y;
				break;
			}
		}

		for (; maxx > 0; maxx -= 2)
		{
			pos.x = maxx;
			pos.y = Screen.height / 2f;
			RaycastHit rc;
			Ray r = m_cameras[0].ScreenPointToRay(pos);
			if (m_moveArea.collider.Raycast(r, out rc, 10000))
			{
				m_screenMax.x = pos.x;
				break;
			}
		}

		for (; maxy > 0; maxy -= 2)
		{
			pos.x = Screen.width / 2f;
			pos.y = maxy;
			RaycastHit rc;
			Ray r = m_cameras[0].ScreenPointToRay(pos);
			if (m_moveArea.collider.Raycast(r, out rc, 10000))
			{
				m_screenMax.y = pos.y;
				break;
			}
		}
	}

	/// <summary>
	/// Pre-instantiates effect prefabs and every mob kind the queued battles use, inactive and
	/// parked at x -10000, so find_charobj can reuse them.
	/// </summary>
	private void prepare_resources()
	{
		string[] res = new string[9]
		{
			"arrow00", "heal", "attackeft00", "attackeft01",
			"attackeft02", "attackeft03", "attackeft04", "antifar",
			"skillready"
		};

		foreach (string n in res)
		{
			GameObject obj = Instantiate(Resources.Load("prefabs/" + n)) as GameObject;
			obj.SetActive(false);
			m_prefabs.Add(obj);
		}

		// Marks each mob kind once, so mob ids must stay below 50. Kinds below 17 get four copies
		// and the rest one, and kind 17 also pools one m18.
		int[] check = new int[50];
		foreach (int i in m_regen.warsno)
		{
			aBattle st = BattleData.arrays[i];
			foreach (int j in st.mobs)
			{
				if (check[j] == 0)
				{
					check[j] = 1;
					for (int k = 0; k < (j < 17 ? 4 : 1); k++)
					{
						string path = string.Format("prefabs/m{0:00}", j);
						GameObject obj = Instantiate(Resources.Load(path), new Vector3(-10000, 0, 10), Quaternion.identity) as GameObject;
						obj.SetActive(false);
						m_prefabs.Add(obj);
					}
					if (j == 17)
					{
						GameObject obj = Instantiate(Resources.Load("prefabs/m18"), new Vector3(-10000, 0, 10), Quaternion.identity) as GameObject;
						obj.SetActive(false);
						m_prefabs.Add(obj);
					}
				}
			}
		}

		if (m_regen.bossidnr > 0)
		{
			GameObject obj = Instantiate(Resources.Load(string.Format("prefabs/m{0:00}", m_regen.bossidnr)), new Vector3(-10000, 0, 10), Quaternion.identity) as GameObject;
			obj.SetActive(false);
			m_prefabs.Add(obj);
		}
		check = null;
	}

	/// <summary>
	/// Orders by ascending world y, so check_touch_actor tests actors with the lowest y first.
	/// </summary>
	private int compare_sort(GameObject a, GameObject b)
	{
		if (a.transform.position.y < b.transform.position.y) return -1;
		else if (a.transform.position.y > b.transform.position.y) return 1;
		return 0;
	}

	/// <summary>
	/// Turns a world and wave into a running stage number by adding the wave counts of earlier
	/// worlds from the table. For example, world 2 wave 3 gives 3 + 11 + 12 = 26. A negative wave
	/// counts as 0.
	/// </summary>
	private int get_stageno(int worldno, int waveno)
	{
		if (waveno < 0)
		{
			waveno = 0;
		}
		int[] max = { 11, 12, 13, 15 };
		int result = waveno;
		for (int i = 0; i < worldno; i++)
		{
			result += max[i];
		}
		return result;
	}

	/// <summary>
	/// Shows the message for 4 seconds; update_timer fades it out over the last second.
	/// </summary>
	private void set_notic_string(string msg)
	{
		m_timer_notic = 4f;
		m_strNotic[0].Text = m_strNotic[1].Text = msg;
	}

	public override void return_landscapecolor()
	{
		m_landscape_color_white = true;
	}
	/// <summary>
	/// Replaces any running shake. update_timer drops it when updae_timer reports it done, and
	/// onClickActiveSkill refuses presses while one exists.
	/// </summary>
	public override void set_camera_shake(int type)
	{
		m_camshake = null;
		m_camshake = new CameraShake();
		m_camshake.initialize(m_camera[0], m_camera[1], type);
	}

	/// <summary>
	/// Picks the army or mob list by tag and sorts it in place, which also reorders the shared
	/// static array. It then returns the first living actor whose collider is hit by the ray from
	/// m_touchpoint through m_camera[1].
	/// </summary>
	private GameObject check_touch_actor(string strTag)
	{
		GameObject[] objs = strTag == "Army" ? GClient.m_armies : GClient.m_mobs;
		Array.Sort(objs, this.compare_sort);

		RaycastHit rc;
		Ray r = m_camera[1].camera.ScreenPointToRay(m_touchpoint);
		if (objs != null && objs.Length > 0)
		{
			foreach (GameObject ob in objs)
			{
				GClient cl = ob.GetComponent<GClient>();
				if (cl.m_chp <= 0)
					continue;
				if (ob.collider.Raycast(r, out rc, 100000))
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
	/// Keeps the hero marker on the selected hero and draws the line to the drag marker. After a
	/// release it pulses the drag marker on the hero's target until m_timer_dragfocus runs out.
	/// </summary>
	void OnGUI()
	{
		if(m_dragfocus == null)
			return;
		
        if (GPlayer.m_selecthero != null) 
		{
			Vector3 v = GPlayer.m_selecthero.transform.position;
			define.Instance.setPosition(m_herofocus.transform, v.x, v.y, v.z + 0.3f);
		}

		if (m_timer_dragfocus > 0f
			|| (m_dragfocus.gameObject.activeSelf
				&& m_herofocus.activeSelf))
		{
			Vector3 v1 = m_herofocus.transform.position;
			v1.z = 27f;
			Vector3 v2 = m_dragfocus.transform.position;
			v2.z = 27f;
			m_lineRenderer.SetPosition(0, v1);
			m_lineRenderer.SetPosition(1, v2);
		}

		// OnGUI runs for several events each frame, so the timer only decreases on Repaint.
		// Because it drops at twice deltaTime, the value 1 set in onTouchEnd lasts about half a
		// second, and PingPong(t, 0.8) scales the marker between 1 and 1.8.
		if (0f < m_timer_dragfocus && Event.current.type == EventType.Repaint)
		{
			m_timer_dragfocus -= Time.deltaTime * 2f;
			if (m_timer_dragfocus <= 0f)
			{
				m_dragfocus.gameObject.SetActive(false);
				m_lineRenderer.SetPosition(0, new Vector3(0, 0, 0));
				m_lineRenderer.SetPosition(1, new Vector3(0, 0, 0));
			}
			float d = Mathf.PingPong(m_timer_dragfocus, 0.8f);
			define.Instance.setScale(m_dragfocus.transform, 1f + d, 1f + d, 27f);

			if (GPlayer.m_selecthero != null)
			{
				GClient cl = GPlayer.m_selecthero.GetComponent<GClient>();
				if (cl.m_target != null)
				{
					Vector3 v = cl.m_target.transform.position;
					define.Instance.setPosition(m_dragfocus.transform, v.x, v.y, 27f);
				}
			}
		}
	}

	/// <summary>
	/// Reveals the result screen in stages: 0 shows gold, 1 shows catnip, and 2 shows loot only
	/// when obtain_booty picked some. Each stage plays the victory sound.
	/// </summary>
	private void step_gameclear(int step)
	{
		if (step == 0)
		{
			m_imggameclear[0].gameObject.SetActive(true);
			m_strGold.gameObject.SetActive(true);
			play_wave((int)Sound.Victory);
		}
		else if (step == 1)
		{
			m_imggameclear[1].gameObject.SetActive(true);
			m_strCatnip.gameObject.SetActive(true);
			play_wave((int)Sound.Victory);
		}
		else if (step == 2 && m_havebooty > 0)
		{
			m_bootyicon.gameObject.SetActive(true);
			if (m_havebooty == 1)
			{
				m_bootyitem[0].gameObject.SetActive(false);
				m_bootyitem[1].gameObject.SetActive(true);
			}
			else if (m_havebooty == 2)
			{
				m_bootyitem[0].gameObject.SetActive(true);
				m_bootyitem[1].gameObject.SetActive(false);
			}
			else if (m_havebooty >= 3)
			{
				m_bootyitem[0].gameObject.SetActive(m_havebooty == 3);
				m_bootyitem[1].gameObject.SetActive(m_havebooty != 3);
			}
			play_wave((int)Sound.Victory);
		}
	}

	/// <summary>
	/// In event mode an expired timer turns the win into a failure. Otherwise it computes the
	/// rewards, updates progress on a first clear, grants loot, adds the currency and saves.
	/// </summary>
	private void set_gameclear()
	{
		if (GameLobby._Eventtype == 1)
		{
			if (m_timer_eventrun <= 0f)
			{
				set_gamefailed();
				return;
			}
		}
		string arg = string.Format("{0}, stgno:{1}, wrdno:{2}",
		define._hard > 0 ? "hard" : "normal",
		define._stageno,
		define._worldno);
		define.Instance.SendGoogleAnalytics(new GAEvent("GAME_ACTION", "Battle Success", arg));

		// LateUpdate fades out the battle music and switches to the clear clip; looping is turned
		// off first.
		m_changebgmfade = 1;
		m_bgm.loop = false;
		UIPanelShop._Update_shoplist.Clear();
		m_state = GameState.GameClear;
		m_timer_gameclear = 0f;
		m_dragfocus.gameObject.SetActive(false);
		m_lineRenderer.SetWidth(0f, 0f);
		// Full award times the buffs. This applies to a first clear and is replaced in the
		// repeat-clear branch.
		m_takecoin = Mathf.RoundToInt(m_regen.awardcoin * GClient.m_goldbuff);
		m_takecatnip = Mathf.RoundToInt(m_regen.awardcatnip * GClient.m_catnipbuff);
		Instantiate(Resources.Load("prefabs/gameclear"));
		// The wave-clear key 30 * world + wave assumes fewer than 30 waves per world.
		if (define.get_waveclear((30 * m_worldno) + m_waveno) == 0)
		{
			// 최초 Wave일경우
			m_regen.read_areainfo(m_worldno);
			int lastShiftStage = define._stageno;
			// Only when playing at or past the furthest world does the largest child area of this
			// wave move the stage forward. For example, childno {5, 7} gives shiftno 7, and the
			// stage becomes 6 if it was lower.
			if (m_worldno >= define._worldno && m_regen.areas[m_waveno].childno.Length > 0)
			{
				int shiftno = 0;
				for (int i = 0; i < m_regen.areas[m_waveno].childno.Length; i++)
				{
					if (m_regen.areas[m_waveno].childno[i] > shiftno)
					{
						shiftno = m_regen.areas[m_waveno].childno[i];
					}
				}
				// -1을 하는 이유는 shiftno는 다음 웨이브 지역이기 때문에 그것보다 1작은 값을 넣는 것이 정확하다.
				if (shiftno - 1 > define._stageno)
				{
					define._stageno = shiftno - 1;
				}
			}
			define.set_waveclear((30 * m_worldno) + m_waveno, 1);

			// Clearing a last wave advances the furthest world. Reaching world 4 without the
			// cleared flag sets up the ending, holds the world at 3 and restores the stage from
			// before the shift; otherwise the stage restarts at 1.
			if (m_isLastWave == true)
			{
				if (m_worldno >= define._worldno)
				{
					int val = define._worldno + 1;
					define._worldno = val;
					if (val >= 4 && define._iscleared == 0)
					{
						m_goEnding = true;
						m_worldno = 3;
						define._worldno = 3;
						define._stageno = lastShiftStage;
					}
					else
					{
						define._stageno = 1;
					}
				}
			}
		}
		else
		{
			RegenData rd = new RegenData();
			rd.read_areainfo(define._worldno);
			// Repeat clear: the award shrinks by 0.1 for every full 5 stages between this wave and
			// the furthest stage's parent, using integer division. For example, a gap of 12 gives
			// 12 / 5 = 2, so the ratio is 0.7 and an award of 100 becomes 70.
			aArea ar = rd.areas[define._stageno];
			int orgStageNo = get_stageno(m_worldno, m_waveno);
			int lastStageNo = get_stageno(define._worldno, ar.parentno - 1);
			float ratio = 0.9f - ((lastStageNo - orgStageNo) / 5) * 0.1f;
			m_takecoin = Mathf.RoundToInt(m_regen.awardcoin * ratio);
			m_takecatnip = Mathf.RoundToInt(m_regen.awardcatnip * ratio);
			// Floor at half the award; for example, a gap of 30 gives a ratio of 0.3, so 30 is
			// raised to 50 before the buffs apply.
			if (m_takecoin < m_regen.awardcoin / 2)
			{
				m_takecoin = m_regen.awardcoin / 2;
			}
			if (m_takecatnip < m_regen.awardcatnip / 2)
			{
				m_takecatnip = m_regen.awardcatnip / 2;
			}
			m_takecoin = Mathf.RoundToInt(m_takecoin * GClient.m_goldbuff);
			m_takecatnip = Mathf.RoundToInt(m_takecatnip * GClient.m_catnipbuff);
			rd = null;
		}
		// Bosses other than 28 add 20 percent, truncated; for example, 70 becomes 84.
		if (m_regen.bossidnr > 0 && m_regen.bossidnr != 28)
		{
			// 일반적인 보스를 죽일 때 코인을 보상해준다.
			m_takecoin += (int)(m_takecoin * 0.2f);
			m_takecatnip += (int)(m_takecatnip * 0.2f);
		}
		m_strCatnip.text = string.Empty + m_takecatnip;
		m_strGold.text = string.Empty + m_takecoin;
		// The loot goes into the inventory before save_information, so it is saved with the
		// currency.
		obtain_booty();
		define._coin += m_takecoin;
		define._catnip += m_takecatnip;
		
		// DontRequireReceiver lets army objects without a set_victory handler pass without error.
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Army");
		foreach (GameObject o in objs)
		{
			GClient g = o.GetComponent<GClient>();
			g.SendMessage("set_victory", SendMessageOptions.DontRequireReceiver);
		}
		define.Instance.save_information();

	}

	/// <summary>
	/// Ends the battle as lost. It switches to the fail-music fade and the lobby delay, and sets
	/// the mobs that are still alive to idle.
	/// </summary>
	private void set_gamefailed()
	{
		string arg = string.Format("{0}, stgno:{1}, wrdno:{2}",
			define._hard > 0 ? "hard" : "normal",
			define._stageno,
			define._worldno);
		define.Instance.SendGoogleAnalytics(new GAEvent("GAME_ACTION", "Battle Failed", arg));
		m_changebgmfade = 2;
		m_bgm.loop = false;
		UIPanelShop._Update_shoplist.Clear();
		m_state = GameState.Failed;
		m_timer_gameclear = 0f;
		m_strCatnip.text = string.Empty + m_takecatnip;
		m_strGold.text = string.Empty + m_takecoin;
		Instantiate(Resources.Load("prefabs/gamefailed"));

		GameObject[] objs = GameObject.FindGameObjectsWithTag("Mob");
		foreach (GameObject o in objs)
		{
			GClient g = o.GetComponent<GClient>();
			if (g.m_state < GClient.State.Died)
			{
				g.set_anim(GClient.State.Idle, "idle");
			}
		}
	}

	/// <summary>
	/// Empties the battle queue. Once no mobs remain, update_monster then reaches a clear.
	/// </summary>
	public override void set_mobregen_clear()
	{
		m_regen.warsno.Clear();
	}

	/// <summary>
	/// Hands out the first queued battle's mob kinds in rotation; for example, mobs {3, 5} give 3,
	/// 5, 3, and so on. It returns 0 when the queue is empty.
	/// </summary>
	public override int get_mobindex()
	{
		if (m_regen.warsno.Count > 0)
		{
			aBattle st = BattleData.arrays[m_regen.warsno[0]];
			int id = st.mobs[m_bossmobcount];
			if (++m_bossmobcount >= st.mobs.Count)
			{
				m_bossmobcount = 0;
			}
			return id;
		}
		return 0;
	}

	/// <summary>
	/// Drives spawning and the win and loss checks, and is frozen while a skill runs. In boss waves
	/// it only waits for the queue and the mobs to empty, then clears after the 5-second grace
	/// period. In normal waves it acts every 2 seconds.
	/// </summary>
	private void update_monster()
	{
		if (0f < m_timer_skillrunning)
			return;

		if (m_regen.bossidnr > 0)
		{
			if (m_regen.warsno.Count == 0 && GClient.m_mobs.Length == 0)
			{
				if (m_timer_mobregen > 0)
				{
					m_timer_mobregen -= Time.deltaTime;
					if (m_timer_mobregen <= 0)
					{
						m_timer_mobregen = 0;
						set_gameclear();
					}
				}
			}
		}
		else
		{
			m_timer_mobregen -= Time.deltaTime;
			if (m_timer_mobregen <= 0)
			{
				m_timer_mobregen = 2f;
				if (m_regen.warsno.Count > 0)
				{
					aBattle st = BattleData.arrays[m_regen.warsno[0]];
					if (st.mobs.Count > 0)
					{
						// The first tick of a battle tries maxno spawns at once, using the
						// spawn-point cycle. Later ticks add one mob at a random point. A kind
						// leaves the list only if create_enemy actually returned an object, so
						// refused spawns are retried.
						if (st.isturn == 0)
						{
							st.isturn = 1;
							for (int c = 0; c < st.maxno; c++)
							{
								int mobidx = st.mobs[0];
								if (null != create_enemy(mobidx, true))
								{
									st.mobs.RemoveAt(0);
								}
							}
						}
						else
						{
							int mobidx = st.mobs[0];
							if (null != create_enemy(mobidx))
							{
								st.mobs.RemoveAt(0);
							}
						}
					}
				}

				// A battle is dropped only after all its kinds have spawned and every mob is gone.
				// An empty queue with no mobs means victory.
				if (m_regen.warsno.Count > 0)
				{
					aBattle st = BattleData.arrays[m_regen.warsno[0]];
					if (st.mobs.Count == 0 && GClient.m_mobs.Length == 0)
					{
						m_regen.warsno.RemoveAt(0);
						m_timer_mobregen = 2f;
					}
				}
				else if (m_regen.warsno.Count == 0 && GClient.m_mobs.Length == 0)
				{
					set_gameclear();
				}
			}
		}

		// Checks for defeat every 2 seconds, except while a loading screen is up.
		if (AutoFade.Instance.m_isLoadScreen == false)
		{
			m_timer_checkfail += Time.deltaTime;
			if (m_timer_checkfail > 2f)
			{
				m_timer_checkfail = 0f;
				if (GClient.m_armies.Length <= 0)
				{
					set_gamefailed();
				}
			}
		}
	}

	/// <summary>
	/// Plays the skill itself: it dims the landscape, starts the Skill0 + index state and holds the
	/// skill timer for the skill's runtime. Flash skills schedule a flash after 1.5 or 1.1 seconds,
	/// and MoveJump queues a jump event on the hero's current target. Every actor except the caster
	/// is paused, and the pending idx is cleared so the end of this skill restores play instead of
	/// starting it again.
	/// </summary>
	public override void run_skillanim(GPlayer plr, int indexskill)
	{
		set_landscape_color(0.5f, 0.5f, 0.5f);
		plr.set_anim((GClient.State)((int)GClient.State.Skill0 + indexskill), "skill" + indexskill);
		m_timer_skillrunning = plr.m_activeskill[indexskill].runtime;

		int idx = plr.m_activeskill[indexskill].idx;
		if (idx == (int)ActionSkill.WhiteFlash)
		{
			m_timer_whiteflash = 1.5f;
			m_flashtype = (int)WhiteFlash.FlashType.IceAge;
		}
		else if (idx == (int)ActionSkill.BlueFlash)
		{
			m_timer_whiteflash = 1.1f;
			m_flashtype = (int)WhiteFlash.FlashType.BlueSky;
		}
		else if (idx == (int)ActionSkill.MoveJump)
		{
			GClient target = plr.m_target.GetComponent<GClient>();
			plr.create_skillevent(GTimeEvent.EType.JumpBegin, 0.9f, new Color(1f, 1f, 1f, 1f), 0, target.m_idnr);
		}

		set_actors_animpause(true);
		plr.set_anim_pause(false);
		m_startskillidx = 0;
	}

	/// <summary>
	/// Updates the cooldown sliders for the selected hero and resolves the end of the skill timer.
	/// </summary>
	private void update_skill()
	{
		GPlayer plr = GPlayer.m_selecthero == null ? null : GPlayer.m_selecthero.GetComponent<GPlayer>();
		for (int j = 0; plr != null && j < 3; j++)
		{
			if (plr.m_activeskill[j].Lv > 0)
			{
				// The fill is 1 minus the used share; for example, timer 3 of cooltime 12 gives
				// 0.75. Negative values are clamped to 0.
				m_slidActiveskill[j].sliderValue = 1f - (plr.m_timer_skill[j] / plr.m_activeskill[j].cooltime);
				if (m_slidActiveskill[j].sliderValue < 0)
				{
					m_slidActiveskill[j].sliderValue = 0f;
				}
				if (m_slidActiveskill[j].gameObject.activeSelf == false && m_slidActiveskill[j].sliderValue > 0)
				{
					m_slidActiveskill[j].gameObject.SetActive(true);
				}
				if (plr.m_sign_skill[j] > 0)
				{
					m_slidActiveskill[j].gameObject.SetActive(false);
					m_skillclicktimer[j] = 0.5f;
				}
			}
		}

		// When the ready phase ends with a pending skill, a skill from the list whose target is
		// not within is_frontage range is handed to the hero through m_haveto_skill (index + 1),
		// and play resumes so the hero can approach first. Any other skill starts run_skillanim.
		// When a skill animation ends (nothing pending), the landscape brightens and play resumes.
		if (m_timer_skillrunning > 0f)
		{
			m_timer_skillrunning -= Time.deltaTime;
			if (m_timer_skillrunning <= 0f)
			{
				m_timer_skillrunning = 0f;
				int type = 0;
				if (m_startskillidx > 0 && plr != null)
				{
					int[] restrictSkillType =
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
					for (int i = 0; i < restrictSkillType.Length; i++)
					{
						if (restrictSkillType[i] == m_startskillidx)
						{
							type = 1;
							if (plr.is_frontage(plr.m_target, plr.m_range))
							{
								type = 2;
							}
							break;
						}
					}
					m_startskillidx = 0;
					if (type == 1)
					{
						// not collision
						plr.m_haveto_skill = m_skillindex + 1;
						m_landscape_color_white = true;
						set_actors_animpause(false);
					}
					else
					{
						run_skillanim(m_skillbeginner, m_skillindex);
						m_skillbeginner = null;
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
	/// Advances the event clock, boss spawn, skill-ready lock, flash, camera shake, notice fade and
	/// landscape brightening.
	/// </summary>
	private void update_timer()
	{
		if (m_timer_eventrun > 0f)
		{
			// The event clock only runs while enemies remain. The label is redrawn on each
			// whole-second change; for example, 125 shows 02 and :05.
			if (m_regen.warsno.Count > 0 || GClient.m_mobs.Length > 0)
			{
				int prev_runtime = (int)m_timer_eventrun;
				m_timer_eventrun -= Time.deltaTime;
				if (m_timer_eventrun <= 0f)
				{
					m_timer_eventrun = 0f;
				}
				if (prev_runtime != (int)m_timer_eventrun && GameLobby._Eventtype == 1)
				{
					int val = (int)m_timer_eventrun;
					int min = val / 60;
					int sec = val - ((val / 60) * 60);
					m_strEventTime[0].text = string.Format("{0:00}", min);
					m_strEventTime[1].text = string.Format(":{0:00}", sec);
				}
			}
		}

		// Requires the skill timer to be exactly 0, which update_skill sets when a skill ends, so
		// the boss never appears during a skill.
		if (0f < m_timer_bossgen && m_timer_skillrunning == 0f)
		{
			m_timer_bossgen -= Time.deltaTime;
			if (m_timer_bossgen <= 0f)
			{
				m_timer_bossgen = 0f;
				create_enemy(m_regen.bossidnr);
			}
		}

		if (0f < m_timer_skillready)
		{
			m_timer_skillready -= Time.deltaTime;
			if (m_timer_skillready <= 0f)
			{
				m_timer_skillready = 0f;
			}
		}

		if (0f < m_timer_whiteflash)
		{
			m_timer_whiteflash -= Time.deltaTime;
			if (m_timer_whiteflash <= 0f)
			{
				m_timer_whiteflash = 0f;
				GameObject o = find_charobj("prefabs/whiteef");
				WhiteFlash flash = o.GetComponent<WhiteFlash>();
				flash.initialize((WhiteFlash.FlashType)m_flashtype);
			}
		}

		if (m_camshake != null && m_camshake.updae_timer())
		{
			m_camshake = null;
		}

		if (0f < m_timer_notic)
		{
			m_timer_notic -= Time.deltaTime;
			if (m_timer_notic <= 0f)
			{
				m_timer_notic = 0f;
			}
			// The notice stays fully opaque above 1 second and then fades linearly with the timer.
			if (1f < m_timer_notic)
			{
				m_strNotic[0].alpha = m_strNotic[1].alpha = 1f;
			}
			else
			{
				m_strNotic[1].alpha = m_strNotic[0].alpha = Mathf.Lerp(0f, 1f, m_timer_notic);
			}
		}

		// Brightening gains 3 per second, so going from 0.5 to above 1 takes about a sixth of a
		// second; the color is then set to exactly white.
		if (m_landscape_color_white)
		{
			float plus = Time.deltaTime * 3f;
			m_landspace.color.r += plus;
			m_landspace.color.g += plus;
			m_landspace.color.b += plus;
			if (m_landspace.color.r > 1f)
			{
				set_landscape_color(1f, 1f, 1f);
				m_landscape_color_white = false;
			}
		}
	}

	/// <summary>
	/// Spreads attackers around their target in two passes: armies around mobs, then mobs around
	/// armies. A lone attacker picks its own position. Several attackers are assigned greedily, in
	/// list order, to the nearest free slot among four offsets (plus or minus 95 or 85 in x, plus
	/// or minus 26 in y); from the fifth attacker on, no slot is left and their position is
	/// unchanged.
	/// </summary>
	private void update_adjust_attposition()
	{
		List<Vector2> pos = new List<Vector2>();
		for (int i = 0; i < 2; i++)
		{
			GameObject[] orgs = i == 0 ? GClient.m_mobs : GClient.m_armies;
			GameObject[] attackers = i == 0 ? GClient.m_armies : GClient.m_mobs;

			for (int x = 0; x < 10; x++)
			{
				m_selection[x] = null;
			}

			foreach (GameObject org in orgs)
			{
				int cnt = 0;

				foreach (GameObject attacker in attackers)
				{
					GClient cl = attacker.GetComponent<GClient>();
					if (cl.m_target == org)
					{
						m_selection[cnt++] = cl;
					}
				}

				if (cnt > 0)
				{
					if (cnt == 1)
					{
						m_selection[0].find_normal_attposition();
					}
					else
					{
						pos.Clear();
						pos.Add(new Vector2(95f, 26f));
						pos.Add(new Vector2(85f, -26f));
						pos.Add(new Vector2(-95f, 26f));
						pos.Add(new Vector2(-85f, -26f));
						for (int j = 0; j < cnt; j++)
						{
							int idx = -1;
							float mindist = 10000f;
							Vector3 cur = m_selection[j].transform.position;
							for (int x = 0; x < pos.Count; x++)
							{
								float f = define.Instance.get_distance(cur.x, cur.y, org.transform.position.x + pos[x].x, org.transform.position.y + pos[x].y);
								if (f < mindist)
								{
									idx = x;
									mindist = f;
								}
							}

							if (0 <= idx)
							{
								m_selection[j].set_attposition(org.transform.position.x + pos[idx].x, org.transform.position.y + pos[idx].y);
								m_selection[j] = null;
								pos.RemoveAt(idx);
							}
						}
					}
				}
			}
		}
		pos = null;
	}

	/// <summary>
	/// Attribute 201 is the quit box opened in Update; Yes quits the application.
	/// </summary>
	public override void ResponseMessagebox(bool isYes)
	{
		int idx = UIPanelMessagebox._attribut;

		if (idx == 201)
		{
			if (isYes)
			{
				Application.Quit();
			}
		}
	}

	private void Update()
	{
		// A paused game has timeScale 0, so deltaTime is 0 and the whole frame is skipped.
		if (Time.deltaTime == 0)
			return;

		if (Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.Escape))
		{
			UIPanelMessagebox.ShowMessagebox(m_cameras[0].transform, "Are you sure quit?", UIPanelMessagebox.Type.YesNo, gameObject, 201);
			return;
		}

		if (define.debug && Input.GetKeyUp(KeyCode.Z))
		{
			set_gameclear();
		}

		// Reset every frame and set when a press hits any image button, so taps on the UI never
		// start a selection or drag.
		m_buttondown = false;
		if (m_state == GameState.Run)
		{
			// These arrays must be refreshed before the touch handlers and update steps below,
			// which all read them.
			GClient.m_armies = GameObject.FindGameObjectsWithTag("Army");
			GClient.m_mobs = GameObject.FindGameObjectsWithTag("Mob");

			for (int i = 0; i < 3; i++)
			{
				if (m_skillclicktimer[i] > 0f)
				{
					// The 0.5 pulse falls at 5 per second, so it lasts 0.1 seconds; PingPong(t,
					// 0.25) scales the button between 1 and 1.25.
					m_skillclicktimer[i] -= Time.deltaTime * 5f;
					if (m_skillclicktimer[i] <= 0f)
					{
						m_skillclicktimer[i] = 0f;
					}
					float d = Mathf.PingPong(m_skillclicktimer[i], 0.25f);
					Vector3 localscale = m_butActiveSkill[i].transform.localScale;
					localscale.x = localscale.y = 1f + d;
					m_butActiveSkill[i].transform.localScale = localscale;
				}
			}

			if (InputHelper.IsPress)
			{
				RaycastHit rc;
				Vector3 touchpos = InputHelper.TouchPos;
				Ray r = m_uicamera.ScreenPointToRay(touchpos);
				UIImageButton[] buttons = FindObjectsOfType(typeof(UIImageButton)) as UIImageButton[];
				foreach (UIImageButton b in buttons)
				{
					if (b.collider.Raycast(r, out rc, 100000))
					{
						m_buttondown = true;
						break;
					}
				}

				if (m_buttondown == false)
				{
					// The first pressed frame begins a touch, and later frames move it; release
					// ends it.
					if (!m_touchdown)
					{
						m_touchdown = true;
						onTouchBegin(touchpos);
					}
					else
					{
						onTouchMove(touchpos);
					}
				}
			}
			else
			{
				if (m_touchdown)
				{
					m_touchdown = false;
					onTouchEnd();
				}
			}

			update_monster();
			update_skill();
			update_timer();
			update_adjust_attposition();
		}
		else if (m_state == GameState.GameClear)
		{
			// The clear result stays up 7 seconds before the ending or the lobby loads; a failure
			// waits 6 seconds.
			m_timer_gameclear += Time.deltaTime;
			if (m_timer_gameclear > 7f)
			{
				if (m_goEnding)
				{
					AutoFade.LoadLevel("GameEnding", 1.5f, 1.5f, Color.black);
				}
				else
				{
					AutoFade.Instance.start_loading();
					AutoFade.LoadLevel("GameLobby", 1.5f, 1.5f, Color.black);
				}
			}
		}
		else if (m_state == GameState.Failed)
		{
			m_timer_gameclear += Time.deltaTime;
			if (m_timer_gameclear > 6f)
			{
				AutoFade.Instance.start_loading();
				AutoFade.LoadLevel("GameLobby", 1.5f, 1.5f, Color.black);
			}
		}
	}

	/// <summary>
	/// Counts down the sound cooldowns and performs the music switch that set_gameclear and
	/// set_gamefailed request.
	/// </summary>
	private void LateUpdate()
	{
		for (int i = 0; i < m_overlapsnd.Length; i++)
		{
			if (m_overlapsnd[i] > 0f)
			{
				m_overlapsnd[i] -= Time.deltaTime;
				if (m_overlapsnd[i] <= 0f)
				{
					m_overlapsnd[i] = 0f;
				}
			}
		}

		if (m_changebgmfade > 0)
		{
			// Volume falls by 1 per second. At 0 it is restored to 1, the result clip replaces the
			// battle music, and the result background appears.
			m_bgm.volume -= Time.deltaTime;
			if (m_bgm.volume <= 0f)
			{
				m_bgm.volume = 1f;
				m_bgm.Stop();
				m_bgm.clip = m_changebgmfade == 1 ? m_clearbgmclip : m_failbgmclip;
				m_changebgmfade = 0;
				m_resultBack.SetActive(true);
				define.Instance.PlayBGM(m_bgm);
			}
		}
	}

	/// <summary>
	/// Uses the army and mob lists from the last refresh in Update.
	/// </summary>
	private void set_actors_animpause(bool pause)
	{
		GameObject[] objs = GClient.m_armies;
		foreach (GameObject o in objs)
		{
			GClient g = o.GetComponent<GClient>();
			g.set_anim_pause(pause);
		}

		objs = GClient.m_mobs;
		foreach (GameObject o in objs)
		{
			GClient g = o.GetComponent<GClient>();
			g.set_anim_pause(pause);
		}
	}

	/// <summary>
	/// Spawns a pooled enemy. It returns null when no battle is queued, or when the live count
	/// (kind 18 and kinds 20 and up are not counted) has reached the battle's maxno, unless the new
	/// kind is 18.
	/// </summary>
	public override GameObject create_enemy(int kind, bool sametime = false)
	{
		if (0 == m_regen.warsno.Count)
			return null;

		int count = GClient.m_mobs.Length;
		foreach (GameObject g in GClient.m_mobs)
		{
			GClient cl = g.GetComponent<GClient>();
			if (cl.m_kind == 18 || 20 <= cl.m_kind)
				count--;
		}
		aBattle st = BattleData.arrays[m_regen.warsno[0]];
		if (count >= st.maxno && kind != 18)
			return null;

		float[] appearx = { -100f, -100f, 1050f, 1050f, -100f, 1050f };
		float[] appeary = { -220f, -550f, -220f, -550f, -380f, -380f };
		string path = string.Format("prefabs/m{0:00}", kind);
		GameObject obj = find_charobj(path);
		// Bosses (kind 20 and up) appear at the fixed point (1000, -350). Others use one of six
		// edge points, either from the cycle or chosen at random.
		if (obj != null)
		{
			int appearcount;
			if (sametime == true)
			{
				appearcount = m_appearcount++;
			}
			else
			{
				appearcount = UnityEngine.Random.Range(0, 6);
			}
			
			// The post-increment plus this wrap yields 0..5 repeatedly.
			if (m_appearcount > 5)
			{
				m_appearcount = 0;
			}
			
			if (kind >= 20)
			{
				GBoss g = obj.GetComponent<GBoss>();
				g.create_enemy(kind, m_enemycount++, 1000, -350, m_regen.hardness);
			}
			else
			{
				GMob g = obj.GetComponent<GMob>();
				g.create_enemy(kind, m_enemycount++, appearx[appearcount], appeary[appearcount], m_regen.hardness);
			}

			if (m_enemycount >= 20000)
			{
				m_enemycount = 11;
			}
		}
		// Refreshing m_mobs right away lets the next call in the same frame count this new mob,
		// which the update_monster loop relies on.
		GClient.m_mobs = GameObject.FindGameObjectsWithTag("Mob");
		return obj;
	}

	/// <summary>
	/// Pulls a one-shot animation from the pool. With no body it plays at the given world point;
	/// otherwise init_recycling attaches it to the body with the given offsets.
	/// </summary>
	public static OnceAnimation create_body_effect(GameObject body, string path, float x = 0f, float y = 0f, float z = -0.1f)
	{
		GameObject obj = find_charobj(path);
		OnceAnimation g = obj.GetComponent<OnceAnimation>();
		if (body == null)
		{
			g.initialize(false);
			g.set_position(new Vector3(x, y, z));
		}
		else
		{
			g.init_recycling(body, x, y, z);
		}
		return g;
	}

	/// <summary>
	/// Returns an inactive pooled copy of the prefab, or instantiates and pools a new one. The path
	/// must begin with an eight-character folder such as prefabs/; for example, prefabs/m05 matches
	/// an object named m05(Clone). A reused copy is moved to x 10000 and activated, so callers must
	/// position it.
	/// </summary>
	public static GameObject find_charobj(string prefabsName)
	{
		if (prefabsName == null || prefabsName.Length < 2)
		{
			return null;
		}
		string cmpname = prefabsName.Substring(8);
		foreach (GameObject g in m_prefabs)
		{
			if (g.activeSelf == false && g.name == cmpname + "(Clone)")
			{
				define.Instance.setPosition(g.transform, 10000, 0, 0);
				g.SetActive(true);
				return g;
			}
		}
		GameObject obj = (GameObject)Instantiate(Resources.Load(prefabsName));
		if (obj != null)
			m_prefabs.Add(obj);
		return obj;
	}

	/// <summary>
	/// When the selected hero dies, clears the selection, hides the hero marker and the skill UI.
	/// The drag marker is hidden only if it sits exactly at the hero's x and y.
	/// </summary>
	public override void set_die_hero(GameObject ob)
	{
		if (ob == GPlayer.m_selecthero)
		{
			Vector3 v1 = m_dragfocus.transform.position;
			Vector3 v2 = GPlayer.m_selecthero.transform.position;
			if (v1.x == v2.x && v1.y == v2.y)
			{
				m_dragfocus.gameObject.SetActive(false);
			}
			GPlayer.m_selecthero = null;
			m_herofocus.SetActive(false);

			for (int i = 0; i < 3; i++)
			{
				m_butActiveSkill[i].gameObject.SetActive(false);
				m_slidActiveskill[i].gameObject.SetActive(false);
			}
		}
	}

	private void onTouchBegin(Vector3 point)
	{
		if (m_buttondown == true)
			return;

		m_touchlength = 0f;
		m_touchchar = false;
		m_touchpoint.Set(point.x, point.y, point.z);
		m_touchbegin.Set(point.x, point.y, point.z);
		GameObject select = check_touch_actor("Army");
		// A touch on a hero is ignored during the half-second lock set by a skill press. A newly
		// selected hero gets the marker, a sound and buttons for each skill with Lv above 0; a
		// slider shows while that skill is still cooling down.
		if (select != null && m_timer_skillready == 0f)
		{
			m_touchchar = true;
			if (GPlayer.m_selecthero != select)
			{
				GPlayer.m_selecthero = select;
				Vector3 v = GPlayer.m_selecthero.transform.position;
				define.Instance.setPosition(m_herofocus.transform, v.x, v.y, v.z + 0.3f);
				m_herofocus.SetActive(true);
				play_wave((int)Sound.Select);

				GPlayer plr = GPlayer.m_selecthero.GetComponent<GPlayer>();
				for (int j = 0; j < 3; j++)
				{
					if (plr.m_activeskill[j].Lv > 0)
					{
						m_slidActiveskill[j].gameObject.SetActive(true);
						m_butActiveSkill[j].gameObject.SetActive(true);
						define.Instance.set_image_NGUIImageButton(m_butActiveSkill[j], plr.m_activeskill[j].image, plr.m_activeskill[j].image);
						define.Instance.set_image_NGUISlider(m_slidActiveskill[j], plr.m_activeskill[j].image, "skillblock");
						m_slidActiveskill[j].gameObject.SetActive(plr.m_timer_skill[j] < plr.m_activeskill[j].cooltime);
					}
					else
					{
						m_butActiveSkill[j].gameObject.SetActive(false);
						m_slidActiveskill[j].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Places the drag marker. A drag over empty ground is clamped to the bounds from
	/// MakeScreenArea, while a touched actor is tested at the raw touch point. The marker moves
	/// only if that screen point hits the walkable area.
	/// </summary>
	private void restriction_dragfocus(float x, float y, bool isTouchActor)
	{
		if (!isTouchActor)
		{
			if (x < m_screenMin.x)
			{
				x = m_screenMin.x;
			}
			if (y < m_screenMin.y)
			{
				y = m_screenMin.y;
			}
			if (x > m_screenMax.x)
			{
				x = m_screenMax.x;
			}
			if (y > m_screenMax.y)
			{
				y = m_screenMax.y;
			}
			m_pos.x = x;
			m_pos.y = y;
		}
		else
		{
			m_pos.x = m_touchpoint.x;
			m_pos.y = m_touchpoint.y;
		}

		RaycastHit rc;
		Ray r = m_cameras[0].ScreenPointToRay(m_pos);
		if (m_moveArea.collider.Raycast(r, out rc, 10000))
		{
			Vector3 v3 = m_camera[1].camera.ScreenToWorldPoint(new Vector3(x, y, 0f));
			// Screen pixels are never negative, so a negative y is taken as world coordinates
			// passed for a touched actor and used as they are; otherwise x and y are screen pixels
			// converted through m_camera[1].
			float px = y < 0 ? x : v3.x;
			float py = y < 0 ? y : v3.y;
			define.Instance.setPosition(m_dragfocus.transform, px, py, 27f);
		}
	}

	private void onTouchMove(Vector3 point)
	{
		if (m_buttondown == true)
			return;

		m_touchpoint.Set(point.x, point.y, point.z);
		Vector3 v = m_touchpoint - m_touchbegin;
		if (v.magnitude > m_touchlength)
		{
			m_touchlength = v.magnitude;
		}

		if (m_touchchar && GPlayer.m_selecthero != null)
		{
			// Dragging starts after 20 pixels of movement, or continues if the marker is already
			// shown.
			if (m_touchlength > 20f || m_dragfocus.gameObject.activeSelf == true)
			{
				if (m_dragfocus.gameObject.activeSelf == false)
				{
					m_dragfocus.gameObject.SetActive(true);
				}

				GPlayer g = GPlayer.m_selecthero.GetComponent<GPlayer>();
				// Heroes with m_atype 1 aim at armies, shown in yellow; the others aim at mobs,
				// shown in red. Empty ground shows a white marker with a green line.
				if (g.m_atype == 1)
				{
					GameObject target = check_touch_actor("Army");
					if (target != null)
					{
						restriction_dragfocus(target.transform.position.x, target.transform.position.y, true);
						m_dragfocus.SetMeshColor(Color.yellow);
						m_lineRenderer.SetColors(Color.yellow, Color.yellow);
					}
					else
					{
						restriction_dragfocus(point.x, point.y, false);
						m_dragfocus.SetMeshColor(Color.white);
						m_lineRenderer.SetColors(Color.green, Color.green);
					}
				}
				else
				{
					GameObject target = check_touch_actor("Mob");
					if (target != null)
					{
						restriction_dragfocus(target.transform.position.x, target.transform.position.y, true);
						m_dragfocus.SetMeshColor(Color.red);
						m_lineRenderer.SetColors(Color.red, Color.red);
					}
					else
					{
						restriction_dragfocus(point.x, point.y, false);
						m_dragfocus.SetMeshColor(Color.white);
						m_lineRenderer.SetColors(Color.green, Color.green);
					}
				}
			}
		}
	}

	/// <summary>
	/// Releasing a drag from a living hero starts the marker pulse and gives an order. Over a valid
	/// actor it sets a new target, and heroes with m_atype above 0 reset to idle. Over ground it
	/// saves the old target id (-1 if none), cancels the target and any pending skill, then warps
	/// when the Warp passive is charged or walks to the marker otherwise.
	/// </summary>
	private void onTouchEnd()
	{
		if (m_buttondown == true)
			return;

		m_touchlength = 0f;
		if (m_touchchar && m_dragfocus.gameObject.activeSelf == true && GPlayer.m_selecthero != null)
		{
			m_timer_dragfocus = 1f;
			GPlayer st = GPlayer.m_selecthero.GetComponent<GPlayer>();
			if (st.m_changestate < GClient.State.Died)
			{
				play_wave((int)Sound.TouchEnd);
				GameObject obj = check_touch_actor(st.m_atype == 1 ? "Army" : "Mob");
				if (obj != null)
				{
					if (obj.gameObject != st.m_target)
					{
						st.set_target(obj);
						if (st.m_atype > 0)
						{
							st.set_anim(GClient.State.Idle, "idle");
						}
					}
				}
				else
				{
					st.m_target_backup = (st.m_target == null ? -1 : st.m_target.GetComponent<GClient>().m_idnr);
					st.set_targetcancel(null);
					st.m_haveto_skill = 0;
					if (st.find_passiveskill((int)PassiveSkill.Warp)
						&& st.m_timer_warp >= GPlayer.WARPTIME)
					{
						st.set_warp(m_dragfocus.transform.position);
					}
					else
					{
						st.set_move(m_dragfocus.transform.position);
					}
				}
			}
		}
	}

	/// <summary>
	/// Any channel below 1 stops the brightening in update_timer, so dimming for a skill overrides
	/// a pending return to white.
	/// </summary>
	public void set_landscape_color(float r, float g, float b)
	{
		if (r < 1f || g < 1f || b < 1f)
		{
			m_landscape_color_white = false;
		}
		m_landspace.color.r = r;
		m_landspace.color.g = g;
		m_landspace.color.b = b;
	}

	public void didend_skillready()
	{
	}

	/// <summary>
	/// Puts loot into the first empty inventory slot (idx 0); with no free slot nothing is given.
	/// An event reward is copied as it is. Otherwise Range(0,100) decides: above 30 gives nothing,
	/// 0..3 picks from the weighted table, and 4..30 picks a rank item.
	/// </summary>
	private bool obtain_booty()
	{
		m_bootyicon.gameObject.SetActive(false);
		m_bootyitem[0].gameObject.SetActive(false);
		m_bootyitem[1].gameObject.SetActive(false);
		int pick = -1;
		for (int i = 0; i < (int)ItemSlot.Type.Size; i++)
		{
			if (define._inven[i].idx == 0)
			{
				pick = i;
				break;
			}
		}
		if (pick == -1)
		{
			return false;
		}
		if (GameLobby._Eventtype > 0 && GameLobby._Reward != null)
		{
			aItem it = ItemData.arrays[GameLobby._Reward.idx - 1];
			int type;
			if (it.kind <= (int)ItemData.Kind.SealArmor)
				type = 1;
			else
				type = 0;
			define._inven[pick].copy(GameLobby._Reward);
			m_havebooty = type > 0 ? 3 : 4;
			m_bootyitem[type > 0 ? 0 : 1].spriteName = it.image;
			return true;
		}
		else
		{
			int success = UnityEngine.Random.Range(0, 100);
			if (success > 30)
			{
				return false;
			}
			else
			{
				if (success < 4)
				{
					// Entry i stands for item id i + 121 with weight ar[i] + m_worldno; weights of
					// 0 or less are never picked. For example, in world 2 a 6 becomes 8, a 0
					// becomes 2 and a -2 becomes 0.
					int[] ar = { 6, 0, 0, 6, 0, 6, 0, 6, 0, 6, 0, -1, 6, 0, -1, -1, 6, 0, -2, -2 };
					List<int> ls = new List<int>();
					for (int i = 0; i < ar.Length; i++)
					{
						ar[i] += m_worldno;
						for (int j = 0; j < ar[i]; j++)
						{
							ls.Add(i + 121);
						}
					}
					aItem it = ItemData.arrays[ls[UnityEngine.Random.Range(0, ls.Count)] - 1];
					define._inven[pick] = ItemSlot.create(it.idx);
					ls = null;

					m_havebooty = 1;
					m_bootyitem[1].spriteName = it.image;
				}
				else
				{
					List<aItem> ls = new List<aItem>();
					// About 30 in 100 picks come from kinds up to SealArmor and the rest from
					// kinds above it up to SealShoes. With 77 in 100 odds the rank drops one below
					// the regen shoprank.
					success = UnityEngine.Random.Range(0, 100);
					int type = success < 30 ? 1 : 0;
					int shoprank = m_regen.shoprank;
					if (UnityEngine.Random.Range(0, 100) < 77)
					{
						shoprank--;
					}
					foreach (aItem it in ItemData.arrays)
					{
						if (it.rank == shoprank)
						{
							if (type > 0)
							{
								if (it.kind <= (int)ItemData.Kind.SealArmor)
								{
									ls.Add(it);
								}
							}
							else if (it.kind > (int)ItemData.Kind.SealArmor
											&& it.kind <= (int)ItemData.Kind.SealShoes)
							{
								ls.Add(it);
							}
						}
					}

					aItem item = ls[UnityEngine.Random.Range(0, ls.Count)];
					define._inven[pick] = ItemSlot.create(item.idx);
					// The set_magicupgrade argument depends on the boss: 1 for bosses 23..26, 0
					// for 27, 3 for other bosses, and 3 with a 20 in 100 chance when there is no
					// boss.
					if (m_regen.bossidnr >= 23 && m_regen.bossidnr <= 26)
					{
						GameLobby.set_magicupgrade(define._inven[pick], 1);
					}
					else if (m_regen.bossidnr == 27)
					{
						GameLobby.set_magicupgrade(define._inven[pick], 0);
					}
					else if (m_regen.bossidnr > 0 && m_regen.bossidnr < 27)
					{
						GameLobby.set_magicupgrade(define._inven[pick], 3);
					}
					else if (UnityEngine.Random.Range(0, 100) < 20)
					{
						GameLobby.set_magicupgrade(define._inven[pick], 3);
					}
					m_havebooty = type > 0 ? 3 : 4;
					m_bootyitem[type > 0 ? 0 : 1].spriteName = item.image;
					ls = null;
				}
			}
		}
		return true;
	}

	public override RegenData get_regendata()
	{
		return m_regen;
	}

	/// <summary>
	/// Starts a skill's ready phase for the selected hero. The buttons only show with a hero
	/// selected, so GPlayer.m_selecthero is expected to be set. Presses are refused while a skill
	/// runs or the hero is dead, at zero HP or under a bad status.
	/// </summary>
	private void onClickActiveSkill(string type)
	{
		GPlayer plr = GPlayer.m_selecthero.GetComponent<GPlayer>();
		if (0 < m_timer_skillrunning || GClient.State.Died <= plr.m_changestate || 0 >= plr.m_chp || plr.m_badstatus)
			return;

		m_skillbeginner = plr;
		m_startskillidx = 0;
		// The half-second selection lock is set before the remaining checks, so even a press
		// refused below still blocks hero selection for that time.
		m_timer_skillready = 0.5f;
		int idx = define.Instance.GetIndexFromString(type, "butActiveSkill");
		// Refused while the camera shakes or the skill's slider is showing, which means it is
		// still cooling down.
		if (m_camshake != null || m_slidActiveskill[idx].gameObject.activeSelf)
		{
			return;
		}
		int startSkillIdx = plr.m_activeskill[idx].idx;
		int[] requireTarget =
		{
			(int)ActionSkill.SelfRangeAttackDie,
			(int)ActionSkill.SelfRangeAttack, (int)ActionSkill.CanPrisonSelfRangeAttack,
			(int)ActionSkill.NearRangeAttack, (int)ActionSkill.ScareAndAttack,
			(int)ActionSkill.BadStatusSelfRangeAttack, (int)ActionSkill.ScareAndCheerSelfAttack,
			(int)ActionSkill.GoodBadStatus,
			(int)ActionSkill.SelfRangeHeal, (int)ActionSkill.MoveJump,
			(int)ActionSkill.GoodBadStatusRangeHealDel,
			(int)ActionSkill.CrowdDamageSelfRangeAttack,
			(int)ActionSkill.IncreaceAttackSelfRangeAttack, (int)ActionSkill.SelfRangeAttackDel,
		};
		// Skills in this list need a current target; without one, a notice is shown instead.
		for (int i = 0; i < requireTarget.Length; i++)
		{
			if (requireTarget[i] == startSkillIdx && plr.m_target == null)
			{
				set_notic_string(define.Instance.get_string((int)SmallTitle.Att0));
				return;
			}
		}
		play_wave((int)Sound.TouchEnd);
		m_skillindex = idx;
		plr.m_timer_skill[idx] = 0f;
		m_timer_skillrunning = plr.m_activeskill[idx].runtime - 0.4f;
		if (m_skillclicktimer[idx] == 0f)
		{
			m_skillclicktimer[idx] = 0.5f;
		}
		// Stores the pending skill for update_skill, dims the scene, shakes the camera and pauses
		// every actor until the ready timer runs out.
		m_startskillidx = startSkillIdx;
		m_timer_skillrunning = 0.6f;
		m_slidActiveskill[idx].gameObject.SetActive(true);
		set_landscape_color(0.5f, 0.5f, 0.5f);
		set_camera_shake(0);
		play_wave((int)Sound.PredictSkill);
		create_body_effect(GPlayer.m_selecthero, "prefabs/skillready", 0f, 40f, -1f);
		set_actors_animpause(true);
	}

	/// <summary>
	/// Freezes time, which makes Update skip its frames, and swaps input from the battle panel to
	/// the pause panel. It does nothing if the game is already paused or finished.
	/// </summary>
	private void onClickPause(bool snd = true)
	{
		if (m_state == GameState.Pause || m_state == GameState.GameClear || m_state == GameState.Failed)
		{
			return;
		}
		Time.timeScale = 0f;
		if (snd)
		{
			play_wave((int)Sound.TouchEnd);
		}
		m_state = GameState.Pause;

		define.Instance.set_collider(m_panels[0].gameObject, false);
		define.Instance.set_active_collider(m_panels[1].gameObject, true);
	}

	/// <summary>
	/// Leaves for the lobby. It restores the time scale so the fade can run and sets the actors
	/// that are still alive to idle.
	/// </summary>
	private void onClickEscape()
	{
		play_wave((int)Sound.TouchEnd);
		Time.timeScale = 1f;

		define.Instance.set_active_collider(m_panels[1].gameObject, false);
		m_state = GameState.Pause;
		foreach (GameObject o in GClient.m_armies)
		{
			GClient g = o.GetComponent<GClient>();
			if (g.m_state < GClient.State.Died)
			{
				g.set_anim(GClient.State.Idle, "idle");
			}
		}
		foreach (GameObject o in GClient.m_mobs)
		{
			GClient g = o.GetComponent<GClient>();
			if (g.m_state < GClient.State.Died)
			{
				g.set_anim(GClient.State.Idle, "idle");
			}
		}
		AutoFade.Instance.start_loading();
		AutoFade.LoadLevel("GameLobby", 1.5f, 1.5f, Color.black);
	}

	private void onClickResume()
	{
		play_wave((int)Sound.TouchEnd);

		define.Instance.set_collider(m_panels[0].gameObject, true);
		define.Instance.set_active_collider(m_panels[1].gameObject, false);
		m_state = GameState.Run;
		Time.timeScale = 1f;
	}

	private void onClickTempGameClear()
	{
		play_wave((int)Sound.TouchEnd);

		Time.timeScale = 1f;
		define.Instance.set_active_collider(m_panels[1].gameObject, false);
		set_gameclear();
	}

	/// <summary>
	/// Out-of-range indices are ignored. Only clip 0 gets a 0.1-second cooldown, so repeated calls
	/// within that time play it once; other clips always play.
	/// </summary>
	public override void play_wave(int idx)
	{
		if (idx >= m_snd.Length)
			return;

		if (m_overlapsnd[idx] == 0)
		{
			if (idx == 0)
			{
				m_overlapsnd[idx] = 0.1f;
			}
			define.Instance.PlayWave(audio, m_snd[idx]);
		}
	}

	public override void GUIGameEndMode_Destory()
	{
	}

	public override void did_fade_end()
	{
	}

	private void OnClickButtonUp(string type)
	{
	}

	/// <summary>
	/// Routes button presses by name; any name containing butActiveSkill goes to the skill handler,
	/// which reads the button's index from the name.
	/// </summary>
	private void OnClickButtonDown(string type)
	{
		if (type.Contains("butActiveSkill"))
		{
			onClickActiveSkill(type);
		}
		else if (type == "butPause")
		{
			onClickPause();
		}
		else if (type == "butEscape")
		{
			onClickEscape();
		}
		else if (type == "butResume")
		{
			onClickResume();
		}
		else if (type == "butTempGameClear")
		{
			onClickTempGameClear();
		}
	}

	private void OnActivate(UICheckbox check)
	{
	}
}

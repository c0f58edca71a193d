/*
 * Runs the lobby scene: the world map of stages, the shop, forge, skill-shop, hero and bank
 * panels, lobby tutorials, in-app purchase results and a cooldown-gated rewarded video button.
 * Awake sets the singleton and wires the bottom-menu buttons, and Start builds the current world's
 * map through onClickWorld, hides the persistent hero objects, starts any pending tutorial and
 * queries unconsumed purchases. Panels live in m_panels by fixed index and are created on first
 * use; opening one disables the world map's collider (panel 0), and each back handler disables its
 * panels and rebuilds the map. Named button releases arrive through OnClickButtonUp, message-box
 * answers through ResponseMessagebox keyed by attribute, and Update drives the battle-start
 * countdown, ambient sounds and the video cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLobby : GameBasic {

	/// <summary>
	/// Seconds the rewarded-video button stays locked after a show; 300 displays as 05:00 at the
	/// start of the countdown.
	/// </summary>
	public const int CONST_SECONDTIME_VIDEO		= 300;

    /// <summary>
    /// Holds the last GameLobby whose Awake ran, so other scripts can reach the lobby through
    /// GetLobby.
    /// </summary>
    private static GameLobby m_instance;
    public static GameLobby GetLobby(){
        return m_instance;
    }
	
	public static ItemSlot _Reward;
	/// <summary>
	/// Reset to 0 in Awake and on every wave selection.
	/// </summary>
	public static int _Eventtype;
	/// <summary>
	/// Last wave id picked in onClickWaveSelect; being static it survives the battle scene and is
	/// read by Start to decide the new-heroes tutorial.
	/// </summary>
	public static int _Selectwaveno;
    /// <summary>
    /// Static initializer, so the cooldown counts from the first use of the class and is kept
    /// across lobby reloads; onClickShowUnityAdsVideo resets it to the moment of each show.
    /// </summary>
    public static System.DateTime _LastAdsVideoShowTime = System.DateTime.Now;

    public Camera[] m_cameras = null;
    public AudioSource m_bgm = null;
	public AudioClip[] m_snd = null;
    public UIImageButton m_butGoBattle = null;
    public UISprite m_background = null;

	/// <summary>
	/// Index 0 is activated only on Android, index 1 only on iOS.
	/// </summary>
	public GameObject[] m_objPurchaseListener;

    //bottom menu
    public GameObject m_BtnGoTitle = null;
    public GameObject m_BtnGoShop = null;
    public GameObject m_BtnGoArmory = null;
    public GameObject m_BtnGoSkills = null;
    public GameObject m_BtnGoHeros = null;
	public GameObject m_BtnGoBank = null;

    //tutorial
	public GameObject m_BtnTutorialHeroSelectLeft = null;
	public GameObject m_BtnTutorialHeroSelectRight = null;

	public GameObject  m_BtnShowAdsVideo;
	public UILabel  m_strRemainAdsVideoTime;
	public GameObject  m_objAdsVideoGoldFree;
	public UISprite  m_adsVideoBack;

	public GameObject[] m_tutorial_anchor = null;
    public UISysFontLabel[] m_tutorial_comment = null;
	/// <summary>
	/// Panels by index: 0 world map, 1 bank, 2 event, 4 forge, 5 shop, 7 hero select, 8 skill shop.
	/// Null entries are created on first open, and onClickBackToWorld walks indices 1 to 8, so the
	/// array needs at least nine slots.
	/// </summary>
	public UIPanel[] m_panels = null;
	public UIPanel[] m_panels_subs = null;
	/// <summary>
	/// One anchor per world, indexed by world number; onClickWorld enables only the collider of the
	/// world being shown.
	/// </summary>
	public UIAnchor[] m_waveselect = null;
	public UISysFontLabel m_worldtitle = null;
	public UISprite[] m_equipicon = null;
	public UICamera m_uicamera = null;
	public UISprite m_dragitem = null;
    public UILabel m_equipLv = null;
	public UISprite m_wavechoice = null;
	public GameObject m_panelLoading = null;
	public GameObject m_BtnQueryInventory = null;
	public UILabel m_strGold = null;
	public UILabel m_strCatnib = null;


	/// <summary>
	/// Regen and area data of the world currently shown; rebuilt on every onClickWorld, with areas
	/// indexed by wave id.
	/// </summary>
	private RegenData m_winfo;
	private bool m_touchdown = false;
	/// <summary>
	/// Slot index into define._players of the hero being worked on; reset to 0 when the shop, skill
	/// shop or hero panel opens.
	/// </summary>
	private int m_selectplayer = 0;
	private ItemSlot m_selectslot;
	private float m_touchlength = 0f;
	private int m_mode_magicticket = 0;
	/// <summary>
	/// Battle-start countdown in seconds; set to 2 by onClickGoBattle and loads the battle scene
	/// when it reaches zero in Update.
	/// </summary>
	private float m_timer_fightstart = 0f;
	private GameObject m_battlestart = null;
	/// <summary>
	/// Accumulates time for the ambient cat sound played every 10 seconds.
	/// </summary>
	private float m_timer_catcry = 0f;
	/// <summary>
	/// Tutorial step: 1, 2 and 7 are the multi-step lobby tutorial, while 101 to 105 mark a
	/// one-message tutorial whose saved flag is set on the next click in onClickTutorialNext.
	/// </summary>
	private int m_tutorial_index = 0;


	/// <summary>
	/// Snapshot of the hero roster taken when the hero panel opens, compared on close to decide
	/// whether hero objects must be rebuilt.
	/// </summary>
	private List<int> m_players = new List<int> ();
	
	//google option
	private int m_googleiap = 0;

	/// <summary>
	/// Set only after a query is actually sent, so an offline start sends none.
	/// </summary>
	private bool m_isQueryInventory = false;
	/// <summary>
	/// Accumulates frame time so the cooldown label is refreshed once per second rather than every
	/// frame.
	/// </summary>
	private float m_timer_adsVideo = 0f;
	
	void Awake() {
        // Assigned before anything else so other components can reach the lobby during their own
        // startup.
        m_instance = this;

        // Global game state is initialized once per application run; option and save data are
        // reread on every lobby load.
        if (!define._appstarted) { define.Instance.initialize(); }
        define.Instance.read_option();
        define.Instance.read_information();

		GPlayer.m_uimode = true;
		// -1 means no wave chosen; onClickGoBattle does nothing until onClickWaveSelect sets a
		// wave id.
		GameRuns.m_waveno = -1;
		_Eventtype = 0;

        m_objPurchaseListener[0].SetActive(define._OSType == GameDefine.ETYPE_OS.ANDROID);
        m_objPurchaseListener[1].SetActive(define._OSType == GameDefine.ETYPE_OS.IOS);

		define.Instance.AddClickEventListener(m_BtnGoTitle,      onclickGoTitle);
		define.Instance.AddClickEventListener(m_BtnGoShop,       onClickGoShop);
		define.Instance.AddClickEventListener(m_BtnGoArmory,     onClickGoArmory);
		define.Instance.AddClickEventListener(m_BtnGoSkills,     onClickGoSkillShop);
		define.Instance.AddClickEventListener(m_BtnGoHeros,      onClickGoHeroShop);
		define.Instance.AddClickEventListener(m_BtnGoBank,       onClickBank);
		define.Instance.AddClickEventListener(m_BtnQueryInventory, onClickQueryInventory);
		define.Instance.AddClickEventListener(m_BtnShowAdsVideo, onClickShowUnityAdsVideo);
		define.Instance.AddClickEventListener(m_BtnTutorialHeroSelectLeft,  onClickTutorialHeroSelectArrow);
		define.Instance.AddClickEventListener(m_BtnTutorialHeroSelectRight, onClickTutorialHeroSelectArrow);
		
		// The video button starts in its countdown state; updateAdsVideoTime switches it to ready
		// once the cooldown has elapsed.
		m_objAdsVideoGoldFree.SetActive(false);
		m_strRemainAdsVideoTime.gameObject.SetActive(true);
	}

	void OnEnable() {
        set_shoptext();

		// Hidden until success_queryinventory_purchase reports at least one pending purchase.
		m_BtnQueryInventory.SetActive(false);

		// Shown only when a network is reachable and video ads are enabled in the global settings.
		m_BtnShowAdsVideo.SetActive(Application.internetReachability != NetworkReachability.NotReachable && define._isEnableVideo);
	}

	void  Start() {
	    
        define.Instance.PlayBGM(m_bgm);

        // Battle-start effect is created hidden and shown by onClickGoBattle during the countdown.
        m_battlestart = Instantiate(Resources.Load("prefabs/fightstart")) as GameObject;
        m_battlestart.SetActive(false);

		// Must run before the review check below, which reads m_winfo filled here.
		onClickWorld(GameRuns.m_worldno);

        AutoFade.Instance.stop_loading();
		
        // Review prompt appears only if no review was recorded and the map shows the player's
        // current world. Wave progress is stored at world*30 + stage, so world 2 stage 5 reads
        // entry 65.
        if (define._isreview == 0 && GameRuns.m_worldno == define._worldno) {
			aArea winfo = m_winfo.areas[define._stageno];
			winfo.clear = define.get_waveclear(define._worldno*30 + define._stageno);

            // Prompt needs the current stage uncleared, the boss id between 20 and 22 inclusive
            // and a reachable network; its answer comes back through ResponseMessagebox with
            // attribute 200.
            if (winfo.clear == 0 && m_winfo.bossidnr >= 20 && m_winfo.bossidnr < 23 && Application.internetReachability != NetworkReachability.NotReachable) {
				UIPanelMessagebox.ShowMessagebox(m_cameras[0].transform, define.Instance.get_string(629), UIPanelMessagebox.Type.YesNo, gameObject, 200);
			}
		}

		//roam heros disable
		for (int i=0; i<define._players.Count; i++) {
			if (define.Instance.m_players[i] != null) {
				GPlayer gp = define.Instance.m_players[i].GetComponent<GPlayer>();
                gp.set_life(1);
				gp.m_anim.Stop();
				gp.m_anim.Play("idle");
				define.Instance.m_players[i].SetActive(false);
			}
		}

        //tutorial begins
		if (define._tutorial_lobby == 0) {
			m_tutorial_anchor[0].gameObject.SetActive(true);
            m_tutorial_comment[0].Text = define.Instance.get_string(636);
			m_tutorial_index = 1;
    	}
		else if (define._tutorial_newheros == 0) {
            // && binds tighter than ||, so this is true for stage 6, or for selected wave 3 when
            // that wave has been cleared.
            if (define._stageno == 6 || _Selectwaveno == 3 && define.get_waveclear(define._worldno*30 + _Selectwaveno) > 0) {
			    m_tutorial_anchor[0].gameObject.SetActive(true);
                m_tutorial_comment[0].Text = define.Instance.get_string(643);
			    m_tutorial_index = 105;
            }
		}

        //adjusts FOV, if it's needed
        define.Instance.SubmitScreenRatio(m_cameras);

		CheckPurchase_QueryInventory();
    }
	
	void  Update() {
	    
        // Skips frames where no time passes, such as while Time.timeScale is 0.
        if (Time.deltaTime == 0) { return; }

		if (Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.Escape)) {
			// Quit confirmation uses attribute 201, which ResponseMessagebox answers with
			// Application.Quit.
			UIPanelMessagebox.ShowMessagebox(m_cameras[0].transform, "Are you sure quit?", UIPanelMessagebox.Type.YesNo, gameObject, 201);
			return;
		}

		if (m_timer_fightstart > 0) {
			m_timer_fightstart -= Time.deltaTime;
			// Runs once, on the frame the countdown crosses zero; the event string reads like
			// "normal, stgno:5, wrdno:2".
			if (m_timer_fightstart <= 0) {
				
				string s = string.Format("{0}, stgno:{1}, wrdno:{2}", define._hard>0 ?"hard":"normal", define._stageno, define._worldno);
				define.Instance.SendGoogleAnalytics(new GAEvent("GAME_ACTION", "Battle Begin", s));
				AutoFade.Instance.start_loading();
				AutoFade.LoadLevel("GameRuns", 1.5F, 1.5F, Color.black);
			}
		}
		
		m_timer_catcry += Time.deltaTime;
		if (m_timer_catcry > 10) {
			m_timer_catcry = 0;
			// Random.Range with ints excludes the upper bound, so clips 7 to 11 are chosen and
			// m_snd needs at least 12 entries.
			define.Instance.PlayWave(this.audio, m_snd[7 + Random.Range(0, 5)]);
		}
		
		updateAdsVideoTime();
	}
	
	/// <summary>
	/// Two states keyed on m_objAdsVideoGoldFree: when ready the button is clickable and white;
	/// otherwise it is disabled, gray, and shows the remaining cooldown. The collider and color are
	/// changed only on transitions, not every frame.
	/// </summary>
	private void updateAdsVideoTime () {
		if (m_objAdsVideoGoldFree.activeSelf) {
			if (!m_BtnShowAdsVideo.collider.enabled) {
				m_BtnShowAdsVideo.collider.enabled = true;
				m_adsVideoBack.color = Color.white;
			}
		} else {
			if (m_BtnShowAdsVideo.collider.enabled) {
				m_BtnShowAdsVideo.collider.enabled = false;
				m_adsVideoBack.color = Color.gray;
			}
			
			m_timer_adsVideo += Time.deltaTime;
			if (m_timer_adsVideo >= 1.0f) {
				m_timer_adsVideo = 0;
			
				System.TimeSpan ts = System.DateTime.Now.Subtract(_LastAdsVideoShowTime);
				// Example: 70 seconds after the last show, 300 - 70 = 230 seconds remain, shown as
				// 03:50.
				int nSecond = CONST_SECONDTIME_VIDEO - (int)ts.TotalSeconds;
				int nMin = nSecond / 60;
				int nSec = nSecond - nMin * 60;
				m_strRemainAdsVideoTime.text = nMin.ToString("D2") + ":" + nSec.ToString("D2");
				
				// Once the full cooldown has passed the button returns to its ready state and the
				// label is hidden.
				if (ts.TotalSeconds >= CONST_SECONDTIME_VIDEO) {
					m_objAdsVideoGoldFree.SetActive(true);
					m_strRemainAdsVideoTime.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Creates the event panel on first use, enables it and returns the panel's initialize result;
	/// onClickWaveSelect uses a true result to keep the battle button hidden.
	/// </summary>
	private bool set_event_window(int widx, aArea area) {
		if (m_panels[2] == null) {
			m_panels[2] = define.Instance.CreateUIPanel(m_cameras[0].transform, "panel/PanelEvent", Vector3.zero, Vector3.one);
		}
		define.Instance.set_active_collider(m_panels[2].gameObject, true);
		UIPanelEvent panel = m_panels[2].GetComponent<UIPanelEvent>();
        return panel.initialize(widx, area);
	}

	//***************************************** main button down callback function ***************************
	//***************************************** main button down callback function ***************************
	//***************************************** main button down callback function ***************************


    public bool check_equip_putenable(int player, int itemid) {
		// Item ids are 1-based indexes into ItemData.arrays, so zero or negative ids are rejected
		// before indexing.
		if (itemid <= 0) { return false; }
		aItem item = ItemData.arrays[itemid-1];
		// Every item kind ordered at or after MagicTicket fits any hero.
		if (item.kind >= GameDefine.ITEM_TYPE.MagicTicket) { return true; }
		// Switches on the hero id; each hero or group of heroes accepts one weapon family plus one
		// skill kind, and unknown ids accept nothing else.
		switch(player) {
		case 0: //shaun
		    if (item.kind == GameDefine.ITEM_TYPE.Helmet || item.kind == GameDefine.ITEM_TYPE.Wand || item.kind == GameDefine.ITEM_TYPE.Skill1) { return true; }
		    // Skill2 fits only once the selected hero's skill at index hero id * 11 + 9 has a
		    // level above zero, for example index 9 for hero 0.
		    if (item.kind == GameDefine.ITEM_TYPE.Skill2 && define.get_skillLv(define._players[m_selectplayer] * 11 + 9) > 0)	{ return true; }
		    break;
		case 1: //dale
		case 3: //goulie
		case 7: //diana
		case 10: //chun
		    if (item.kind == GameDefine.ITEM_TYPE.Shield || item.kind == GameDefine.ITEM_TYPE.Skill4) { return true; }
		    break;
		case 2: //marco
		    if (item.kind == GameDefine.ITEM_TYPE.Gun || item.kind == GameDefine.ITEM_TYPE.Skill3) { return true; }
		    break;
		case 4: //andrew
		case 9: //tarik
		    if (item.kind == GameDefine.ITEM_TYPE.Helmet || item.kind == GameDefine.ITEM_TYPE.Wand || item.kind == GameDefine.ITEM_TYPE.Skill2) { return true; }
		    break;
		case 5: //josh
		    if (item.kind == GameDefine.ITEM_TYPE.Bow || item.kind == GameDefine.ITEM_TYPE.Skill1) { return true; }
		    break;
		case 6: //zahra
		    if (item.kind == GameDefine.ITEM_TYPE.Axe || item.kind == GameDefine.ITEM_TYPE.Skill3) { return true; }
		    break;
		case 8: //rencow
		    if (item.kind == GameDefine.ITEM_TYPE.Lance || item.kind == GameDefine.ITEM_TYPE.Skill1) { return true; }
		    break;
		case 11: //joseph
		    if (item.kind == GameDefine.ITEM_TYPE.Sword || item.kind == GameDefine.ITEM_TYPE.Skill2) { return true; }
		    break;
		}
		return false;
	}

    public static void set_magicupgrade(ItemSlot slot, int utype) {
        // Clears previous options, then rolls between one and three distinct option types for the
        // slot.
        slot.empty_option();
		int[] nmin = new int[4]{2,1,1,1};
		int[] nmax = new int[4]{4,4,3,2};
		// Int Random.Range excludes the max: utype 0 gives 2 or 3 options, 1 gives 1 to 3, 2 gives
		// 1 or 2, 3 always 1; utype must be 0 to 3.
		int c = Random.Range(nmin[utype],nmax[utype]);
		// Option value by type (row) and world tier (column).
		int[,] cs = new int[7,3]{{5,4,2},{5,4,2},{6,4,2},{3,2,1},{5,4,2},{5,4,2},{5,4,2}};
		List<int> li = new List<int>();
		for (int i=0; i<7; i++) { li.Add(i); }
		int lidx = 0;
		// Column 0 from world 4 on, column 1 in world 3, column 2 below; for example option type 2
		// in world 3 gets value 4.
		if (define._worldno >= 4) { lidx = 0; }
		else if (define._worldno >= 3) { lidx = 1; }
		else { lidx = 2; }
		for (int i=0; i<c; i++) {
			// Drawing from a shrinking list keeps the option types of one slot distinct.
			int n = Random.Range(0,li.Count);
			slot.optype[i] = li[n];
			slot.opvalue[i] = cs[li[n],lidx];
			li.RemoveAt(n);
		}
		li = null;
    }


	//***************************************** scene change functions ***************************
	//***************************************** scene change functions ***************************
	//***************************************** scene change functions ***************************

	private void go_reviewwindow(int type)	{
        if (type == 0) { 
            define.Instance.ConnectReviewPage_Android("com.elmeren.wildcats");
			define._coin += 1000;
			set_shoptext();
        }
        define._isreview = 1;
        define.Instance.save_information();
    }

	//***************************************** shop functions ***************************
	//***************************************** shop functions ***************************
	//***************************************** shop functions ***************************
	
	public override void failed_purchase(string message) {
		// Only hides the loading overlay; no currency changes on failure.
		if (m_panelLoading != null && m_panelLoading.activeSelf) {
			m_panelLoading.SetActive(false);
		}
    }
	
	public void set_shoptext()	{
		// Clamped for display only; the stored totals are left unchanged.
		int ngold = Mathf.Clamp(define._coin,0,999999);
		int ncatnip = Mathf.Clamp(define._catnip,0,9999);
		m_strGold.text = ngold.ToString();
        m_strCatnib.text = ncatnip.ToString();
	}
	
	/// <summary>
	/// Indices 0 to 4 map to coin packs; any other index adds nothing but still marks a purchase
	/// and saves.
	/// </summary>
	public void purchase_coin(int index) {
		if (index == 0)	{ define._coin += 4000; }
		else if (index == 1) { define._coin += 9000; }
		else if (index == 2) { define._coin += 25000; }
		else if (index == 3) { define._coin += 55000; }
		else if (index == 4) { define._coin += 120000; }
		
		define._ispurchase = 1;
		define.Instance.save_information();
		play_wave(4);
		set_shoptext();
		// Keeps the open bank panel's own balance labels in step.
		if (m_panels[1] != null) { m_panels[1].SendMessage("set_shoptext"); }
	}
	
	public void purchase_catnip(int index) {
		if (index == 0)	{ define._catnip += 150; }
		else if (index == 1) { define._catnip += 330; }
		else if (index == 2) { define._catnip += 910; }
		else if (index == 3) { define._catnip += 2000; }
		else if (index == 4) { define._catnip += 4400; }

		define._ispurchase = 1;
		define.Instance.save_information();
		play_wave(4);
		set_shoptext();
		if (m_panels[1] != null) { m_panels[1].SendMessage("set_shoptext"); }
	}
	
	/// <summary>
	/// Maps a store product id to a coin or catnip pack; an unknown id grants nothing, but the
	/// banner ad is hidden for any id.
	/// </summary>
	public void processPurcaseProduct(string productID) {
		if (productID.CompareTo("com.wildcats.gold00") == 0) { purchase_coin(0); }
		else if (productID.CompareTo("com.wildcats.gold01") == 0) { purchase_coin(1); }
		else if (productID.CompareTo("com.wildcats.gold02") == 0) { purchase_coin(2); }
		else if (productID.CompareTo("com.wildcats.gold03") == 0) { purchase_coin(3); }
		else if (productID.CompareTo("com.wildcats.gold04") == 0) { purchase_coin(4); }
		else if (productID.CompareTo("com.wildcats.catnip00") == 0) { purchase_catnip(0); }
		else if (productID.CompareTo("com.wildcats.catnip01") == 0) { purchase_catnip(1); }
		else if (productID.CompareTo("com.wildcats.catnip02") == 0) { purchase_catnip(2); }
		else if (productID.CompareTo("com.wildcats.catnip03") == 0) { purchase_catnip(3); }
		else if (productID.CompareTo("com.wildcats.catnip04") == 0) { purchase_catnip(4); }

		AdMobManager.Instance.HideAdMob();
	}

	/// <summary>
	/// Asks the Google billing plugin once, and only while online, for owned items among the same
	/// ten products handled by processPurcaseProduct.
	/// </summary>
	private void CheckPurchase_QueryInventory() {
		if (m_isQueryInventory) {
			return;
		}
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			List<string> skuArr99 = new List<string>();
			skuArr99.Add("com.wildcats.gold00");
			skuArr99.Add("com.wildcats.gold01");
			skuArr99.Add("com.wildcats.gold02");
			skuArr99.Add("com.wildcats.gold03");
			skuArr99.Add("com.wildcats.gold04");
			skuArr99.Add("com.wildcats.catnip00");
			skuArr99.Add("com.wildcats.catnip01");
			skuArr99.Add("com.wildcats.catnip02");
			skuArr99.Add("com.wildcats.catnip03");
			skuArr99.Add("com.wildcats.catnip04");
			GoogleIAB.queryInventory( skuArr99.ToArray() );
			m_isQueryInventory = true;
		}
	}

	/// <summary>
	/// Copies the result into the static list read by the query inventory panel, and shows its
	/// button only when something is pending.
	/// </summary>
	public void success_queryinventory_purchase(List<GooglePurchase> purchases) {
		UIPanelQueryInvetory._Purchases.Clear();
		foreach(GooglePurchase gp in  purchases) {
			UIPanelQueryInvetory._Purchases.Add(gp);
		}
		m_BtnQueryInventory.SetActive(UIPanelQueryInvetory._Purchases.Count > 0);
	}
	
	/// <summary>
	/// Grants the product on success; in both cases the loading overlay is hidden afterwards.
	/// </summary>
	public override void success_purchase(bool isSuccess, string productID) {
		if (isSuccess) {
			processPurcaseProduct(productID);
		} else {
			UIPanelMessagebox.ShowMessagebox(m_cameras[0].transform, "Purchase Failed!\nPlease restart game.");
		}
		
		m_panelLoading.SetActive(false);
	}

    public override void UnityAdsVideoCompleted (string rewardItemKey, bool skipped) {
        // Reward is given only when the completed video matches the reward key and was not
        // skipped.
        bool bSuccess = (rewardItemKey == UnityAdsManager._strRewardTitle) && !skipped;
        if (bSuccess) {
            GameObject go = Instantiate(Resources.Load("panel/PanelAdsReward")) as GameObject;
            go.transform.parent = m_cameras[0].transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
            go.SendMessage("initialize");
        }
    }

	//***************************************** world map functions ***************************
	//***************************************** world map functions ***************************
	//***************************************** world map functions ***************************
	
    private void onClickWorld(int widx) {
        define.Instance.set_active_collider(m_panels[0].gameObject, true);

		m_wavechoice.gameObject.SetActive(false);
		m_butGoBattle.gameObject.SetActive(false);

        GameRuns.m_worldno = widx;
        m_worldtitle.Text = define.Instance.get_string(630 + widx);
		int lastsection = widx == define._worldno ? define._stageno : 1; //read last section
		m_winfo = null;
		m_winfo = new RegenData();
		m_winfo.read_regen(widx, lastsection);
		m_winfo.read_areainfo(widx);

		for (int i=0; i<4; i++) {
			// Worlds run 0 to 3 here, so widx must index one of the four anchors.
			define.Instance.set_active_collider(m_waveselect[i].gameObject, i == widx);
		}

		// Buttons are matched to areas by index, so the anchor needs at least wavecount image
		// buttons.
		UIImageButton[] ns = m_waveselect[widx].GetComponentsInChildren<UIImageButton>();
		for(int i=0; i<m_winfo.wavecount; i++) {
			aArea winfo = m_winfo.areas[i];
			winfo.clear = define.get_waveclear(widx*30 + i);
			// Attribute 1 is a link back to the previous world, attribute 2 a link forward shown
			// once its parent is cleared; other areas are open, cleared or locked.
			if (winfo.attribute == 1) {
				define.Instance.set_image_NGUIImageButton(ns[i], "lobby_prevworld00", "lobby_prevworld01");
			}
			else if (winfo.attribute == 2 && winfo.isclear_parent(widx)) {
				define.Instance.set_image_NGUIImageButton(ns[i], "lobby_nextworld00", "lobby_nextworld01");
			}
			else if (winfo.clear == 0 && winfo.isclear_parent(widx) && winfo.noclear_child(widx)) {
				string s = "battlemap_zone01";
				if (winfo.eventno > 0) { s = "lobby_eventzone00"; }
				define.Instance.set_image_NGUIImageButton(ns[i], s, s);
			} 
			else if (winfo.clear > 0) {
				string s = "battlemap_zone03";
				// A cleared event zone loses its collider so the event cannot be replayed from the
				// map.
				if (winfo.eventno > 0) { 
					s = "lobby_eventzone01"; 
					define.Instance.set_collider(ns[i].gameObject, false);
				}
				define.Instance.set_image_NGUIImageButton(ns[i], s, s);
			}
			else {
				define.Instance.set_image_NGUIImageButton(ns[i], "battlemap_zone00", "battlemap_zone00");
			}
		}		
	}
	

	//***************************************** world map callback ***************************
	//***************************************** world map callback ***************************
	//***************************************** world map callback ***************************
	
	void onClickBackToWorld() {
        // Disables every panel from 1 to 8 that exists, hides the roaming heroes and rebuilds the
        // map.
        play_wave(1);
		for (int i = 1; i < 9; i++) {
			if (m_panels[i] != null) { define.Instance.set_active_collider(m_panels[i].gameObject, false); }
		}
		//roam heros disable
		for (int i=0; i<define._players.Count; i++) {
			if (define.Instance.m_players[i] != null) {
				define.Instance.m_players[i].SetActive(false);
			}
		}
		m_equipLv.gameObject.SetActive(false);
		onClickWorld(GameRuns.m_worldno);
	}

	void onClickBackFromShop() {
        play_wave(1);

		for (int i=0; i<define._players.Count; i++) {
			if (define.Instance.m_players[i] != null) {
				define.Instance.m_players[i].SetActive(false);
			}
		}
		m_equipLv.gameObject.SetActive(false);

		if (m_panels[5] != null) { define.Instance.set_active_collider(m_panels[5].gameObject, false); }
		if (m_panels[4] != null) { define.Instance.set_active_collider(m_panels[4].gameObject, false); }
		onClickWorld(GameRuns.m_worldno);
	}

	//when closing hero shop
	void onClickBackFromHome() {
        play_wave(1);
		
		//check same heros and regenerate modified heros
		bool isdiff = false;
		// Counts are compared first so the element loop stays within both lists.
		if ((define._players.Count == m_players.Count)) {
			for (int i=0; i<define._players.Count; i++) {
				if (define._players[i] != m_players[i]) { isdiff = true; break; }
			}
		}
		if (isdiff || define._players.Count != m_players.Count) {
			for (int i=0; i<define._players.Count; i++) {
				// Only slots already holding an object are checked and rebuilt; an empty slot
				// stays empty.
				if (define.Instance.m_players[i] != null) {
					// Example: hero id 5 expects an object named "army05(Clone)" and loads
					// "prefabs/army05" when rebuilt.
					string s = string.Format("army{0:00}(Clone)", define._players[i]);
					if (!define.Instance.m_players[i].name.Contains(s)) {
						DestroyImmediate(define.Instance.m_players[i]);
						define.Instance.m_players[i] = null;
					}
					if (define.Instance.m_players[i] == null) {
						string prefabname = string.Format("prefabs/army{0:00}", define._players[i]);
						define.Instance.m_players[i] = Instantiate(Resources.Load(prefabname)) as GameObject;
						define.Instance.m_players[i].SetActive(false);
						// Rebuilt heroes are kept across scene loads, as the battle scene uses
						// these same objects.
						DontDestroyOnLoad(define.Instance.m_players[i]);
						GPlayer gp = define.Instance.m_players[i].GetComponent<GPlayer>();
						gp.m_disable_changeequip = false;
						gp.create_army(i, Vector3.zero);
					}
				}
			}
		}

		//roam heros disable
		for (int i=0; i<define._players.Count; i++) {
			if (define.Instance.m_players[i] != null) {
				define.Instance.m_players[i].SetActive(false);
			}
		}
		m_equipLv.gameObject.SetActive(false);
		
		if (m_panels[7] != null) { define.Instance.set_active_collider(m_panels[7].gameObject, false); }
		if (m_panels[8] != null) { define.Instance.set_active_collider(m_panels[8].gameObject, false); }
		onClickWorld(GameRuns.m_worldno);
	}


	//*************************************************************************
	//************************ Wave Choice Functions **************************
	//*************************************************************************

	void onClickWaveSelect(string type) {
        play_wave(0);

		int id = define.Instance.GetIndexFromString(type, "butWave");
		_Eventtype = 0;
		bool bs = false;
		int wno = GameRuns.m_worldno;
		aArea area = m_winfo.areas[id];
		area.clear = define.get_waveclear(wno*30 + id);
		_Selectwaveno = id;
		if (area.clear == 0 && area.isclear_parent(wno) && area.noclear_child(wno) && area.eventno > 0) {
			bs = set_event_window(wno, area);
		} else {
			if (area.attribute == 1) {
				onClickWorld(GameRuns.m_worldno - 1);
				return;
			} else if (area.attribute == 2 && area.isclear_parent(GameRuns.m_worldno)) {
				onClickWorld(GameRuns.m_worldno + 1);
				return;
			}
		}

		m_wavechoice.gameObject.SetActive(true);
		GameRuns.m_waveno = id;
		// && binds tighter than ||: the battle button shows for an open or a cleared area, unless
		// an event window was opened.
		if (!bs && (area.clear == 0 && area.isclear_parent(wno) && area.noclear_child(wno) || area.clear > 0)) { m_butGoBattle.gameObject.SetActive(true);	}
		else { m_butGoBattle.gameObject.SetActive(false); }

		GameObject go = GameObject.Find(string.Format("butWave{0:00}", id));
		if (go != null) {
            // Only x and y are copied, so the highlight keeps its own depth.
            Vector3 pos = m_wavechoice.gameObject.transform.localPosition;
			pos.x = go.transform.localPosition.x;
			pos.y = go.transform.localPosition.y;
            m_wavechoice.gameObject.transform.localPosition = pos;
        }
	}
	
	
	//************ event handlers ***********************

    void onClickGoBattle() {
		
		// Starts the 2-second countdown finished in Update and disables the map collider so no
		// other wave can be picked meanwhile.
		if (GameRuns.m_waveno < 0) { return; }
		m_battlestart.SetActive(true);
		m_timer_fightstart = 2;
		define.Instance.set_collider(m_panels[0].gameObject, false);
    }
	

    /// <summary>
	/// game lobby panel section
	/// </summary>
	void onClickGoShop(GameObject go)	{
        play_wave(0);

        define.Instance.set_active_collider(m_panels[0].gameObject, false);

		m_selectplayer = 0;
		if (m_panels[5] == null) {
			m_panels[5] = define.Instance.CreateUIPanel(m_cameras[0].transform, "panel/PanelShop", Vector3.zero, Vector3.one);
		}
		define.Instance.set_active_collider(m_panels[5].gameObject, true);
		
		if (define._tutorial_store == 0) {
			m_tutorial_anchor[0].gameObject.SetActive(true);
			m_tutorial_comment[0].Text = define.Instance.get_string(641);
			m_tutorial_index = 103;
		}
	}

	void onClickGoArmory(GameObject go)	{
        play_wave(0);

        define.Instance.set_active_collider(m_panels[0].gameObject, false);

		if (m_panels[4] == null) {
			m_panels[4] = define.Instance.CreateUIPanel(m_cameras[0].transform, "panel/PanelForge", Vector3.zero, Vector3.one);
		}
		define.Instance.set_active_collider(m_panels[4].gameObject, true);
		
		if (define._tutorial_smith == 0) {
			m_tutorial_anchor[0].gameObject.SetActive(true);
			m_tutorial_comment[0].Text = define.Instance.get_string(640);
			m_tutorial_index = 102;
		}
	}
	
	void onClickGoSkillShop(GameObject go) {
        play_wave(0);

        define.Instance.set_active_collider(m_panels[0].gameObject, false);
		
		m_selectplayer = 0;
		if (m_panels[8] == null) {
			m_panels[8] = define.Instance.CreateUIPanel(m_cameras[0].transform, "panel/PanelSkillShop", Vector3.zero, Vector3.one);
		}
		define.Instance.set_active_collider(m_panels[8].gameObject, true);
	
		if (define._tutorial_skillshop == 0) {
			m_tutorial_anchor[0].gameObject.SetActive(true);
			m_tutorial_comment[0].Text = define.Instance.get_string(642);
			m_tutorial_index = 104;
		}
	}
	
	void onClickGoHeroShop(GameObject go) {
        play_wave(0);

		// Roster snapshot compared by onClickBackFromHome when the panel closes.
		m_players.Clear();
		for (int i=0; i<define._players.Count; i++) { m_players.Add(define._players[i]); }

        define.Instance.set_active_collider(m_panels[0].gameObject, false);

        m_selectplayer = 0;
        if (m_panels[7] == null) {
            m_panels[7] = define.Instance.CreateUIPanel(m_cameras[0].transform, "panel/PanelSelectHero", Vector3.zero, Vector3.one);
        }
        define.Instance.set_active_collider(m_panels[7].gameObject, true);
	
		// During the lobby tutorial, opening the hero panel moves it to step 2.
		if (define._tutorial_lobby == 0) {
			m_tutorial_anchor[0].gameObject.SetActive(true);
			m_tutorial_comment[0].Text = define.Instance.get_string(638);
			m_tutorial_index = 2;
    	}
	}
	
	void onClickBank(GameObject go) {
        play_wave(0);

		// The bank panel is instantiated directly instead of through CreateUIPanel, then kept in
		// slot 1 for reuse.
		if (m_panels[1] == null) {
			GameObject go2 = Instantiate(Resources.Load("panel/PanelCash")) as GameObject;
			go2.transform.parent = m_cameras[0].transform;
			go2.transform.localScale = new Vector3(1, 1, 1);
			go2.transform.localPosition = new Vector3(0, 0, 0);
			m_panels[1] = go2.GetComponent<UIPanel>();
		}
		define.Instance.set_active_collider(m_panels[1].gameObject, true);
		define.Instance.set_active_collider(m_panels[0].gameObject, false);
	}


	void onClickQueryInventory(GameObject go) {
		// A new panel instance is created on every click, and the button is hidden until another
		// query reports pending purchases.
		GameObject go2 = Instantiate(Resources.Load("panel/PanelQueryInvetory")) as GameObject;
		go2.transform.parent = m_cameras[0].transform;
		go2.transform.localScale = Vector3.one;
		go2.transform.localPosition = new Vector3(0, 0, 0);
		go2.SetActive(true);
		
		m_BtnQueryInventory.SetActive(false);
	}

    /// <summary>
    /// Starts the cooldown before the video runs; when offline it shows a message and restores the
    /// ready state, so no cooldown is spent.
    /// </summary>
    void onClickShowUnityAdsVideo(GameObject go) {
        play_wave(0);

		m_objAdsVideoGoldFree.SetActive(false);
		m_strRemainAdsVideoTime.gameObject.SetActive(true);
		m_strRemainAdsVideoTime.text = "00:00";
		_LastAdsVideoShowTime = System.DateTime.Now;

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			UIPanelMessagebox.ShowMessagebox(m_cameras[0].transform, "If you see the Video, you can get some gold.");
			m_objAdsVideoGoldFree.SetActive(true);
			m_strRemainAdsVideoTime.gameObject.SetActive(false);
		} else {
			UnityAdsManager.Instance.ShowUnityAdsVedio();

            define.Instance.SendGoogleAnalytics(new GAEvent("GAME_ACTION", "Ads", "Video"));
		}
	}

	void onClickTutorialHeroSelectArrow(GameObject go) {
		if (m_panels[7] != null) {
			UIPanelSelectHero phr = m_panels[7].GetComponent<UIPanelSelectHero>();
			if (phr != null) {
				// Tutorial arrows forward to the hero panel's own left or right arrow handler.
				phr.onClickRoamHeroArrow(go == m_BtnTutorialHeroSelectLeft ? phr.m_BtnRoamHeroArrowLeft : phr.m_BtnRoamHeroArrowRight);
			}
		}
	}

	void onclickGoTitle(GameObject go) {
        play_wave(0);

		AutoFade.LoadLevel("GameTitle", 1.5F, 1.5F, Color.black);
	}

	
	void onClickTutorialNext(int type) {
        play_wave(0);

		// Steps above 100 end a one-message tutorial: its flag is set, saved, and the first two
		// anchors hidden.
		if (m_tutorial_index > 100) {
			if (m_tutorial_index == 101) {
				define._tutorial_lobby = 1;
			} else if (m_tutorial_index == 102) {
				define._tutorial_smith = 1;
			} else if (m_tutorial_index == 103) {
				define._tutorial_store = 1;
			} else if (m_tutorial_index == 104) {
				define._tutorial_skillshop = 1;
			} else if (m_tutorial_index == 105) {
				define._tutorial_newheros = 1;
				// i runs 2 to 9, so hero ids 4 to 11 become roaming heroes.
				for (int i=2; i<10; i++) {
					define._roamheros.Add(2 + i);
				}
			}
			define.Instance.save_information();
			m_tutorial_anchor[0].gameObject.SetActive(false);
			m_tutorial_anchor[1].gameObject.SetActive(false);
		} else if (type == 0) {
			if (m_tutorial_index == 1) {
				m_tutorial_index = 2;
				m_tutorial_anchor[0].gameObject.SetActive(false);
				m_tutorial_anchor[1].gameObject.SetActive(true);
				m_tutorial_comment[1].Text = define.Instance.get_string(637);
			} else if (m_tutorial_index == 2) {
				m_tutorial_anchor[0].gameObject.SetActive(false);
				m_tutorial_anchor[2].gameObject.SetActive(true);
				m_tutorial_index = 7;
			}
		} else if (type == 1) {
			// Type 1 at step 2 opens the hero panel as if its menu button had been pressed.
			if (m_tutorial_index == 2) {
				m_tutorial_anchor[1].gameObject.SetActive(false);
				onClickGoHeroShop(m_BtnGoHeros);
			}
		} else if (type == 2) {
			// Type 2 at step 7 triggers the hiring message on the hero panel and sets step 101, so
			// the next click marks the lobby tutorial done.
			if (m_tutorial_index == 7) {
				m_panels[7].SendMessage("onClickHeroEmployMessage");
				m_tutorial_index = 101;
				m_tutorial_comment[0].Text = define.Instance.get_string(639);
				m_tutorial_anchor[0].gameObject.SetActive(true);
				m_tutorial_anchor[2].gameObject.SetActive(false);
			}
		} 
	}
	
	void onClickEventConfirm(int type) {
		// Type 1 accepts the mission and starts the battle countdown; either answer closes the
		// event panel.
		if (type == 1) { onClickGoBattle(); }
		if (m_panels[2] != null) { define.Instance.set_active_collider(m_panels[2].gameObject, false); }
	}

	public override void ResponseMessagebox(bool isYes) {
		// The attribute tells which box answered: 200 is the review prompt from Start, 201 the
		// quit prompt from Update.
		int t = UIPanelMessagebox._attribut;
		if (t == 200) {
			if (isYes) { go_reviewwindow(0); }
		} else if (t == 201) {
			if (isYes) {
				Application.Quit();
			}
        }
	}

    public override void play_wave(int idx) {
        // An index beyond the clip array plays nothing.
        if (idx < m_snd.Length) { define.Instance.PlayWave(this.audio, m_snd[idx]); }
    }

    public override void GUIGameEndMode_Destory() {
        
    }

    public override void did_fade_end() {
    
    }

	/// <summary>
	/// Routes button releases by GameObject name; any name containing "butWave" is treated as a
	/// wave button.
	/// </summary>
	void OnClickButtonUp(string type) {
		if (type == "butBackToWorld") { onClickBackToWorld(); }
        else if (type.Contains("butWave")) { onClickWaveSelect(type); }
        else if (type == "butGoBattle") { onClickGoBattle(); }
        else if (type == "butBackFromShop") { onClickBackFromShop(); }
        else if (type == "butBackFromHome") { onClickBackFromHome(); }
        else if (type == "butTutorialType00Next") { onClickTutorialNext(0); }
        else if (type == "butTutorialType01Next") { onClickTutorialNext(1); }
        else if (type == "butTutorialType02Next") { onClickTutorialNext(2); }
		else if (type == "butMissonYES") { onClickEventConfirm(1); }
		else if (type == "butMissonNO") {  onClickEventConfirm(0); }
	}
	
	void OnClickButtonDown(string type) {
	}
	
	void OnActivate(UICheckbox check) {
	}
	
}

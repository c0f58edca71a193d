/*
 * Holds the game's shared settings and save state as statics on one persistent MonoBehaviour
 * singleton, along with assorted UI, math, audio and file helpers. Coins, stage numbers, purchase
 * flag, player count, skill levels and wave clears are AntiHackInt fields on the instance, exposed
 * through static accessors; the rest are plain statics. initialize fills the data tables, resets
 * default heroes and items through set_initgameinfo, and loads the language strings.
 * read_information and save_information move progress between PlayerPrefs and an encrypted XML
 * file under persistentDataPath. read_information_from_playerprefs moves progress kept only in
 * PlayerPrefs into that file.
 */
using UnityEngine;
using System;
using PnixCommon;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class define : MonoBehaviour
{
	/// <summary>
	/// Also sets the length of the wave-clear array and the number of wave-clear entries saved, and
	/// is written as the save's Version, so changing it changes the save layout.
	/// </summary>
	public const int BUILD_VERSION = 120; // 버전이 바뀌면 title loading 다시
	
	public const string AppVersion = "1.20";
	public const string _HostURL = @"http://www.wildcats-host.example";
	public const string _AppName = "WildCats"; // prj name

	/// <summary>
	/// Assigned only inside Instance, so every static property backed by an AntiHackInt field needs
	/// Instance to have been read first or it dereferences null.
	/// </summary>
	private static define m_instance = null;
	
	public static GameDefine.ETYPE_OS _OSType;
	
	/// <summary>
	/// Each construction overwrites the static OS type with ANDROID.
	/// </summary>
	private define()
	{
		_OSType = GameDefine.ETYPE_OS.ANDROID;	
	}
	
	public static int _isreview = 0;
	public static int _version = 0;
	
	public static bool _isEnableVideo = false;	
	public static bool _isEnableBanner = false;
	
	public static bool debug = false;
	public static int app_idnr = 0;
	
	public static int screenwidth = 960;
	public static int screenheight = 640;
	
	/// <summary>
	/// Computed once from the 960x640 defaults (480, 320); initialize recomputes them from the real
	/// screen size.
	/// </summary>
	public static int screenhalfx = screenwidth / 2;
	public static int screenhalfy = screenheight  / 2;
	
	public static float rbd = 0.5f;
	
	// ratio is max_ratio
	public static int target_screen_width = 1067;
    /// <summary>
    /// With target_screen_width this gives the 640/1067 ≈ 0.6 height-to-width ratio that
    /// SubmitScreenRatio compares the device against.
    /// </summary>
    public static int target_screen_height = 640;
	
	public static bool _appstarted = false;
	
	public static SystemLanguage _syslang = SystemLanguage.English;

	/// <summary>
	/// Each value of this kind sits in an instance field, and a static property forwards reads and
	/// writes to it through m_instance.
	/// </summary>
	AntiHackInt m_ispurchase = new AntiHackInt(0);
	public static int _ispurchase
	{
		get { return m_instance.m_ispurchase.Int; }
		set { m_instance.m_ispurchase.Int = value; }
	}

	public static int _iscleared = 0;
	public static int _tutorial_lobby = 0;
	public static int _tutorial_heroshop = 0;
	public static int _tutorial_smith = 0;
	public static int _tutorial_store = 0;
	public static int _tutorial_skillshop = 0;
	public static int _tutorial_newheros = 0;
	AntiHackInt m_hard = new AntiHackInt(0);
	public static int _hard
	{
		get { return m_instance.m_hard.Int; }
		set { m_instance.m_hard.Int = value; }
	}
	
	AntiHackInt m_coin = new AntiHackInt(0);
	public static int _coin
	{
		get { return m_instance.m_coin.Int; }
		set { m_instance.m_coin.Int = value; }
	}
	AntiHackInt m_catnip = new AntiHackInt(0);
	public static int _catnip
	{
		get { return m_instance.m_catnip.Int; }
		set { m_instance.m_catnip.Int = value; }
	}
	
	AntiHackInt m_worldno = new AntiHackInt(0);
	public static int _worldno
	{
		get { return m_instance.m_worldno.Int; }
		set { m_instance.m_worldno.Int = value; }
	}
	
	AntiHackInt m_stageno = new AntiHackInt(0);
	public static int _stageno
	{
		get { return m_instance.m_stageno.Int; }
		set { m_instance.m_stageno.Int = value; }
	}

	public static int _viarate = 1;
	public static int _prologue = 0;
	/// <summary>
	/// One slot per ItemSlot.Type.Size; set_initgameinfo fills every slot with an emptied ItemSlot,
	/// and the parser then overwrites them in order.
	/// </summary>
	public static ItemSlot[] _inven = new ItemSlot[(int)ItemSlot.Type.Size];
	public static List< int > _players = new List< int >();

	/// <summary>
	/// Fixed at 10 entries; save and parse both assume exactly this length.
	/// </summary>
	public static int[] _holdheros = new int[10];
	public static List< int > _roamheros = new List< int >();

	/// <summary>
	/// Starts at 3; reset_information and read_information_from_playerprefs fall back to the same
	/// value.
	/// </summary>
	AntiHackInt m_playercount = new AntiHackInt(3);
	public static int _playercount
	{
		get { return m_instance.m_playercount.Int; }
		set { m_instance.m_playercount.Int = value; }
	}
	

	/// <summary>
	/// 12 heroes × 11 skills = 132 slots, indexed hero * 11 + skill, created lazily by get_skillLv
	/// and set_skillLv so unset slots read as 0; an index outside 0..131 throws.
	/// </summary>
	AntiHackInt[] m_iXOR_skillLv = new AntiHackInt[ 11 * 12 ];
	public static int get_skillLv(int i)
	{
		if ( m_instance.m_iXOR_skillLv[i] == null )
			m_instance.m_iXOR_skillLv[i] = new AntiHackInt(0);

		return m_instance.m_iXOR_skillLv[i].Int;
	}
	public static void set_skillLv(int i, int value)
	{
		if ( m_instance.m_iXOR_skillLv[i] == null )
			m_instance.m_iXOR_skillLv[i] = new AntiHackInt(0);

		m_instance.m_iXOR_skillLv[i].Int = value;
	}
		
	/// <summary>
	/// 12 armies × 4 equipment slots = 48, indexed army * 4 + slot, in the order set_initgameinfo
	/// and save_information use.
	/// </summary>
	public static ItemSlot[] _playeritem = new ItemSlot[(11 + 1) * 4];

	/// <summary>
	/// BUILD_VERSION (120) slots, created lazily like the skill levels; the index must be below
	/// 120.
	/// </summary>
	AntiHackInt[] m_iXOR_waveclear = new AntiHackInt[BUILD_VERSION];
	public static int get_waveclear(int i)
	{
		if ( m_instance.m_iXOR_waveclear[i] == null )
			m_instance.m_iXOR_waveclear[i] = new AntiHackInt(0);

		return m_instance.m_iXOR_waveclear[i].Int;
	}
	public static void set_waveclear(int i, int value)
	{
		if ( m_instance.m_iXOR_waveclear[i] == null )
			m_instance.m_iXOR_waveclear[i] = new AntiHackInt(0);

		m_instance.m_iXOR_waveclear[i].Int = value;
	}

	public static bool _enablesound = true;
	public static bool _enablemusic = true;
	
    private string[] m_texts = null;
    public GameObject[] m_players = new GameObject[4];
	
	Texture m_texBanner = null;
	Rect m_rcBanner = new Rect(0.0f, 0.0f, Screen.width, 64.0f);

	public static string _debugtext1 = "none";
	public static string _debugtext2 = "none";

	public static string dataPath
	{ get { return Application.persistentDataPath; } }


	/// <summary>
	/// Lazily creates a new GameObject named "define" carrying this component the first time it is
	/// read while m_instance is null.
	/// </summary>
	public static define Instance
	{
		get
		{
			if ( m_instance == null )
			{
				GameObject obj = new GameObject("define");
				m_instance = obj.AddComponent<define>();
			}
			
			return m_instance;
		}
	}
	
	/// <summary>
	/// Runs when the app pauses or resumes; only on resume (pauseStatus false) does it ask
	/// AdMobManager to show an ad, and only if that manager exists.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
    {
        if ( pauseStatus == false )
        {
        	if ( AdMobManager.Instance != null )
        		AdMobManager.Instance.ShowAdMob();
        }
    }
	
	/// <summary>
	/// Keeps this object alive across scene loads so the statics and instance fields survive scene
	/// changes.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(this);
	}
	
	void OnGUI()
	{
	}
    
    /// <summary>
    /// Marks the app as started, records the real screen size, fills the static data tables, resets
    /// the default roster and items, then loads the language strings and the banner texture.
    /// </summary>
    public void initialize()
    {
    	_appstarted = true;
    	
		screenwidth = Screen.width;
		screenheight = Screen.height;
		
		screenhalfx = screenwidth / 2;
		screenhalfy = screenheight / 2;
		
		// The data tables must be filled before set_initgameinfo, which reads ArmyData.arrays for
		// the default equipment.
		ItemData.initialize();
		ArmyData.initialize();
		SkillData.initialize();
		MobData.initialize();
		
        { // setting initial player & hero
        	set_initgameinfo();
        }

    	// Seeds from the current millisecond, so there are only 1000 possible seeds (0–999).
    	UnityEngine.Random.seed = System.DateTime.Now.Millisecond;

        // Picks the language file from the system language: Korean, Japanese and Chinese have
        // their own files, and any other language uses the English one. Load_Language runs only
        // when no strings are loaded yet.
        if (m_texts == null)
		{
			string langfile = @"data/lang_en";
			
			_syslang = Application.systemLanguage;

			if ( _syslang == SystemLanguage.Korean )
				langfile = @"data/lang_ko";
			else if ( _syslang == SystemLanguage.Japanese )
				langfile = @"data/lang_ja";
			else if ( _syslang == SystemLanguage.Chinese )
				langfile = @"data/lang_zh-Hans";
			
			TextAsset text = Resources.Load(langfile) as TextAsset;
			Load_Language(text.text);
			
		}
		
		m_texBanner = Resources.Load(@"data/banner") as Texture2D;
    }
    
    /// <summary>
    /// Restores the starting roster: players 0 and 1, roaming heroes 2 and 3, an empty inventory,
    /// no held heroes, each army's default gear, skill 0 at level 1 and all others at 0, and every
    /// wave clear at 0.
    /// </summary>
    private void set_initgameinfo()
    {
        _players.Clear();
		_roamheros.Clear();
		
		{ // setting initial player & hero
			_players.Add(0);
			_players.Add(1);
		
			for ( int i = 0; i < 2; ++i )
			{
				_roamheros.Add(2 + i);
			}
		}
		
        // Each slot is created with index 0 and then emptied, so none is left null for
        // save_information.
        for ( int i = 0; i < (int)ItemSlot.Type.Size; ++i )      // 16 item
        {
        	_inven[i] = ItemSlot.create(0);
        	_inven[i].empty();
        	
        }

        for ( int i = 0; i < 10; ++ i )
        	_holdheros[i] = 0;
        
        // Reads armies 0..11 only; ArmyData.arrays must hold at least 12 entries.
        for ( int i = 0; i < 12; ++i )
        {
        	aArmy army = ArmyData.arrays[i];
        	
            // 무기, 갑옷, 방패, 악세사리
            _playeritem[i * 4 + 0] = ItemSlot.create(army.weapon);
            
            _playeritem[i * 4 + 1] = ItemSlot.create(army.armor);
            
            _playeritem[i * 4 + 2] = ItemSlot.create(army.shield);
            
            _playeritem[i * 4 + 3] = ItemSlot.create(army.accessory);
        }

        {
        	// Example: hero 2 gets index 22 at level 1 and indexes 23..32 at level 0.
        	for ( int i = 0; i < 12; ++i ) // hero
        	
        		for ( int j = 0; j < 11; ++j ) // skills[11]
            // 스킬 데이터 초기화, 업데이트
	        	{
	        		set_skillLv(i * 11 + j, j == 0 ? 1 : 0);
	        	}
	        
	        // Clears all 120 wave-clear entries.
	        for ( int i = 0; i < BUILD_VERSION; ++ i )
	        	set_waveclear(i, 0);
        }

	}

	/// <summary>
	/// Each line of the text becomes one string, and its line number is its index, which get_string
	/// uses.
	/// </summary>
	void Load_Language(string texts)
	{
        string[] line = texts.Split("\n"[0]);
        m_texts = null;
        m_texts = new string[line.Length];
        for (int i = 0; i < line.Length; i++)
        {
            // Removes everything up to and including the first comma, so "12,Hello$World" becomes
            // "Hello" + newline + "World". A line with no comma gives IndexOf -1 and Remove(0, 0),
            // so the line is kept whole. Only '\n' splits lines, so any '\r' stays at the end of
            // the string.
            int s = line[i].IndexOf(',');
			m_texts[i] = line[i].Remove(0, s + 1);
			
			if ( m_texts[i].IndexOf("$") > -1 )
			{
				m_texts[i] = m_texts[i].Replace("$", "\n");
			}
        }
	}
	
	/// <summary>
	/// If no strings are loaded, this calls initialize, which also resets the default roster and
	/// items. An index at or past the end returns an empty string.
	/// </summary>
	public string get_string(int index)
	{
		if ( m_texts == null )
			initialize();
		
		if ( index >= m_texts.Length )
			return string.Empty;

		return m_texts[index];
	}
	
	/// <summary>
	/// Indexes at or past the end are ignored, and the strings must already be loaded.
	/// </summary>
	public void set_string(int index, string str)
	{
		if ( index < m_texts.Length )
			m_texts[index] = str;
	}

   	/// <summary>
   	/// Swaps which sprite counts as normal and which as pressed: when flag is true, off is shown
   	/// normally and on is shown on press.
   	/// </summary>
   	public void set_NGUIToggleButton(UIImageButton button, bool flag, string on, string off)
    {
    	if ( flag == true )
    		set_image_NGUIImageButton( button, off, on );
    	else
                        set_image_NGUIImageButton(button, on, off);
    }
    
    /// <summary>
    /// Besides turning off the button script, this tints the target sprite gray and disables every
    /// active collider on the object and its children, so it cannot be clicked.
    /// </summary>
    public void set_NGUIImageButton_Enable(UIImageButton button, bool isEnable)
    {
    	button.enabled = isEnable;
        button.target.color = isEnable ? Color.white : Color.gray;
    	set_collider(button.gameObject, isEnable);
    }

    /// <summary>
    /// Both sprites end up with the background's old scale, because MakePixelPerfect resizes each
    /// one to its sprite's pixel size.
    /// </summary>
    public void set_image_NGUISlider(UISlider slider, string background, string foreground)
    {
        UISprite backgroundSprite = slider.GetComponentInChildren<UISprite>();
        
        // Read before the sprite changes, so MakePixelPerfect cannot overwrite it.
        float xScale = backgroundSprite.transform.localScale.x;
        float yScale = backgroundSprite.transform.localScale.y;
        
        backgroundSprite.spriteName = background;
        backgroundSprite.MakePixelPerfect();
        
        UIFilledSprite foregroundSprite = slider.GetComponentInChildren<UIFilledSprite>();
        foregroundSprite.spriteName = foreground;
        foregroundSprite.MakePixelPerfect();
        
        backgroundSprite.transform.localScale = new Vector3(xScale, yScale, 1.0f);
        foregroundSprite.transform.localScale = new Vector3(xScale, yScale, 1.0f);
    }

    /// <summary>
    /// Changes the button's sprites but keeps the target's on-screen size and x/y position.
    /// MakePixelPerfect would otherwise resize or snap it, so scale and position are stored first
    /// and put back afterwards.
    /// </summary>
    public void set_image_NGUIImageButton(UIImageButton button, string normal, string pressed)
    {
    	// These stay 0 if the target is null.
    	float xscale = 0.0f;
    	float yscale = 0.0f;
    	float xpos = 0.0f;
    	float ypos = 0.0f;
    	
    	UISprite sprite = button.target;
        if ( sprite != null )
        {
	    	xscale = sprite.transform.localScale.x;
	    	yscale = sprite.transform.localScale.y;
	    	
	    	xpos = sprite.transform.localPosition.x;
	    	ypos = sprite.transform.localPosition.y;
	    }
    	
    	button.normalSprite 	= normal;
    	button.hoverSprite 		= normal;
    	button.pressedSprite 	= pressed;

        button.target.spriteName = normal;
        button.target.MakePixelPerfect();
        
        sprite = button.target;
        if ( sprite != null )
        {
	    	sprite.transform.localScale = new Vector3(xscale, yscale, 1.0f);

	    	Vector3 newpos = sprite.transform.localPosition;
	    	newpos.x = xpos;
	    	newpos.y = ypos;
	    	sprite.transform.localPosition = newpos;
	    }
    }
    
    /// <summary>
    /// Points the button at a new target sprite, applies the sprite names, then copies the atlas
    /// and normal name to the first UISprite found under the button, which may be the target
    /// itself.
    /// </summary>
    public void set_image_NGUIImageButtonWithSprite(UIImageButton button, UISprite sprite, string normal, string pressed)
    {
    	if ( button != null )
    	{
	    	button.target = sprite;
	    	set_image_NGUIImageButton( button, normal, pressed );
	    	
	    	UISprite temp = button.GetComponentInChildren<UISprite>();
	    	if ( temp != null )
	    	{
	    		temp.atlas = sprite.atlas;
	    		temp.spriteName = normal;
	    	}
	    }
    }
    
    /// <summary>
    /// Instantiates the prefab at the given Resources path and attaches it under parent. It returns
    /// the prefab's UIPanel component, which is null if the prefab has none.
    /// </summary>
    public UIPanel CreateUIPanel(Transform parent, string filename, Vector3 pos, Vector3 scale)
    {
        GameObject panelObj = GameObject.Instantiate(Resources.Load(filename)) as GameObject;
        
        // The parent is set first so the scale and position below are relative to it.
        panelObj.transform.parent = parent;
        panelObj.transform.localScale = scale;
        panelObj.transform.localPosition = pos;
        
        panelObj.SetActive(true);
        
        return panelObj.GetComponent<UIPanel>();
    }

	/// <summary>
	/// Only colliders on active objects are found, because GetComponentsInChildren skips inactive
	/// children by default. A null object does nothing.
	/// </summary>
	public void set_collider(GameObject obj, bool enable)
    {
		if ( obj == null )
			return;
		
		Collider[] collider = obj.GetComponentsInChildren<Collider>();
		foreach ( Collider col in collider )
		{
			col.enabled = enable;
		}
    }

	public void set_active_collider(GameObject obj, bool enable)
    {
		if ( obj == null )
			return;
		
		obj.SetActive(enable);
		set_collider(obj, enable);
    }

	/// <summary>
	/// Adds, then clamps: for example, value 8, range 0..10 and step 5 gives 13, clamped to 10. If
	/// min is greater than max, the second check wins and max is returned.
	/// </summary>
	public float increase_clamp(float fvalue, float min, float max, float increasevalue)
	{
		fvalue += increasevalue;
		if ( fvalue < min )
			fvalue = min;
		if ( fvalue > max )
			fvalue = max;
		
		return fvalue;
	}
	
	/// <summary>
	/// Returns the first child node matching key as text, or an empty string if there is none.
	/// </summary>
	private string ReadStringXml(XmlNode node, string key)
    {
        XmlNode n = node.SelectSingleNode(key);
        if (n != null)
        {
            return Convert.ToString(n.InnerText);
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns 0 if the child is missing; text that is not a number makes Convert.ToInt32 throw.
    /// </summary>
    private int ReadInt32Xml(XmlNode node, string key)
    {
        XmlNode n = node.SelectSingleNode(key);
        if (n != null)
        {
            return Convert.ToInt32(n.InnerText);
        }
        return 0;
    }

    /// <summary>
    /// Adds a child element named key holding the value's decimal text; WriteStringXml does the
    /// same for strings.
    /// </summary>
    private void WriteInt32Xml(XmlDocument xmlDoc, string key, int value, XmlElement node)
    {
        XmlElement elem = xmlDoc.CreateElement(key);
        elem.InnerText = value.ToString();
        node.AppendChild(elem);
    }

    private void WriteStringXml(XmlDocument xmlDoc, string key, string value, XmlElement node)
    {
        XmlElement elem = xmlDoc.CreateElement(key);
        elem.InnerText = value;
        node.AppendChild(elem);
    }
    
    /// <summary>
    /// Stores booleans as 1 or 0; read_option treats only 1 as true and defaults to 1.
    /// </summary>
    public void save_option()
    {
        PlayerPrefs.SetInt("viarate", _viarate);
        PlayerPrefs.SetInt("enablesound", _enablesound == true ? 1 : 0);
        PlayerPrefs.SetInt("enablemusic", _enablemusic == true ? 1 : 0);
    }

    /// <summary>
    /// Writes the review, prologue and tutorial flags to PlayerPrefs, then rewrites the save file
    /// with the rest of the progress. The file is rewritten only if it already exists.
    /// </summary>
    public void save_information()
    {
        PlayerPrefs.SetInt("review", _isreview);
        PlayerPrefs.SetInt("prologue", _prologue);
        PlayerPrefs.SetInt("tutorial_lobby", _tutorial_lobby);
        PlayerPrefs.SetInt("tutorial_heroshop", _tutorial_heroshop);
        PlayerPrefs.SetInt("tutorial_smith", _tutorial_smith);
        PlayerPrefs.SetInt("tutorial_store", _tutorial_store);
        PlayerPrefs.SetInt("tutorial_skillshop", _tutorial_skillshop);
        PlayerPrefs.SetInt("tutorial_newheros", _tutorial_newheros);
        
        // Each ItemSlot is saved as 8 comma-terminated numbers: idx, Lv, then optype and opvalue
        // for 3 options. The parser reads them back in the same order.
        int i;
        string ninven = string.Empty;
        for (i = 0; i < (int)ItemSlot.Type.Size; ++i)
        {
            ninven += _inven[i].idx + ",";
            ninven += _inven[i].Lv + ",";
            for (int j = 0; j < 3; ++j)
            {
            	ninven += _inven[i].optype[j] + ",";
            	ninven += _inven[i].opvalue[j] + ",";
            }
        }
        
        string nplayeritem = string.Empty;
        // Covers all 48 equipment slots of _playeritem.
        for ( i = 0; i < 48; ++ i )
        {
            nplayeritem += _playeritem[i].idx + ",";
            nplayeritem += _playeritem[i].Lv + ",";
            
            for (int j = 0; j < 3; ++j)
            {
            	nplayeritem += _playeritem[i].optype[j] + ",";
            	nplayeritem += _playeritem[i].opvalue[j] + ",";
            }
        }
        
        string nplayers = string.Empty;
        for ( i = 0; i < _players.Count; ++ i )
            nplayers += _players[i] + ",";
        
        string holdheros = string.Empty;
        for (i = 0; i < 10; ++i)
            holdheros += _holdheros[i] + ",";
        
        string roamheros = string.Empty;
        for ( i = 0; i < _roamheros.Count; ++ i )
            roamheros += _roamheros[i] + ",";

        string skillLv = string.Empty;
        for (i = 0; i < 12 * 11; ++i)
            skillLv += get_skillLv(i) + ",";
        
        string newclear = string.Empty;
        for (i = 0; i < BUILD_VERSION; ++ i)
            newclear += get_waveclear(i) + ",";
				
		// The saved Version is always the current BUILD_VERSION.
		_version = BUILD_VERSION;
				
        string savefilename = dataPath + "/lang_wildcats.dat";
		bool isexist = File.Exists(savefilename);
		
        // If the file is missing, nothing reaches the file. read_information creates it from a
        // template before calling here.
        if (isexist == true)
        {
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                
                StreamReader sr = new StreamReader(savefilename);
                string src = sr.ReadToEnd();
                sr.Close();
                
                // The file content must be text that PushEncryptor.Decrypt can turn into XML, or
                // Load will fail.
                string xmlStr = PushEncryptor.Decrypt(src); // 암호화 되어 있는 것을 디코드한다.
                
                MemoryStream m = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlStr));
                xmlDoc.Load(m);
                
                XmlElement catalog = xmlDoc.DocumentElement;
                // Clears the root element, so the file's old notes are discarded and only the
                // freshly built ones remain.
                catalog.RemoveAll(); //clean
                
                // If no GAMEID is stored, "Reminder" is written, and read_information accepts that
                // value from any device.
                string GAMEID = PlayerPrefs.GetString("GAMEID", "Reminder");
                
                {
                    // Writes 10 identical note elements; read_information loads only the sixth one
                    // (index 5).
                    for (int k = 0; k < 10; ++k)
                    {
                        XmlElement note = xmlDoc.CreateElement("note");

                        WriteInt32Xml(xmlDoc, "Version", _version, note);
                        WriteStringXml(xmlDoc, "GAMEID", GAMEID, note);
                        WriteInt32Xml(xmlDoc, "difficult", _hard, note);
                        WriteInt32Xml(xmlDoc, "iscleared", _iscleared, note);
                        WriteInt32Xml(xmlDoc, "coin", _coin, note);
                        WriteInt32Xml(xmlDoc, "catnip", _catnip, note);
                        WriteInt32Xml(xmlDoc, "stageno", _stageno, note);
                        WriteInt32Xml(xmlDoc, "worldno", _worldno, note);
                        WriteInt32Xml(xmlDoc, "ispurchase", _ispurchase, note);
                        WriteInt32Xml(xmlDoc, "playercount", _playercount, note);
                        WriteStringXml(xmlDoc, "inven", ninven, note);
                        WriteStringXml(xmlDoc, "playeritem", nplayeritem, note);
                        WriteStringXml(xmlDoc, "players", nplayers, note);
                        WriteStringXml(xmlDoc, "holdheros", holdheros, note);
                        WriteStringXml(xmlDoc, "roamheros", roamheros, note);
                        WriteStringXml(xmlDoc, "skillLv", skillLv, note);
                        WriteStringXml(xmlDoc, "waveclear", newclear, note);
                        
                        catalog.AppendChild(note);
                    }
                }

				// The whole document is encrypted again and overwrites the same file.
				string enc = PushEncryptor.Encrypt( xmlDoc.OuterXml );
                m.Close();

                StreamWriter sw = new StreamWriter(dataPath + "/lang_wildcats.dat");

                sw.Write(enc);

                sw.Close();
                
            }
        }
    }
    
    /// <summary>
    /// Missing keys default to vibration 1 and sound and music on.
    /// </summary>
    public void read_option()
	{
		_viarate = PlayerPrefs.GetInt("viarate", 1);
        int convertbyte = PlayerPrefs.GetInt("enablesound", 1);
        _enablesound = convertbyte == 1;
        convertbyte = PlayerPrefs.GetInt("enablemusic", 1);
        _enablemusic = convertbyte == 1;
	}

    /// <summary>
    /// Moves progress from PlayerPrefs-only storage into the save file, then reloads it from the
    /// file. It runs only when the stored FileVersion is exactly "1.00"; otherwise it returns and
    /// nothing is loaded.
    /// </summary>
    public void read_information_from_playerprefs()
    {
        string FileVersion = PlayerPrefs.GetString("FileVersion");
        if ( FileVersion != "1.00" )
        	return;
        
        _isreview = PlayerPrefs.GetInt("review");
        _prologue = PlayerPrefs.GetInt("prologue", 0);
        // The difficulty is read from the PlayerPrefs key "hard", while the file stores it as
        // "difficult".
        _hard = PlayerPrefs.GetInt("hard");
        _iscleared = PlayerPrefs.GetInt("iscleared");
        _tutorial_lobby = PlayerPrefs.GetInt("tutorial_lobby");
        _tutorial_heroshop = PlayerPrefs.GetInt("tutorial_heroshop");
        _tutorial_smith = PlayerPrefs.GetInt("tutorial_smith");
        _tutorial_store = PlayerPrefs.GetInt("tutorial_store");
        _tutorial_skillshop = PlayerPrefs.GetInt("tutorial_skillshop");
        _tutorial_newheros = PlayerPrefs.GetInt("tutorial_newheros");
        
        _coin = PlayerPrefs.GetInt("coin");
        _catnip = PlayerPrefs.GetInt("catnip");
        
        _stageno = PlayerPrefs.GetInt("stageno");
        _worldno = PlayerPrefs.GetInt("worldno");
        
        _ispurchase = PlayerPrefs.GetInt("ispurchase");
        _playercount = PlayerPrefs.GetInt("playercount", 3);
        
        string ninven = PlayerPrefs.GetString("inven");
        string nplayeritem = PlayerPrefs.GetString("playeritem");
        string nplayers = PlayerPrefs.GetString("players");
        string holdheros = PlayerPrefs.GetString("holdheros");
        string roamheros = PlayerPrefs.GetString("roamheros");
        string skillLv = PlayerPrefs.GetString("skillLv");
        string newclear = PlayerPrefs.GetString("waveclear");
        
        // A world above 0 with stage 0 is moved to stage 1.
        if ( _worldno > 0 && _stageno == 0 )
        	_stageno = 1;
        
        _players.Clear();
        _roamheros.Clear();
        
        ParserPlayerPrefsInfoString( ninven, nplayeritem, nplayers, holdheros, roamheros, skillLv, newclear );
        
        {
            // If the first equipment slot has index 0 or there are no players, the roster is
            // treated as unset and reset to the defaults.
            if (_playeritem[0].idx == 0 || _players.Count == 0)
            {
                set_initgameinfo();
            }
        }
        
        // By now read_information has created the file, so save_information writes it, and the
        // nested read_information skips its template branch and reads that data back rather than
        // calling here again.
        save_information();
        read_information();
    }
    
    /// <summary>
    /// Parses the comma-separated strings written by save_information. Each string of length 0 or 1
    /// is skipped, and empty pieces are skipped. Players and roaming heroes are appended, so
    /// callers clear those lists first. The other values are written by position.
    /// </summary>
    private void ParserPlayerPrefsInfoString(string strInven, string strEquip, string strPlayers, string strHoldHeros, string strRoamHeros, string strSkillLv, string strWaveClear)
    {
		char[] delimiterChars = { ',' };
		
        if (strInven.Length > 1)
        {
            string[] pieces = strInven.Split(delimiterChars);
            int i = 0;
            int j = 0;

            // Example: "5,2,1,10,0,0,0,0," splits into 9 pieces. Slot 0 gets idx 5, Lv 2 and
            // option 1 with value 10. i reaches 8, where the trailing empty piece stops the loop.
            while (i < pieces.Length)
            {
                if (pieces[i].Length > 0)
                {
                    _inven[j].idx = int.Parse(pieces[i++]);
                    _inven[j].Lv = int.Parse(pieces[i++]);
                    
                    for (int n = 0; n < 3; ++n)
                    {
                    	_inven[j].optype[n] = int.Parse(pieces[i++]);
                    	_inven[j].opvalue[n] = int.Parse(pieces[i++]);
                    }
                }
                else
                    break;
                j++;
            }
        }

        if (strEquip.Length > 1)
        {
            string[] pieces = strEquip.Split(delimiterChars);
            int i = 0;
            int j = 0;

            while (i < pieces.Length)
            {
                if (pieces[i].Length > 0)
                {
                    _playeritem[j].idx = int.Parse(pieces[i++]);
                    _playeritem[j].Lv = int.Parse(pieces[i++]);
                    
                    for (int n = 0; n < 3; ++n)
                    {
                    	_playeritem[j].optype[n] = int.Parse(pieces[i++]);
                    	_playeritem[j].opvalue[n] = int.Parse(pieces[i++]);
                    }
                }
                else
                    break;
                j++;
            }
        }

        if (strPlayers.Length > 1)
        {
        	string[] pieces = strPlayers.Split(delimiterChars);
        	for ( int i = 0; i < pieces.Length; ++i )
        	{
        		if ( pieces[i].Length > 0 )
        		{
        			_players.Add( int.Parse( pieces[i] ) );
        		}
        	}
        }
		
		// Values go to the same index as their piece, so more than 10 entries would run past
		// _holdheros.
		if (strHoldHeros.Length > 1)
		{
			string[] pieces = strHoldHeros.Split(delimiterChars);
			for (int i = 0; i < pieces.Length; ++i)
			{
        		if ( pieces[i].Length > 0 )
        		{
        			_holdheros[i] = int.Parse( pieces[i] );
        		}				
			}
		}
		
		if ( strRoamHeros.Length > 1 )
		{
        	string[] pieces = strRoamHeros.Split(delimiterChars);
        	for ( int i = 0; i < pieces.Length; ++i )
        	{
        		if ( pieces[i].Length > 0 )
        		{
        			_roamheros.Add( int.Parse( pieces[i] ) );
        		}
        	}
        }
        
        // Piece i goes to skill index i (hero * 11 + skill); waveclear below works the same way,
        // with up to 120 entries.
        if ( strSkillLv.Length > 1 )
        {
        	string[] pieces = strSkillLv.Split(delimiterChars);
            for (int i = 0; i < pieces.Length; i++)
            {
                if (pieces[i].Length > 0)
                {
					set_skillLv(i, int.Parse(pieces[i]));
                }
            }
        }

        if ( strWaveClear.Length > 1 )
        {
        	string[] pieces = strWaveClear.Split(delimiterChars);
            for (int i = 0; i < pieces.Length; ++i)
            {
                if (pieces[i].Length > 0)
                {
                    set_waveclear(i, int.Parse(pieces[i]));
                }
            }
        }
    }
    
    /// <summary>
    /// Loads the tutorial and review flags from PlayerPrefs, then loads the rest of the progress
    /// from the encrypted save file, creating it on first run.
    /// </summary>
    public void read_information()
    {
        _isreview = PlayerPrefs.GetInt("review", 0);
        _prologue = PlayerPrefs.GetInt("prologue", 0);
        _tutorial_lobby = PlayerPrefs.GetInt("tutorial_lobby", 0);
        _tutorial_heroshop = PlayerPrefs.GetInt("tutorial_heroshop", 0);
        _tutorial_smith = PlayerPrefs.GetInt("tutorial_smith", 0);
        _tutorial_store = PlayerPrefs.GetInt("tutorial_store", 0);
        _tutorial_skillshop = PlayerPrefs.GetInt("tutorial_skillshop", 0);
        _tutorial_newheros = PlayerPrefs.GetInt("tutorial_newheros", 0);
        
        // On first run, the bundled template text is written out as the save file.
        if (File.Exists(dataPath + "/lang_wildcats.dat") == false)
        {
            TextAsset text = Resources.Load(@"data/lang_wildcats") as TextAsset;

            StreamWriter sw = new StreamWriter(dataPath + "/lang_wildcats.dat");
            sw.Write(text.text);
            sw.Close();

            {
                // A "coin" key means older PlayerPrefs-only progress exists, so it is migrated and
                // this call returns without reading the file. Otherwise the current statics are
                // saved over the template.
                if ( PlayerPrefs.HasKey("coin") == true )
                {
                    read_information_from_playerprefs(); // 옛날 플레이어 에서 읽어온 정보를 파일에 저장한다.
                    return; // 여기는 처음 실행되는 곳으로 읽을 필요가 없어 return
                }
                else
                {
                    save_information();
                }
            }
        }
        StreamReader sr = new StreamReader(dataPath + "/lang_wildcats.dat");
        string nstr = sr.ReadToEnd();
        sr.Close();

        // An empty file loads nothing, and the current values stay as they are.
        if (nstr != null && nstr.Length > 0)
        {
            string strInput = PushEncryptor.Decrypt(nstr);
            
            MemoryStream m = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(strInput));
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            
            xmlDocument.Load(m);
            
            // Expects a catalog root with note children, the layout save_information writes.
            XmlNodeList nodelist = xmlDocument.SelectNodes("catalog/note");

            int completionmode = 0;
            foreach (XmlNode node in nodelist)
            {
                // Only the sixth note (index 5) is read; with fewer than six notes, nothing is
                // loaded.
                if (completionmode++ == 5)
                {
					_version = ReadInt32Xml(node, "Version");
					
					string GAMEID = ReadStringXml(node, "GAMEID");
					// A note from another GAMEID stops the load with nothing changed. When no
					// GAMEID is in PlayerPrefs, GetString returns an empty string, so only notes
					// with the value "Reminder" are accepted.
					if ( GAMEID != "Reminder" && GAMEID != PlayerPrefs.GetString("GAMEID") )
						break;
						
                    _hard = ReadInt32Xml(node, "difficult");
                    _iscleared = ReadInt32Xml(node, "iscleared");
                    _coin = ReadInt32Xml(node, "coin");
                    _catnip = ReadInt32Xml(node, "catnip");
                    _stageno = ReadInt32Xml(node, "stageno");
                    _worldno = ReadInt32Xml(node, "worldno");
                    
                    _ispurchase = ReadInt32Xml(node, "ispurchase");
                    _playercount = ReadInt32Xml(node, "playercount");
                    
                    string strInventory = ReadStringXml(node, "inven");
                    string strEquip = ReadStringXml(node, "playeritem");
                    string strPlayers = ReadStringXml(node, "players");
                    string strHoldHeros = ReadStringXml(node, "holdheros");
                    string strRoamHeros = ReadStringXml(node, "roamheros");
                    string strSkillLv = ReadStringXml(node, "skillLv");
                    string strWaveClear = ReadStringXml(node, "waveclear");
                    
                    if ( _worldno > 0 && _stageno == 0 )
                    	_stageno = 1;
                    
                    _players.Clear();
                    _roamheros.Clear();
                    
                    ParserPlayerPrefsInfoString( strInventory, strEquip, strPlayers, strHoldHeros, strRoamHeros, strSkillLv, strWaveClear );
                    
                    {
                        // Same fallback as the migration: if the first equipment slot has index 0
                        // or there are no players, the defaults are restored.
                        if (_playeritem[0].idx == 0 || _players.Count == 0)
                        {
                            set_initgameinfo();
                        }
                    }
                    
                    break;

                }
            }
            
            m.Close();
        }
    }

    /// <summary>
    /// Starts a new game with 100 coins and player count 3, restores the default roster and saves.
    /// The purchase flag is not reset.
    /// </summary>
    public void reset_information()
    {
        _isreview = 0;
        _prologue = 0;
        _hard = 0;
        _coin = 100;
        _catnip = 0;
        _stageno = 0;
        _worldno = 0;
        _playercount = 3;
        
        _iscleared = 0;
        _tutorial_lobby = 0;
        _tutorial_heroshop = 0;
        _tutorial_smith = 0;
        _tutorial_store = 0;
        _tutorial_skillshop = 0;
        _tutorial_newheros = 0;

        _players.Clear();
        _roamheros.Clear();
        
        set_initgameinfo();

        save_information();
    }
    
    /// <summary>
    /// Returns the signed angle in radians (−π..π) between the vectors a and b. It is positive when
    /// a lies counterclockwise of b: a = (0,1) and b = (1,0) give atan2(1, 0) = π/2.
    /// </summary>
    public float get_angle(float ax, float ay, float bx, float by)
    {
    	return Mathf.Atan2(bx * ay - by * ax, bx * ax + by * ay);
    }
    
    Rect m_rect0 = new Rect();
    Rect m_coods = new Rect();
    /// <summary>
    /// Draws part of a texture, given in pixels with v counted from the top, at a GUI rectangle.
    /// The shared Rect fields are reused on every call.
    /// </summary>
    public void DrawTextureWithTexCoords( Texture tex, float x, float y, float w, float h, float u, float v, float uw, float vw )
    {
    	float texwidth  = (float)tex.width;
    	float texheight = (float)tex.height;

        m_rect0.Set(x, y, w, h);
        // Converts to normalized coordinates with a bottom-left origin: on a 256-pixel-high
        // texture, v = 0 and vw = 64 give y = (256−64)/256 = 0.75 and height 0.25.
        m_coods.Set(u / texwidth, (tex.height - (v + vw)) / texheight, uw / texwidth, vw / texheight);
        
        GUI.DrawTextureWithTexCoords(m_rect0, tex, m_coods, true);
    }

	/// <summary>
	/// Volume is set to full even when sound is off; the clip plays only if sound is enabled.
	/// </summary>
	public void PlayWave(AudioSource source, AudioClip clip)
	{
		source.volume = 1.0f;
		if ( _enablesound )
		{
			source.PlayOneShot(clip);
		}
	}
	
	/// <summary>
	/// Pauses rather than stops when music is off, so a later call with music on resumes from the
	/// same point.
	/// </summary>
	public void PlayBGM(AudioSource source)
	{
		if ( _enablemusic )
		{
			source.Play();
		}
		else
		{
			source.Pause();
		}
	}
	
	public void ConnectReviewPage_IOS(int app_idnr)
	{
	}
	
	/// <summary>
	/// Opens the app's Google Play listing for the given package id.
	/// </summary>
	public void ConnectReviewPage_Android( string bundle )
	{
		string url = @"https://play.google.com/store/apps/details?id=" + bundle + @"&reviewId=0";
		Application.OpenURL(url);
	}
	
	public void ConnectIOSAppLink(int app_idnr)
	{
	}

	/// <summary>
	/// TrimStart removes any leading characters that appear anywhere in token, not only an exact
	/// prefix. "btn12" with "btn" gives 12, and "nbt3" would also give 3. Anything left that is not
	/// a number makes int.Parse throw.
	/// </summary>
	public int GetIndexFromString(string str, string token)
	{
		string convertstr = str.TrimStart(token.ToCharArray());
		return int.Parse(convertstr);
	}
	
	public static bool GetFlag(uint flag, uint c)
	{
		return ((flag & c) != 0);
	}
	
	/// <summary>
	/// Gives the same result as flag | c: flag 0b0101 with c 0b0010 returns 0b0111.
	/// </summary>
	public static uint setFlag(uint flag, uint c)
	{
		if ((flag & c) == 0)
            flag |= c;
			
		return flag;
	}
	
	/// <summary>
	/// Returns false unless mouse button 0 is held or a touch exists. It prefers the first touch's
	/// position and raycasts from the camera through that point against only the given collider, up
	/// to 100000 units.
	/// </summary>
	public bool check_buttontouch(Camera camera, Collider col)
	{
		if ( Input.GetMouseButton(0) == false )
			if ( Input.touchCount == 0 ) return false;
			
		Vector3 pos = Input.touchCount > 0 ? (Vector3)Input.touches[0].position : Input.mousePosition;
		
		RaycastHit hit;
		Ray ray = camera.ScreenPointToRay(pos);
		if ( col.Raycast(ray, out hit, 100000.0f) )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Quadratic Bezier: (1−t)²·p1 + 2(1−t)t·p2 + t²·p3. t is not clamped, so t = 0.5 gives 0.25·p1
	/// + 0.5·p2 + 0.25·p3.
	/// </summary>
	public void GetBezierCurv3D(ref Vector3 outv, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float tt = t * t;
		float t1 = 1 - t;
		float t1t1 = t1 * t1;
	
		outv.x = p1.x * t1t1 + 2 * p2.x * t1 * t + p3.x * tt;
		outv.y = p1.y * t1t1 + 2 * p2.y * t1 * t + p3.y * tt;
		outv.z = p1.z * t1t1 + 2 * p2.z * t1 * t + p3.z * tt;
		
	}

	Vector2 outv2d = new Vector2( 0, 0 );
	/// <summary>
	/// Same curve as GetBezierCurv3D, but t is taken from the times and clamped to 0..1. The result
	/// goes into the shared outv2d field and is returned as a copy.
	/// </summary>
	public Vector2 GetBezierCurv2D(Vector2 p1, Vector2 p2, Vector2 p3, float starttime, float endtime, float curtime)
	{
		if ( starttime > endtime )
			starttime = endtime;
		
		// t is curtime divided by the duration (endtime − starttime), so curtime is measured from
		// 0. With start 2, end 6 and curtime 2, t = 0.5. If the duration is 0 and curtime is
		// positive, t is infinite and clamps to 1.
		float t = curtime / ( endtime - starttime );
		if ( t > 1.0f )
			t = 1.0f;
		if ( t < 0.0f )
			t = 0.0f;
		
		float tt = t * t;
		float t1 = 1.0f - t;
		float t1t1 = t1 * t1;
	
		outv2d.x = p1.x * t1t1 + 2.0f * p2.x * t1 * t + p3.x * tt;
		outv2d.y = p1.y * t1t1 + 2.0f * p2.y * t1 * t + p3.y * tt;
		
		return outv2d;
	}
	
	/// <summary>
	/// Linear interpolation from p1 to p2, with t worked out and clamped as in GetBezierCurv2D.
	/// </summary>
	public Vector2 GetLinerVector2D( Vector2 p1, Vector2 p2, float starttime, float endtime, float curtime)
	{
		if ( starttime > endtime )
			starttime = endtime;
		
		float t = curtime / ( endtime - starttime );
		if ( t > 1.0f )
			t = 1.0f;
		if ( t < 0.0f )
			t = 0.0f;
	
		outv2d.x = p1.x * ( 1.0f - t ) + p2.x * t;
		outv2d.y = p1.y * ( 1.0f - t ) + p2.y * t;
		
		return outv2d;
	}
	
	/// <summary>
	/// Same as the Vector2 overload, taking the endpoints as separate coordinates.
	/// </summary>
	public Vector2 GetLinerVector2D( float x1, float y1, float x2, float y2, float starttime, float endtime, float curtime)
	{
		if ( starttime > endtime )
			starttime = endtime;
		
		float t = curtime / ( endtime - starttime );
		if ( t > 1.0f )
			t = 1.0f;
		if ( t < 0.0f )
			t = 0.0f;
	
		outv2d.x = x1 * ( 1.0f - t ) + x2 * t;
		outv2d.y = y1 * ( 1.0f - t ) + y2 * t;
		
		return outv2d;
	}
	
	public void setPosition(Transform source, float x, float y, float z)
	{
		Vector3 v3d = source.position;
		v3d.x = x;
		v3d.y = y;
		v3d.z = z;
		source.position = v3d;
	}

	public void setScale(Transform source, float x, float y, float z)
	{
		Vector3 v3d = source.localScale;
		v3d.x = x;
		v3d.y = y;
		v3d.z = z;
		source.localScale = v3d;
	}
	
	Vector2 vec1 = new Vector2( 0, 0 );
	Vector2 vec2 = new Vector2( 0, 0 );
	/// <summary>
	/// Each overload measures distance in the x/y plane only, and z is ignored. The shared vec1 and
	/// vec2 fields are overwritten on every call.
	/// </summary>
	public float get_distance(float x1, float y1, float x2, float y2)
	{
		vec1.Set( x1, y1 );
		vec2.Set( x2, y2 );

		return Vector2.Distance( vec1, vec2 );
	}
	
	public float get_distance(Vector3 p1, Vector3 p2)
	{
		vec1.Set( p1.x, p1.y );
		vec2.Set( p2.x, p2.y );
		
		return Vector2.Distance( vec1, vec2 );
	}
	
	public float get_distance(GameObject a, GameObject b)
	{
		vec1.Set( a.transform.position.x, a.transform.position.y );
		vec2.Set( b.transform.position.x, b.transform.position.y );
		
		return Vector2.Distance( vec1, vec2 );
	}
	
	/// <summary>
	/// Price grows by a step that itself grows each level. With base 100, increase 10 and Lv 3, the
	/// loop runs twice: 110 with the step rising to 20, then 130. Lv is capped at maxLv − 1, and Lv
	/// 1 or below returns the base price.
	/// </summary>
	public int get_price(int baseprice, int increase, int Lv, int maxLv)
	{
		if ( Lv >= maxLv )
			Lv = maxLv - 1;
		
		int step = increase;
		int price = baseprice;
		
		for ( int i = 0; i < Lv - 1; ++ i ) // level starting 1
		{
			price += increase;
			increase += step;
		}
		
		return price;
	}
	
	/// <summary>
	/// Every character of token acts as a separator, so ",;" splits on both commas and semicolons.
	/// </summary>
	public string[] split_string(string token, string source)
	{
		return source.Split(token.ToCharArray());
	}
	
	public void init_purchase()
	{
		string _key1 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		
		GoogleIAB.init( _key1 );
	}
		
	// 디자인 해상도와 가변 해상도
	public void SubmitScreenRatio( Camera[] cameras )
	{
	    // Returns early when the device is as wide as the target ratio or wider. A 1024×768 device
	    // gives 0.75 / 0.5998 ≈ 1.25.
	    float minRatio = target_screen_height / (float)target_screen_width;
	    float deviceRatio = (float)Screen.height / (float)Screen.width;
	    
	    if ( deviceRatio < minRatio )
	        return;
	
	    float ratio = deviceRatio / minRatio;
	    
	    foreach ( Camera cam in cameras )
	    {
	        if ( cam == null )
	            continue;
	        
	        // Perspective cameras on the two GUI3D layers get their field of view multiplied by
	        // the ratio. Every other camera has its orthographicSize set to the ratio itself, not
	        // multiplied.
	        if ( cam.gameObject.layer == LayerMask.NameToLayer( "GUI3DBack" ) ||
	             cam.gameObject.layer == LayerMask.NameToLayer( "GUI3DViewport" ) )
	            cam.fieldOfView *= ratio;
	        else
	            cam.orthographicSize = ratio;
	    }
	}

	/// <summary>
	/// Adds to the existing click handlers rather than replacing them; a null object does nothing.
	/// </summary>
	public void AddClickEventListener(GameObject go, UIEventListener.VoidDelegate delegateFunction)
	{
		if ( go != null )
		{
			UIEventListener.Get( go ).onClick += delegateFunction;
		}
	}

	/// <summary>
	/// Saves the texture as PNG under persistentDataPath, named after the URL's last path segment.
	/// Two URLs ending in the same file name overwrite each other, and URLs shorter than 4
	/// characters are ignored.
	/// </summary>
	public void SaveImageToLocal(string imageURL, Texture2D tex)
	{
		if ( imageURL == null || imageURL.Length < 4 )
			return;
		
		string filename = Path.GetFileName( imageURL );
		string filepath = dataPath + "/" + filename;

		byte[] bytes = tex.EncodeToPNG();
	
		File.WriteAllBytes( filepath, bytes );
		bytes = null;
	}
	
	public bool GetImageFromLocal(string imageURL, ref Texture2D tex)
	{
		if ( imageURL == null || imageURL.Length < 4 )
			return false;
		
		if ( imageURL.Contains( @"http://" ) == false && imageURL.Contains( @"https://" ) == false )
			return false;
		
		string filename = Path.GetFileName( imageURL );
		string filepath = dataPath + "/" + filename;

		if ( File.Exists( filepath ) == true )
		{
			byte[] bytes = File.ReadAllBytes( filepath );
			
			if ( bytes != null )
			{
	        	// The 1×1 size is a placeholder size; LoadImage resizes the texture to the PNG's
	        	// dimensions.
	        	tex = new Texture2D( 1, 1, TextureFormat.RGBA32, false );
				tex.LoadImage( bytes );
		    	tex.Apply();

				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// When the network is unreachable the event is dropped and never queued.
	/// </summary>
	public void SendGoogleAnalytics(GAEvent gaEvent)
	{
		if ( Application.internetReachability != NetworkReachability.NotReachable )
		{
			GoogleAnalytics.Instance.Add( gaEvent );
			GoogleAnalytics.Instance.Dispatch();
		}
	}
	
	/// <summary>
	/// Returns where value falls between min and max, without clamping: min 10 and max 20 give 0.5
	/// for 15 and 1.5 for 25. Equal min and max divide by zero.
	/// </summary>
	public float GetRatePer(float min, float max, float value)
	{
		float range = max - min;
		float clipped = value - min;
		
		return clipped / range;
	}
	
	/// <summary>
	/// Reverse of GetRatePer: min 10, max 20 and per 0.5 give 15.
	/// </summary>
	public float GetRateValue(float min, float max, float per)
	{
		float range = max - min;
		float value = range * per;
		
		return value + min;
	}
}

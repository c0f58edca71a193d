/*
 * Runs a hero roster screen with a party of up to four heroes, ten hold slots and a browsable list
 * of roaming heroes for hire, all kept in static members of define. Hiring costs coins and moves
 * the shown roaming hero into the first empty hold slot. Clicking a party member moves it to a
 * hold slot, and clicking a hold slot adds that hero to the party and spawns its army prefab. The
 * fourth party slot stays locked until the player confirms a Yes/No box sent with attribut 100 and
 * pays 2000 coins. Every change is saved with save_information.
 */
using System;
using UnityEngine;

public class UIPanelSelectHero:MonoBehaviour {
	public UIImageButton[] m_home_players;
	public UIImageButton[] m_butslot_home_inven;
	public UISysFontLabel[] m_home_itemname;
	public UISysFontLabel m_home_itemcontents;
	public UISprite m_home_selecticon;
	public UISysFontLabel[] m_home_heropoints;
	public UILabel[] m_home_gold;
	public UISprite[] m_employs;
	public GameObject m_BtnRoamHeroArrowLeft;
	public GameObject m_BtnRoamHeroArrowRight;

    public GameObject m_BtnEmploy;
    
    private GameLobby m_lobby;
    
	/// <summary>
	/// Index into define._roamheros of the hero on show; it is reset to 0 on enable and after each
	/// hire.
	/// </summary>
	private int m_selectplayer = 0;
	// Use this for initialization
	void Awake () {
        m_lobby = GameLobby.GetLobby();

		define.Instance.AddClickEventListener(m_BtnRoamHeroArrowLeft, onClickRoamHeroArrow);
		define.Instance.AddClickEventListener(m_BtnRoamHeroArrowRight, onClickRoamHeroArrow);
          
        define.Instance.AddClickEventListener(m_BtnEmploy, onClickHeroEmploy);  
		
		for (int i = 0; i < m_home_players.Length; i++)
		{
			define.Instance.AddClickEventListener(m_home_players[i].gameObject, onClickSelectHeroCurPlayer);
		}
		for (int i = 0; i < m_butslot_home_inven.Length; i++)
		{
            define.Instance.AddClickEventListener(m_butslot_home_inven[i].gameObject, onClickSelectHeroHoldHero);            
		}        
	}
	// Use this for initialization
	void Start () {
	}

	void OnEnable() {		
		set_shoptext();
		
		m_selectplayer = 0;
		set_herohome_contents(define._roamheros.Count > 0 ? define._roamheros[0] : -1);          
		show_home_invendisplay();
	}
    
	void OnDisable() {     
        // Loops over a fixed ten entries, so m_employs must hold at least ten.
        for ( int i = 0 ; i < 10 ; i++ ) {
            m_employs[i].gameObject.SetActive(false);
        }
	}
	
	private void set_shoptext() {
		// Only the displayed value is clamped; for example 1,200,000 coins shows as 999999 while
		// define._coin stays the same.
		int coin = Mathf.Clamp(define._coin, 0, 999999);
		int catnip = Mathf.Clamp(define._catnip, 0, 9999);
		
		m_home_gold[0].text = "" + coin;
		m_home_gold[1].text = "" + catnip;
		
        m_lobby.set_shoptext();
	}
	private void set_herohome_contents(int heroidx) {
		// -1 means there is no roaming hero, so labels are blanked, the icon is hidden and the
		// stats show zero.
		if ( heroidx == -1 )
		{
			m_home_itemname[0].Text = m_home_itemname[1].Text = " ";
			
			m_home_itemcontents.Text = " ";
			
			m_home_selecticon.alpha = 0f;
			
			m_home_heropoints[0].Text = "0";
			m_home_heropoints[1].Text = "0";
			m_home_heropoints[2].Text = "0";
			
			m_home_gold[2].text = "0";
			for ( int i = 0 ; i < 10 ; i++ ) {
				m_employs[i].gameObject.SetActive(false);
			}
		}else
		{
			// Strings are looked up at fixed offsets from the hero index; hero 5 uses 326 for its
			// name and 341 for its description.
			m_home_itemname[0].Text = m_home_itemname[1].Text = define.Instance.get_string(321 + heroidx);
			
			m_home_itemcontents.Text = define.Instance.get_string(336 + heroidx);
			
			m_home_selecticon.alpha = 1f;
			m_home_selecticon.spriteName = string.Format("charicon{0:00}", heroidx);
			
			m_home_heropoints[0].Text = "" + ArmyData.getchp(heroidx);
			m_home_heropoints[1].Text = "" + ArmyData.getatt(heroidx);
			m_home_heropoints[2].Text = "" + ArmyData.getdef(heroidx);
			
			m_home_gold[2].text = "" + ArmyData.arrays[heroidx].cost;
			for ( int i = 0 ; i < 10 ; i++ ) {
				// Shows only the entry at heroidx - 2, so hero 4 lights entry 2 and heroes 0 and 1
				// light none.
				m_employs[i].gameObject.SetActive(i + 2 == heroidx);
			}
		}
	}
	private void show_home_invendisplay() {
		for ( int i = 0 ; i < 4 ; i++ )
		{
			UISprite thumb = m_home_players[i].GetComponentInChildren<UISprite>();
			
			// Empty party slots are hidden, except slot 3, which shows the lock image while
			// _playercount is 3 or less.
			if ( i >= define._players.Count ) {
				thumb.alpha = 0f;
				if ( i == 3 && define._playercount <= 3 ) {
					thumb.alpha = 1f;
					define.Instance.set_image_NGUIImageButton(m_home_players[i], "headq_hero_lock","headq_hero_lock");
				}
			}else
			{
				thumb.alpha = 1f;
				string spritename = string.Format("charicon{0:00}", define._players[i]);
				define.Instance.set_image_NGUIImageButton(m_home_players[i], spritename, spritename);
			}
		}
		
		for (int i = 0; i < 10; i++) {
			UISprite thumb = m_butslot_home_inven[i].GetComponentInChildren<UISprite>();
			
			// Hold slots store hero index plus one so that 0 means empty; a value of 6 shows
			// charicon05.
			if ( define._holdheros[i] == 0 ) {
				thumb.alpha = 0f;
			}else
			{
				thumb.alpha = 1f;
				string spritename = string.Format("charicon{0:00}", define._holdheros[i] - 1);
				define.Instance.set_image_NGUIImageButton(m_butslot_home_inven[i], spritename, spritename);
			}
		}
	}
    void ShowMessageNotEnougCoin() {
		UIPanelMessagebox.ShowMessagebox(m_lobby.m_cameras[0].transform, define.Instance.get_string(628));
    }
    public void ResponseMessagebox(bool isYes) {
        // Only a Yes to the unlock question, sent with attribut 100, is handled; a No changes
        // nothing.
        if ( UIPanelMessagebox._attribut == 100 && isYes ) {
			if ( define._coin < 2000 ) { 
        		// Opens the not-enough-coin box a tenth of a second later instead of during this
        		// callback.
        		Invoke("ShowMessageNotEnougCoin", 0.1f);
				return;
			}
            m_lobby.play_wave(LobbySndType.UISound6);
			define._coin -= 2000;
			// Setting 4 unlocks the fourth party slot.
			define._playercount = 4;
			
			show_home_invendisplay();    
			set_shoptext();
			define.Instance.save_information();            
        }
    }
    void onClickHeroEmployMessage() {
        onClickHeroEmploy(m_BtnEmploy);        
    }
	private void onClickHeroEmploy(GameObject go)
	{
		// Guards against an index beyond the list, which is empty when no roaming heroes are left.
		if (m_selectplayer < define._roamheros.Count)
		{
			aArmy ar = ArmyData.arrays[define._roamheros[m_selectplayer]];
			
			int freeslot = -1;
			for (int i = 0; i < 10; i++) {
				if (define._holdheros[i] == 0) {
					freeslot = i;
					break;
				}
			}
			
			// Does nothing, with no message, when coins are short or all ten hold slots are full.
			if (ar.cost <= define._coin && freeslot >= 0)
			{
				define._coin -= ar.cost;
				
				// Stores idx + 1 to keep 0 as the empty marker.
				define._holdheros[freeslot] = ar.idx + 1;
				define._roamheros.RemoveAt(m_selectplayer);
				m_selectplayer = 0;
				
				set_shoptext();
				
				set_herohome_contents(define._roamheros.Count > 0 ? define._roamheros[0] : -1);          
				show_home_invendisplay();
				
				define.Instance.save_information();
                m_lobby.play_wave(LobbySndType.UISound5);
			}
		}
	}
		
	public void onClickRoamHeroArrow(GameObject go) 
	{
		if (define._roamheros.Count == 0)
			return;
        // Both arrows share this handler, and the index wraps; with 3 heroes, Left from 0 goes to
        // 2.
        int which = (go == m_BtnRoamHeroArrowLeft) ? 0 : 1;
		m_lobby.play_wave(LobbySndType.UISound0);
		
		if (which == 0)
		{
			if (--m_selectplayer < 0)
				m_selectplayer = define._roamheros.Count - 1;
		}else
		{
			if (++m_selectplayer >= define._roamheros.Count)
				m_selectplayer = 0;
		}
		

		int heroidx = (m_selectplayer < define._roamheros.Count) ? define._roamheros[m_selectplayer] : -1;
		
		set_herohome_contents(heroidx);

	}
	
	private void onClickSelectHeroCurPlayer(GameObject go)
	{
		m_lobby.play_wave(LobbySndType.UISound1);
		
		for (int i = 0; i < m_home_players.Length; i++)
		{
			if (go == m_home_players[i].gameObject)
			{
				// Clicking the locked fourth slot asks whether to unlock it.
				if ( define._playercount <= 3 && i == 3 ) {
					UIPanelMessagebox.ShowMessagebox( m_lobby.m_cameras[0].transform, define.Instance.get_string(627)
                        , UIPanelMessagebox.Type.YesNo
                        , gameObject
                        , 100);
                    return;
				}

				// The party always keeps at least one member; if all ten hold slots are full, the
				// click does nothing.
				if (i < define._players.Count && define._players.Count > 1)
				{
					for (int j = 0; j < 10; j++)
					{
						if (define._holdheros[j] == 0) {
							define._holdheros[j] = define._players[i] + 1;
							define._players.RemoveAt(i);
							show_home_invendisplay();
							
							define.Instance.save_information();
							break;
						}
					}
				}
				break;
			}
		}
	}

	
	private void onClickSelectHeroHoldHero(GameObject go)
	{
		m_lobby.play_wave(LobbySndType.UISound0);
		
		for (int i = 0; i < m_butslot_home_inven.Length; i++)
		{
            if (go == m_butslot_home_inven[i].gameObject) {
				// With three party members and the fourth slot locked, any hold-slot click asks to
				// unlock instead of adding.
				if ( define._players.Count == 3 && define._playercount <= 3 ) {
					UIPanelMessagebox.ShowMessagebox( m_lobby.m_cameras[0].transform, define.Instance.get_string(627)
                        , UIPanelMessagebox.Type.YesNo
                        , gameObject
                        , 100);
                    return;
				}
				if (define._holdheros[i] > 0 && define._players.Count < define._playercount)
				{
					// The new hero's party position is used as its index in both _players and
					// m_players.
					int newplayer = define._players.Count;
					
					define._players.Add(define._holdheros[i] - 1);
					define._holdheros[i] = 0;
					
                    // The prefab is named by the zero-padded hero index, so hero 5 loads
                    // prefabs/army05; it starts inactive and persists across scene loads.
                    define.Instance.m_players[newplayer] = Instantiate(Resources.Load(string.Format("prefabs/army{0:00}", define._players[newplayer]))) as GameObject;
					
                    define.Instance.m_players[newplayer].SetActive(false);
					DontDestroyOnLoad(define.Instance.m_players[newplayer]);
					
                    GPlayer gp = define.Instance.m_players[newplayer].GetComponent<GPlayer>();
					gp.m_disable_changeequip = false;
					gp.create_army(newplayer, Vector3.zero);
					show_home_invendisplay();
						
					define.Instance.save_information();
					
				}
				break;
			}
		}
	}
}

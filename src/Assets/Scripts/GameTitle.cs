/*
 * Drives the title screen. Awake loads saved options and Start sets up the toggle buttons. Update
 * cycles three sign sprites once per second and plays a random clip every ten seconds.
 * OnClickButtonUp routes button names to handlers that toggle audio, open the option, reset and
 * more-game panels, or fade to the next scene. The quit prompt passes code 201, which comes back
 * through ResponseMessagebox.
 */
using UnityEngine;

using Prime31;

public class GameTitle : GameBasic
{
	private static GameTitle		m_instance			= null;
	public  AudioSource 			m_bgm;
	public  AudioClip[]		 		m_snd;
	public  UIImageButton[]			m_butSnd;			// 0 : music, 1 : sound
	public	UIImageButton			m_butOption;
	
	public	SmoothMoves.BoneAnimation m_anim;
	public	UISprite[]				  m_signclr;
	
	public	Camera[]				m_cameras;
	
	//	loading
	public  GameObject			 	m_Loading;
	public	GameObject				m_BtnMoreGame;
	
	// option panel
	public	GameObject				m_objOption;
	public	UISysFontLabel			m_strVersion;
	
	private float					m_timer_signclr = 0.0f;
	private int						m_count_signclr = 0;
	private float					m_timer_catcry	= 0.0f;
	
	private GameObject				m_panelReset;
	
	public	static GameTitle		GetTitle() { return m_instance; }
	/// <summary>
	/// GetTitle returns null until this runs. The one-time initialize is guarded by
	/// define._appstarted, but options and information are read again on every load of this scene.
	/// </summary>
	void Awake()
	{		
		m_instance = this;
		
		// default
		if(!define._appstarted)
		{
			define.Instance.initialize();
		}
		
		// read option
		define.Instance.read_option();
		define.Instance.read_information();
		
		define.Instance.AddClickEventListener(m_BtnMoreGame, onClickMoreGame);
		
		m_strVersion.Text = string.Format("Ver {0}", "1.20");
	}
	void Start () 
	{	
		define.Instance.PlayBGM(m_bgm);
		
		// These buttons reflect flags loaded by read_option in Awake, so Awake must have run
		// first.
		define.Instance.set_NGUIToggleButton(m_butSnd[0], define._enablemusic, "title_bgm00", "title_bgm01");
		define.Instance.set_NGUIToggleButton(m_butSnd[1], define._enablesound, "title_sound00", "title_sound01");
		
		// Only sign 0 stays active, which matches m_count_signclr starting at 0.
		m_signclr[1].gameObject.SetActive(false);
		m_signclr[2].gameObject.SetActive(false);
		
		define.Instance.SubmitScreenRatio(m_cameras);
		
		// The more-game button is shown only if a network is reachable at start. It is not
		// rechecked later.
		m_BtnMoreGame.SetActive((Application.internetReachability != NetworkReachability.NotReachable));		
	}
#region PopUp
	public override void ResponseMessagebox(bool isYes)
	{
		// 201 is the code the quit prompt in Update passes. Answers with any other code are
		// ignored here.
		if(UIPanelMessagebox._attribut == 201 && isYes)
		{
			Application.Quit();
		}
	}		
#endregion
	void Update () 
	{
		if(Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.Escape))
		{
			UIPanelMessagebox.ShowMessagebox(m_cameras[0].transform, "Are you sure quit?", UIPanelMessagebox.Type.YesNo, this.gameObject, 201);	
			
			// The sign and clip timers do not advance on the frame the prompt opens.
			return;
		}
		
		m_timer_signclr += Time.deltaTime;
		if(m_timer_signclr > 1.0f)
		{
			m_timer_signclr = 0.0f;
			// The counter runs 0, 1, 2, 0. For example, after the third second it wraps from 2 to
			// 0 and only m_signclr[0] is shown.
			if(++m_count_signclr >= 3)
				m_count_signclr = 0;
			
			for(int i=0; i<3; i++)
			{
				m_signclr[i].gameObject.SetActive(i == m_count_signclr);
			}
		}
		
		m_timer_catcry += Time.deltaTime;
		if(m_timer_catcry > 10.0f)
		{
			m_timer_catcry = 0.0f;
			// The integer Random.Range excludes its upper bound, so this picks m_snd[3] through
			// m_snd[8].
			define.Instance.PlayWave(audio, m_snd[3+Random.Range(0, 6)]);
		}
	}
	public	void playSound(int index)
	{
		// An index at or past the array length plays nothing.
		if(index < m_snd.Length)
			define.Instance.PlayWave(audio, m_snd[index]);
	}
#region EventProcess
	
	void	onClickGoBattle()
	{
		define.Instance.PlayWave(audio, m_snd[9]);
		
		AutoFade.Instance.start_loading();
		
		// A positive _prologue goes to the lobby. Zero or below goes to the tutorial.
		if(define._prologue > 0)
		{
			AutoFade.LoadLevel ("GameLobby", 1.5f, 1.5f, Color.black);
		}
		else
		{
			AutoFade.LoadLevel ("GameTutorial", 1.5f, 1.5f, Color.black);
		}
	}
	
	void	onClickSound(int type)
	{
		define.Instance.PlayWave(audio, m_snd[0]);
		
		if(type == 0)
		{
			define._enablemusic = !define._enablemusic;
			define.Instance.set_NGUIToggleButton(m_butSnd[0], define._enablemusic, "title_bgm00", "title_bgm01");
			
			// Pause rather than Stop lets Play resume the track. If m_bgm is null, the flag still
			// flips and is saved.
			if(m_bgm != null)
			{
				if(define._enablemusic)
				{
					m_bgm.Play();
				}
				else
				{
					m_bgm.Pause();
				}
			}
			
			define.Instance.save_option();
		}
		else if(type == 1)
		{
			define._enablesound = !define._enablesound;
			define.Instance.set_NGUIToggleButton(m_butSnd[1], define._enablesound, "title_sound00", "title_sound01");
			define.Instance.save_option();
		}
		else if(type == 2)
		{
			// hide option panel
			m_objOption.SetActive(false);			
			
			// The reset panel is loaded from Resources once and kept. Later presses only show it
			// again, parented to the first camera at unit scale and the origin.
			if(m_panelReset == null)
			{
				m_panelReset = GameObject.Instantiate(Resources.Load("panel/PanelReset")) as GameObject;
				m_panelReset.transform.parent = m_cameras[0].transform;
				m_panelReset.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				m_panelReset.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			}
			
			m_panelReset.SetActive(true);
			// The animation stays hidden while the reset panel is up and is restored in
			// onClickResetConfirm.
			m_anim.gameObject.SetActive(false);
		}
	}
	
	void	onClickOption()
	{
		define.Instance.PlayWave(audio, m_snd[0]);
		
		// show option panel
		m_objOption.SetActive(true);
	}
	
	void	onClickLinkApp(int type)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable) 
		{
			UIPanelMessagebox.ShowMessagebox(m_cameras[0].transform, "Connect Failed.\nPlease, Check network.");
			return;
		}
		
		if(type == 0)	// steel alice
		{
			define.Instance.ConnectReviewPage_Android ("com.example.bloodygirl");
		}
		else			// eternity hero			
		{
			define.Instance.ConnectReviewPage_Android ("com.example.eternityhero");
		}
	}
	
	void	onClickResetConfirm(int type)
	{
		if(type == 1)			// okay
		{
			// The shop update list is cleared before reset_information runs.
			UIPanelShop._Update_shoplist.Clear();
			define.Instance.PlayWave(audio, m_snd[2]);
			define.Instance.reset_information();
		}
		else
		{
			define.Instance.PlayWave(audio, m_snd[0]);
		}
		
		// This hides the panel that onClickSound(2) created.
		m_panelReset.SetActive(false);
		m_anim.gameObject.SetActive(true);
	}
	
	void	onClickOptionBack()
	{
		define.Instance.PlayWave(audio, m_snd[0]);
		
		// hide option panel
		m_objOption.SetActive(false);
	}
#endregion
	
	/// <summary>
	/// These overrides do nothing on the title screen.
	/// </summary>
	public override void play_wave(int idx)
	{
	}
	
	public override void GUIGameEndMode_Destory()
	{
	}

	public override void did_fade_end()
	{
	}

	/// <summary>
	/// Button names that match no branch do nothing. butReset goes through onClickSound with type
	/// 2.
	/// </summary>
	void	OnClickButtonUp(string type)
	{
		if(type == "butGoBattle")
		{
			onClickGoBattle();
		}
		else if(type == "butMusic")
		{
			onClickSound(0);
		}
		else if(type == "butSound")
		{
			onClickSound(1);
		}
		else if(type == "butReset")
		{
			onClickSound(2);
		}
		else if(type == "butOption")
		{
			onClickOption();
		}
		else if(type == "butResetOK")
		{
			onClickResetConfirm(1);
		}
		else if(type == "butResetNO")
		{
			onClickResetConfirm(0);
		}
		else if(type == "butOptionCancel")
		{
			onClickOptionBack();
		}
		else if(type == "butLinkAlice")
		{
			onClickLinkApp(0);
		}
		else if(type == "butLinkEternity")
		{
			onClickLinkApp(1);
		}
	}
	
	void	OnClickButtonDown(string type)
	{
	}
	void	OnActivate(UICheckbox check)
	{
	}
	
	void	onClickMoreGame(GameObject go)
	{
		playSound(0);
		
		// A new panel is created on every click, unlike the reset panel, which is reused.
		GameObject dialog = GameObject.Instantiate(Resources.Load("panel/PanelMoreGame")) as GameObject;
		dialog.transform.parent = m_cameras[0].transform;
		dialog.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		dialog.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		dialog.SetActive(true);
	}
}

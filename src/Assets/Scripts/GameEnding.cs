/*
 * Plays the ending scene: Awake loads saved options and progress, Start starts the music, and
 * Update waits out a timer, marks the game cleared, saves, and fades to GameTitle. At the switch,
 * m_step becomes 2, which neither branch handles, so the save and the load run once.
 */
using UnityEngine;

public class GameEnding : GameBasic {
	public UIPanel	m_panel;
	public AudioSource m_bgm;
	public UISprite m_blackscreen;
	public UISysFontLabel m_strhard;
	public AudioClip[] m_snds;

	float m_timer_ending;
	int m_step;		//0:시간지연 1:화면어두워지기

	void Awake() {
		// initialize runs only when define._appstarted is false.
		if(!define._appstarted) define.Instance.initialize();

		define.Instance.read_option();
		define.Instance.read_information();
	}

	void Start () {
		define.Instance.PlayBGM(m_bgm);
	}
	
	void Update () {
		if(m_step==0) {
			m_timer_ending+=Time.deltaTime;
			if(m_timer_ending>10) {
				m_timer_ending=0;

				define._iscleared=1;
				define.Instance.save_information();
				m_step=2;
				AutoFade.LoadLevel("GameTitle",1.5f,1.5f,Color.black);
			}
		} else if(m_step==1) {
			// The black screen reaches full alpha after about 3.3 s (1/0.3); the label and sound
			// start on the first full frame, and the title loads 4 s later.
			m_blackscreen.alpha+=Time.deltaTime*0.3f;
			if(m_blackscreen.alpha>=1) {
				m_blackscreen.alpha=1;
				if(!m_strhard.gameObject.activeSelf) {
					define.Instance.PlayWave(GetComponent<AudioSource>(),m_snds[0]);
					m_strhard.gameObject.SetActive(true);
				}
				m_timer_ending+=Time.deltaTime;
				if(m_timer_ending>4) {
					define._iscleared=1;
					define.Instance.save_information();
					m_step=2;
					AutoFade.LoadLevel("GameTitle",1.5f,1.5f,Color.black);
				}
			}
		}
		
	}

	public override void GUIGameEndMode_Destory () {
	}
	public override void did_fade_end () {
	}

	void OnClickButtonUp(string type) {
	}
	
	void OnClickButtonDown(string type) {
	}
	void OnActivate(UICheckbox check) {
	}
}

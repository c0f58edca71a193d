/*
 * Runs the logo scene, a timed state machine that sets up shared settings, asks a server which ad
 * types to enable, then fades to the title scene. Awake and Start prepare settings, the stored ID,
 * analytics and the ad object. Update counts time; at 0.1 seconds in state 0 it starts the server
 * check. The sound and state 1 follow at once when offline, or from the callback after the reply.
 * Three seconds into state 1 it loads "GameTitle", and state 2 ends all further action.
 */
using UnityEngine;
using System.Collections;

public class GameLogo : GameBasic {
    public  AudioClip[]     m_snd;
    public UIPanel          m_panel;
    public Camera[]         m_cameras;
    public GameObject       m_objAdmob;
    /// <summary>
    /// Seconds counted by Update; the callback resets it to 0 so the three-second wait starts from
    /// the reply.
    /// </summary>
    private float           m_timer;
    private GameObject      m_logo;
    /// <summary>
    /// 0 is waiting for the check, 1 is showing the logo, and 2 is loading the title.
    /// </summary>
    private int             m_state;
    private bool            m_started;

    private void OnApplicationFocus(bool focus) {
        if(focus) {
        }
    }
    private void Awake() {
        define.Instance.init_purchase();
        define.Instance.initialize();
        define.Instance.read_option();
        define.Instance.read_information();

        // 접속 ID
        if(!PlayerPrefs.HasKey("GAMEID")) {
            // Runs only on first launch, so the stored ID stays the same later.
            string key = PnixCommon.PushEncryptor.Encrypt(SystemInfo.deviceUniqueIdentifier);
            PlayerPrefs.SetString("GAMEID", key); 
        }
    }
    private void Start() {
        UIPanelShop._Update_shoplist.Clear();
        define.Instance.SubmitScreenRatio(m_cameras);
        define.Instance.SendGoogleAnalytics(new GAEvent("GAME_ACTION", "GameLogo"));
        m_objAdmob.SetActive(true);
    }
    private void Update() {
        // Keeping the old value lets each step fire once, when the timer crosses its threshold.
        float timer = m_timer;
        m_timer += Time.smoothDeltaTime;
        if(m_state == 0) {
            if(timer < 0.1f && m_timer >= 0.1f) {
                if(!CheckResourceSign()) {
                    m_state = 1;
                    define.Instance.PlayWave(audio, m_snd[0]);
                }
            }
        }
        else if(m_state == 1) {
            // When offline the timer is not reset, so the load comes about 2.9 seconds after the
            // sound.
            if(timer < 3.0f && m_timer >= 3.0f) {
                m_state = 2;
                AutoFade.LoadLevel("GameTitle", 1.5f, 1.5f, Color.black);
            }
        }
    }
    /// <summary>
    /// 서버에 접속해서 배너 및 영상 광고 사용 여부 값을 확인한다.
    /// </summary>
    /// <returns>The sign.</returns>
    bool    CheckResourceSign()
    {
        // 인터넷 연결이 되지 않았으면 체크도 하지 않는다.
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            return  false;
        }

        WWWForm _WWWForm    = new WWWForm(); 
        _WWWForm.AddField("deviceType", (int)define._OSType);
        // 2014.06.10: 추가 데이터
        _WWWForm.AddField("gameName", "WildCats");
        _WWWForm.AddField("buildNo", 120);
        WWW www = new WWW("http://www.games-server.example/moregame/ResourceCheck.php", _WWWForm); 
        // State stays 0 until the callback, and Update does nothing meanwhile.
        StartCoroutine(ResourceCheckCallback(www));
        return  true;
    }
    /// <returns>The check callback.</returns>
    /// <param name="www">Www.</param>
    IEnumerator ResourceCheckCallback(WWW www)
    {
        yield return www;
        define.Instance.PlayWave(audio, m_snd[0]);

        string      strJson = AESEncryption.AES_decrypt(www.text);
        // If the request failed or has no result key, the ad flags keep their current values.
        if(www.error == null && strJson.Contains("result")) {
            SimpleJSON.JSONNode _Node = SimpleJSON.JSON.Parse(strJson);
            define._isEnableBanner   = System.Convert.ToBoolean((string)_Node["banner"]);
            define._isEnableVideo    = System.Convert.ToBoolean((string)_Node["video"]);
            m_objAdmob.SendMessage("initializeAdMob");

            m_state         = 1;
            m_timer         = 0;
        }
        else {
            m_state         = 1;
            m_timer         = 0;
        }
    }
    public override void play_wave(int idx) {
    }
    public override void GUIGameEndMode_Destory() {
    }
    // implementation .............................................................
    public override void did_fade_end() {
    }
}

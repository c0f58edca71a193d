/*
 * Shows one popup at a time, built from a resource prefab under the given parent; a static field
 * tracks the current box so that a new call replaces it. A Message box closes itself after three
 * seconds or when the panel is clicked. A Yes/No box sends ResponseMessagebox with the answer to
 * the hook object, or to the object tagged GameState when there is no hook, and then destroys
 * itself. The attribut value is stored in a static field so the receiver can tell which question
 * was answered.
 */
using System;
using UnityEngine;

public class UIPanelMessagebox:MonoBehaviour {
	public enum Type {
		Message, YesNo
	}

	public UISysFontLabel m_strMessage;
    public GameObject m_BtnYes;
    public GameObject m_BtnNo;
    static UIPanelMessagebox m_instance; 
    GameObject m_hookObject;
    Type m_type;
    public static int _attribut;
    float m_timer_alert;
    
	void Awake() {
        m_instance = this;
        
        define.Instance.AddClickEventListener(m_BtnYes, onClickYes);
        define.Instance.AddClickEventListener(m_BtnNo, onClickNo);
        define.Instance.AddClickEventListener(gameObject, onClickExit);
    }
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Clears the static reference only if it still points to this box, so a newer box registered
	/// by ShowMessagebox is kept.
	/// </summary>
	void OnDisable() {
		if ( m_instance == this )
			m_instance = null;
	}
	// Update is called once per frame
	void Update () {
		if ( m_type == Type.Message ) {
			m_timer_alert += Time.deltaTime;
			
			// Only Message boxes count time; a Yes/No box never times out.
			if ( m_timer_alert > 3f ) {
				onClickExit(gameObject);
				m_timer_alert = 0f;
			}
		}
	}
    
    public static void ShowMessagebox(Transform parent, string msg) {
        ShowMessagebox(parent, msg, Type.Message, null, 0);
    }
    
    public static void ShowMessagebox(Transform parent, string msg, Type type, GameObject hook, int attribut) {
        if ( m_instance != null ) {
            // Destroy takes effect at the end of the frame, so the old label can still be read;
            // asking for the same text again only removes the box and shows nothing new.
            Destroy(m_instance.gameObject);
            if ( m_instance.m_strMessage.Text == msg )
                return;
        }    
        
        GameObject obj = Instantiate(Resources.Load("panel/PanelMessagebox")) as GameObject;
        obj.transform.parent = parent;
        obj.transform.localScale = new Vector3(1,1,1);
        obj.transform.localPosition = new Vector3(0,0,0);
        obj.SetActive(true);
        m_instance = obj.GetComponent<UIPanelMessagebox>();
        m_instance.SetMessagge(msg, attribut, type, hook);
    }
    public void SetMessagge(string msg, int attribut, Type type, GameObject hook) {
        _attribut = attribut;
        m_strMessage.Text = msg;    
        m_type = type;
        m_hookObject = hook;

        m_BtnYes.SetActive(type == Type.YesNo);
        m_BtnNo.SetActive(type == Type.YesNo);
    }
    void onClickYes(GameObject go) {
        if ( m_hookObject != null )
            m_hookObject.SendMessage("ResponseMessagebox", true);
        else {
            GameObject gamestate = GameObject.FindWithTag("GameState");
            gamestate.SendMessage("ResponseMessagebox", true);
        }
        Destroy(gameObject);
    }
    void onClickNo(GameObject go) {
        if ( m_hookObject != null )
            m_hookObject.SendMessage("ResponseMessagebox", false);
        else {
            GameObject gamestate = GameObject.FindWithTag("GameState");
            gamestate.SendMessage("ResponseMessagebox", false);
        }
        Destroy(gameObject);
    }
    void onClickExit(GameObject go) {
		// A Yes/No box ignores clicks on the panel and waits for a button.
		if ( m_type != Type.Message )
            return;
        Destroy(gameObject);        
    }
}

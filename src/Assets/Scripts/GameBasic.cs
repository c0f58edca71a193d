using UnityEngine;

public abstract class GameBasic : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	public virtual void play_wave(int idx){}
	public virtual void run_skillanim(GPlayer plr,int indexskill){}
	public virtual int get_mobindex(){return 0;}
	public virtual GameObject create_enemy(int kind,bool sametime=false){return null;}
	public virtual void set_mobregen_clear(){}
	public virtual void set_die_hero(GameObject ob){}			//죽은 놈을 start()에서 Instantiate 하기위해서 경험치를 주기전엔 전달 메쏘드를 호출할것.
	public virtual void set_camera_shake(int type){}
	public virtual void return_landscapecolor(){}
	public virtual RegenData get_regendata(){return null;}
	public abstract void GUIGameEndMode_Destory ();
	public abstract void did_fade_end ();

	public virtual void UnityAdsVideoCompleted (string rewardItemKey, bool skipped) {}
	public virtual void ResponseMessagebox (bool isYes) {}

	public virtual void failed_purchase(string message) {}
	public virtual void success_purchase(bool isSuccess, string productID) {}
}

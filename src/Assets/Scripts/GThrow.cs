/*
 * Moves a pooled thrown object toward one target and applies its hit effects. set_target must run
 * first: it resets the assailant, source and identifier, aims a unit velocity, lifts the start
 * point, and picks the motion kind from this object's tag; the other setters run after it. Update
 * moves arrows and poison shots in a straight line and resolves them on arrival, or flies a bomb
 * along two Bezier arcs and explodes it after a fuse. When m_livetimer reaches zero the object is
 * deactivated, not destroyed.
 */
using UnityEngine;
using System;

public class GThrow : MonoBehaviour {
	/// <summary>
	/// Multiplies the normalized velocity, so straight shots travel 1300 units per second, about
	/// 21.7 per frame at 60 fps.
	/// </summary>
	const float		m_movespeed=1300f;
	public	enum MKind {Arrow,Bomb,PosionZone};
	public enum TIdentifier{None,FireBomb};
	private int		m_targetIdnr;
	/// <summary>
	/// -1 means no attacker; set_target resets it, so set_assailant must be called after
	/// set_target.
	/// </summary>
	int 			m_assailant;
	int				m_atk;
	/// <summary>
	/// Bomb arc phase: 0 during the throw arc, then 1 or more during the landing hop.
	/// </summary>
	private int		m_bogantype;
	/// <summary>
	/// Seconds until the object deactivates; impacts set it to 0 so the object disappears in the
	/// same frame.
	/// </summary>
	float			m_livetimer;
	private float	m_explo_time;
	private Vector3	m_target;
	private Vector3	m_velocity;
	private string	m_targetTag;
	private MKind	m_kind;
	private Vector2	m_position1;
	private Vector2	m_position2;
	private Vector2	m_position3;
	private Vector2	m_position4;
	private Vector2	m_position5;
	/// <summary>
	/// Bezier parameter of the current arc, clamped to the range 0 to 1.
	/// </summary>
	private float	m_delta;
	GameObject		m_runs;
	private GameObject	m_shadow;
	private	bool	m_object_skill=false;					//원격스킬시전에 의하여 발사된 비사체

	public GClient m_source;
	public TIdentifier m_identifier=TIdentifier.None;

	// Use this for initialization
	void Awake () {
		m_runs=GameObject.FindWithTag("GameState");
	}

	void Start () {
	}
	void OnDestroy() {
		m_source = null;
	}

	/// <summary>
	/// Makes an Army-tagged victim with no current target turn on the attacker; skipped for shields
	/// and when no attacker id is set.
	/// </summary>
	void set_null_target(GClient tg) {
		if(m_assailant>=0 && tg.m_atype!= GClient.AType.Shield)
			if(tg.tag=="Army") {
				GClient assailant=GClient.find_enemy(m_assailant);
				if(assailant!=null) {
					if(tg.m_target==null) {
						tg.set_target(assailant.gameObject);
					}
				}
			}
	}

	/// <summary>
	/// Looks up the attacker on the side opposite the target: if the target is tagged Army, the
	/// search runs among Mob, otherwise among Army. Returns null when m_assailant is negative or no
	/// id matches.
	/// </summary>
	GClient find_assailant() {
		GClient result=null;
		
		if(m_assailant>=0) {
			GameObject[] objects=GameObject.FindGameObjectsWithTag(m_targetTag=="Army" ? "Mob" : "Army");
			foreach (GameObject obj in objects) {
				GClient clnt = obj.GetComponent<GClient>();
				if(clnt.m_idnr==m_assailant) {
					result=clnt;
					break;
				}
			}
		}
		return result;
	}
	
	// Update is called once per frame
	void Update () {
		// Skips frames with zero delta, so a paused game freezes movement and timers.
		if(Time.deltaTime==0)
			return;
		
		Vector3 	pos=transform.position;
		GameObject[] targets;

		// Distance before this frame's move, compared below to detect overshoot.
		Vector3 difference=m_target-transform.position;
		if(MKind.Arrow==m_kind) {
			pos.x+=m_velocity.x*Time.deltaTime*m_movespeed;
			pos.y+=m_velocity.y*Time.deltaTime*m_movespeed;
			transform.position=pos;

			Vector3 newdiff=m_target-pos;
			// A shot arrives when it is within 90 units or when a step moved it farther away,
			// which catches a long frame that skips past the target. A zero heading from
			// set_target leaves the shot in place, but its distance is then 0, so it resolves at
			// once.
			if(newdiff.magnitude<=90 || difference.magnitude<newdiff.magnitude) {
				m_livetimer=0;
				if(m_object_skill) GameRuns.m_timer_skillrunning=0.05f;
				float time=3;
				string eft="prefabs/attackeft04";
				targets=GameObject.FindGameObjectsWithTag(m_targetTag);
				foreach (GameObject obj in targets) {
					GClient clnt = obj.GetComponent<GClient>();
					// Only the object whose id was stored in set_target is hurt; if it is gone,
					// nothing is hit, yet the shot still vanishes because m_livetimer is already
					// 0.
					if(m_targetIdnr==clnt.m_idnr) {
						float efttime=30;
						// A knife against a player with AmbidexterityWeapon breaks out before
						// damage, so it does nothing.
						if(name.Contains("knife") && clnt.tag=="Army") {
							GPlayer pl=(GPlayer)clnt;
							if(pl.find_passiveskill(apxDefine.Passive.AmbidexterityWeapon))
								break;
						} else if(name.Contains("darkfire") && clnt.m_side== GClient.Side.Army) {
							GPlayer player=(GPlayer)clnt;
							if(player.find_passiveskill(apxDefine.Passive.OrcishTrait))
                                m_atk/=2;
						}
						// Damage lands before the name checks, so an ice shot that breaks out
						// below still deals it.
						clnt.set_damage(find_assailant(),m_atk);
						set_null_target(clnt);
						// Order matters: names containing firebomb01 or darkfire would also match
						// the plain fire test below.
						if(name.Contains("firebomb01") ||name.Contains("arrow02")) {
							eft="prefabs/firebombef";
							efttime=40;
							if(m_identifier==TIdentifier.FireBomb) {
								GPlayer player=(GPlayer)find_assailant();
								if(player!=null && player.find_passiveskill(apxDefine.Passive.Dragonlover)) {
									clnt.addFlag(GObject.EF_FIRE_DBUFF);
								}
							}
							clnt.addFlag(GObject.EF_BLOW);
							// Knocks the victim along the shot's horizontal heading.
							clnt.set_blow_velocity(m_velocity.x,0,2f,0.8f);
							m_runs.SendMessage("play_wave",6,SendMessageOptions.DontRequireReceiver);
						} else if(name.Contains("darkfire")) {
							eft="prefabs/darkfireattEft";
						} else if(name.Contains("fire")) {
							eft="prefabs/attackeft03";
						} else if(name.Contains("ice")) {
							// These victims still take damage but get no freeze and no hit effect.
							if((clnt.m_state>=GClient.State.Died)
							   || (clnt.m_side==GClient.Side.Enemy && clnt.m_kind>=20)
							   || (clnt.m_side==GClient.Side.Enemy && clnt.m_kind== 17 && clnt.m_aimode==0)
							) break;
							GClient assailant=find_assailant();
							if(assailant!=null && assailant.tag=="Army") {
								GPlayer player=(GPlayer)assailant;
								if(player.find_passiveskill(apxDefine.Passive.Intelligence) ) {
									// The freeze lasts 3 seconds, or 6 with Intelligence.
									time+=3;
								}
							}
							clnt.m_statustime=time;
							clnt.addFlag(GObject.EF_FREEZE);
							eft="prefabs/icefreeze";
							efttime=0;
						} else if(name.Contains("arrow01")) {
							clnt.addFlag(GObject.EF_PALSY);
							eft="prefabs/pusionef";
							m_runs.SendMessage("play_wave",19,SendMessageOptions.DontRequireReceiver);
						}
						OnceAnimation oa=GameRuns.create_body_effect(obj,eft,0,efttime,-0.01f);
						// The ice effect lasts as long as the freeze and is tied to the source; if
						// the source has no hit points left, the effect is hidden instead.
						if(name.Contains("ice") && m_source!=null) {
							if(m_source.m_chp>0) {
								m_runs.SendMessage("play_wave",13,SendMessageOptions.DontRequireReceiver);
								oa.set_lifetime(time);
								if(m_source!=null)
									oa.set_source(m_source);
							} else {
								oa.gameObject.SetActive(false);
							}
						}
						break;
					}
				}
			}
		} else if(m_kind==MKind.PosionZone) {
			pos.x+=m_velocity.x*Time.deltaTime*m_movespeed;
			pos.y+=m_velocity.y*Time.deltaTime*m_movespeed;
			transform.position=pos;
			
			Vector3 newdiff=m_target-pos;
			if(newdiff.magnitude<=90 || difference.magnitude<newdiff.magnitude) {
				m_livetimer=0;
				m_runs.SendMessage("play_wave",7,SendMessageOptions.DontRequireReceiver);
				string eft="prefabs/poisonzone";
				if(name.Contains("fire")) {
					eft="prefabs/firezone";
				}
				// The zone appears at the aimed point, not where the shot stopped, and damages
				// Army; the last argument rises from 0.1 to 0.15 when define._hard is nonzero.
				GDamageZone dz=GameRuns.find_charobj(eft).GetComponent<GDamageZone>();
				if(dz!=null) {
					define.Instance.setPosition(dz.transform,m_target.x,m_target.y,27f);
					dz.initialize(130,50,"Army",define._hard==0 ? 0.1f : 0.15f);
				}
			}
		} else if(m_kind==MKind.Bomb) {
			// The throw arc takes about 0.71 s (1/1.4) and the landing hop about 0.37 s (1/2.7).
			m_delta+=Time.deltaTime* (m_bogantype==0 ? 1.4f : 2.7f);
			if(m_delta>=1) {
				m_delta=1;
				// Post-increment: only the first finish switches arcs, resets delta, shows the
				// shadow and sets the fuse to 2.2 s if none was set. Later frames only raise
				// m_bogantype while delta stays at 1, which keeps the bomb at m_position5.
				if(m_bogantype++==0) {
					m_bogantype=1;
					m_delta=0;
					if(m_explo_time<=0) m_explo_time=2.2f;
					m_shadow.gameObject.SetActive(true);
				}
			}
			Vector2 pval;
			if(m_bogantype==0)
				pval=define.Instance.GetBezierCurv2D(m_position1,m_position2,m_position3,0,1f,m_delta);
			else
				pval=define.Instance.GetBezierCurv2D(m_position3,m_position4,m_position5,0,1f,m_delta);
			pos.x=pval.x;
			pos.y=pval.y;
			pos.z=m_target.z;
			transform.position=pos;
	
			if(m_delta>=1 && m_bogantype>=1) {
				// The fuse stops counting while GameRuns.m_timer_skillrunning is nonzero.
				if(GameRuns.m_timer_skillrunning==0) {
					m_explo_time-=Time.deltaTime;
					if(m_explo_time<=0)	{
						m_explo_time=0;
					}
				}
				if(m_explo_time<=0) {
					m_livetimer=0;
					m_shadow.gameObject.SetActive(false);
					OnceAnimation expl=GameRuns.find_charobj("prefabs/dynamitebombef").GetComponent<OnceAnimation>();
					expl.initialize(false);
					expl.set_position(transform.position);
					targets=GameObject.FindGameObjectsWithTag(m_targetTag);
					// The blast hits every object with the target tag within 100 units, not only
					// the stored target, and pushes each one away from the bomb according to its
					// side in x.
					foreach (GameObject obj in targets) {
						float distance = define.Instance.get_distance(gameObject, obj);
						if(distance<100f) {
							GClient assailant=find_assailant();
							GClient clnt = obj.GetComponent<GClient>();
							clnt.set_damage(assailant,m_atk);
							clnt.addFlag(GObject.EF_BLOW);
							clnt.set_blow_velocity(clnt.transform.position.x>transform.position.x ? 1: -1,0,3,0.8f);
							set_null_target(clnt);
						}
					}
					m_runs.SendMessage("play_wave",6,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		// Only bombs show the shadow, during the hop and while waiting; it tracks 23 units below
		// the body.
		if(m_shadow.activeSelf) {
			transform.position=pos;
			define.Instance.setPosition(m_shadow.transform,pos.x,pos.y-23,pos.z+0.1f);						//바닥보다 조금위에서 움직이도록 설정
		}
		m_livetimer-=Time.deltaTime;
		if(m_livetimer<=0) {
			m_livetimer=0;
			gameObject.SetActive(false);
		}
	}

	public void set_skillobject(bool flag) {
		m_object_skill=flag;
	}

	/// <summary>
	/// Also resets the lifetime to 3 s, which overrides the 100 from set_explosion_time if this is
	/// called after it.
	/// </summary>
	public void set_atkpoint(int atk) {
		m_atk=atk;
		m_livetimer=3;
	}
	public void set_explosion_time(float tick) {		//폭발 틱 지정
		m_explo_time=tick;
		// 100 s keeps the bomb alive until its explosion, which sets the timer to zero.
		m_livetimer=100;			//일단 폭발하기까지만 시간을 멈춘다.
	}
	public void set_assailant(int assailant) {		//공격자지정
		m_assailant=assailant;
	}
	public void set_target(GameObject gobj) {

		GObject go=gobj.GetComponent<GObject>();
		m_object_skill=false;
		m_source = null;
		m_assailant=-1;
		m_identifier=TIdentifier.None;			// set_assailant 또는 set_skillobject 로 초기화하여 주자.
		
		m_targetTag=go.tag;
		m_targetIdnr=go.m_idnr;
		// The target point sits 0.1 in front of the target in z.
		m_target=new Vector3(gobj.transform.position.x,gobj.transform.position.y,gobj.transform.position.z-0.1f);
		m_velocity.x=m_target.x-transform.position.x;
		m_velocity.y=m_target.y-transform.position.y;
		m_velocity.z=0;
		m_velocity.Normalize();
		transform.localScale=new Vector3(1,1,1);
		Vector3 pos=transform.position;
		// The start point moves 40 along the heading in x and always 40 up.
		pos.x+=40*m_velocity.x;
		pos.y+=40;
		transform.position=pos;

		// The shadow is created once and reused across activations.
		if(m_shadow==null) {
			m_shadow=Instantiate(Resources.Load("prefabs/shadow")) as GameObject;
		}
		m_shadow.gameObject.SetActive(false);
		m_delta=0;
		m_livetimer=3f;
		// A tag that matches none of these keeps the previous m_kind.
		if(tag=="ThrowArrow") {
			m_kind=MKind.Arrow;
			float radian=define.Instance.get_angle(1,0,m_velocity.x,m_velocity.y);
			// Converts the radian result to degrees.
			float angle=57.29578f*radian;
			transform.localRotation=Quaternion.AngleAxis(-angle,Vector3.forward);
		} else if(tag=="ThrowBomb") {
			m_kind=MKind.Bomb;
			m_bogantype=0;
			define.Instance.setScale(m_shadow.transform,0.53f,0.45f,1);
			m_position1=new Vector2(transform.position.x,transform.position.y);
			// The throw arc peaks 160 above the midpoint; the hop starts 40 units short of the
			// target along the heading, rises 50 and lands 20 above the target.
			m_position2=new Vector2((transform.position.x+m_target.x)*0.5f,(m_target.y+transform.position.y)*0.5f+160);
			m_position3=new Vector2(m_target.x-m_velocity.x*40,m_target.y-m_velocity.y*40);
			m_position4=new Vector2((m_position3.x+m_target.x)*0.5f,(m_target.y+m_position3.y)*0.5f+50);
			m_position5=new Vector2(m_target.x,m_target.y+20);
		} else if(tag=="ThrowPoison") {
			m_kind=MKind.PosionZone;
		}
	}
}

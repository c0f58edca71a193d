/*
 * Runs the skill shop panel, where catnip is spent to unlock and level the skills of each party
 * member. Each character has 11 skill slots, whose levels are kept at character id * 11 + slot
 * through define.get_skillLv and set_skillLv; slots 0–6 go up to level 3 and slots 7–10 up to
 * level 1. Clicking a hero or a skill updates m_selectplayer and m_sourceslot, and
 * set_skillshop_contents then redraws the detail area. The upgrade button checks cost and unlock
 * order before raising the level and saving.
 */
using UnityEngine;
using System;

public class UIPanelSkillShop : MonoBehaviour
{
	public UIImageButton[] m_skill_players;
	public UIImageButton[] m_butslot_skill; // 스킬 버튼
	public UISprite[] m_skill_disable;
	public UILabel[] m_skill_gold; //! 0 : 골드,1 : 캣닢,2 : 구입금액,3 : 판매금액
	public UISysFontLabel[] m_skill_itemname; //! 선택된 아이템의 이름
	public UISysFontLabel m_skill_itemcontents; //! 선택된 아이템의 설명
	public UISprite[] m_skill_selecticon;
	public UISysFontLabel[] m_skill_clsname;// 선택된 국민이름
	public UIImageButton m_skill_upgrade;
	public UISprite m_skill_choiceskill;
	public UISprite m_skill_choicehero;
	public UILabel[] m_skill_lv;

	GameLobby m_lobby;

	/// <summary>
	/// Index into define._players, not a character id.
	/// </summary>
	int m_selectplayer;
	/// <summary>
	/// Selected skill slot, 0–10; check_skillupgrade_enable reads it, so it must be set before that
	/// method is called.
	/// </summary>
	int m_sourceslot;
	
	private void Awake()
	{
		m_lobby = GameLobby.GetLobby();

		define.Instance.AddClickEventListener(m_skill_upgrade.gameObject, onClickSkillShopUpgrade);

		for(int i = 0; i < m_skill_players.Length; i++) {
			define.Instance.AddClickEventListener(m_skill_players[i].gameObject, onClickSkillShopHero);
		}

		for(int i = 0; i < m_butslot_skill.Length; i++) {
			define.Instance.AddClickEventListener(m_butslot_skill[i].gameObject, onClickSkillShopSkill);
		}
	}
	
	void Start()
	{
	}

	void OnEnable()
	{
		m_sourceslot = 0;
		m_selectplayer = 0;

		aArmy army = ArmyData.arrays[define._players[0]];
		set_shoptext();
		set_skillshop_contents(army.skill[0], define.get_skillLv(define._players[0] * 11), 0);
		show_skill_invendisplay();
	}

	void set_shoptext()
	{
		int gold = Mathf.Clamp(define._coin, 0, 999999);
		int catnip = Mathf.Clamp(define._catnip, 0, 9999);

		m_skill_gold[0].text = "" + gold;
		m_skill_gold[1].text = "" + catnip;

		m_lobby.set_shoptext();
	}

	void show_skill_invendisplay()
	{
		// The class name's string id is 321 plus the character id.
		m_skill_clsname[0].Text = m_skill_clsname[1].Text = define.Instance.get_string(321 + define._players[m_selectplayer]);
	
		for(int i = 0; i < 4; i++) {
			UISprite icon = m_skill_players[i].GetComponentInChildren<UISprite>();
			if(i >= define._players.Count) {
				icon.alpha = 0;
			}
			else {
				icon.alpha = 1;
				string name = string.Format("charicon{0:00}", define._players[i]);
				define.Instance.set_image_NGUIImageButton(m_skill_players[i], name, name);
			}
		}

		aArmy army = ArmyData.arrays[define._players[m_selectplayer]];

		for(int i = 0; i < 11; i++) {
			aSkill skill = SkillData.arrays[army.skill[i] - 1];
			define.Instance.set_image_NGUIImageButton(m_butslot_skill[i], skill.image, skill.image);

			int lv = define.get_skillLv(define._players[m_selectplayer] * 11 + i);
			m_skill_disable[i].gameObject.SetActive(lv <= 0);

			// Only the first seven slots have level labels.
			if(i < 7) {
				m_skill_lv[i].text = "" + lv;
			}
		}
	}

	/// <summary>
	/// Unlock order: slot 0 is always open, and slots 1–6 each need the slot before them at level 1
	/// or more. Slots 7, 8, 9 and 10 need slots 1, 2, 4 and 5. For example, slot 3 opens once slot
	/// 2 reaches level 1. The slot 0–6 tests read m_sourceslot, so it must equal skillslot.
	/// </summary>
	bool check_skillupgrade_enable(int skillslot)
	{
		bool isUpgrade = false;

		if(m_sourceslot == 0) {
			isUpgrade = true;
		}
		else if(skillslot < 7 && define.get_skillLv(define._players[m_selectplayer] * 11 + (m_sourceslot - 1)) > 0) {
			isUpgrade = true;
		}
		else if(skillslot == 7 && define.get_skillLv(define._players[m_selectplayer] * 11 + 1) > 0) {
			isUpgrade = true;
		}
		else if(skillslot == 8 && define.get_skillLv(define._players[m_selectplayer] * 11 + 2) > 0) {
			isUpgrade = true;
		}
		else if(skillslot == 9 && define.get_skillLv(define._players[m_selectplayer] * 11 + 4) > 0) {
			isUpgrade = true;
		}
		else if(skillslot == 10 && define.get_skillLv(define._players[m_selectplayer] * 11 + 5) > 0) {
			isUpgrade = true;
		}

		return isUpgrade;
	}
//skillslot 0 ~ 6 은 스킬창, 7번은 발톱, 8번은 꼬리, 9번은 제식, 10번은 교육
	void set_skillshop_contents(int skill, int skillLv, int skillslot)
	{
		if(skill < 1)
			return;

		aSkill skilldata = SkillData.arrays[skill - 1];

		m_skill_itemname[0].Text = m_skill_itemname[1].Text = define.Instance.get_string(351 + skill - 1);
		m_skill_itemcontents.Text = define.Instance.get_string(471 + skill - 1);

		m_skill_selecticon[0].spriteName = skilldata.image;
		if(skillLv > 0) {
			m_skill_selecticon[1].gameObject.SetActive(false);
		}
		else {
			m_skill_selecticon[1].gameObject.SetActive(true);
			m_skill_selecticon[1].spriteName = "headq_skill_block";		
		}

		bool isUpgrade = check_skillupgrade_enable(skillslot);

		// The cost is get_catnip at the current level; at max level or while the slot is locked,
		// the label shows 0 and the button is disabled.
		int maxlv = skillslot < 7 ? 3 : 1;
		define.Instance.set_NGUIImageButton_Enable(m_skill_upgrade, (skillLv < maxlv && isUpgrade));
		m_skill_gold[2].text = "" + (skillLv >= maxlv || isUpgrade == false ? 0 : skilldata.get_catnip(skillLv));

		Vector3 pos = m_skill_players[m_selectplayer].transform.localPosition;
		pos.z = -9;
		m_skill_choicehero.transform.localPosition = pos;

		pos = m_butslot_skill[skillslot].transform.localPosition;
		pos.z = -9;
		m_skill_choiceskill.transform.localPosition = pos;
	}

	void onClickSkillShopHero(GameObject go)
	{
		m_lobby.play_wave(0);

		for(int i = 0; i < 4; i++) {
			// Clicks on hero buttons beyond the party size are ignored.
			if(go == m_skill_players[i].gameObject && i < define._players.Count) {
				m_selectplayer = i;
				m_sourceslot = 0;

				aArmy army = ArmyData.arrays[define._players[i]];
				set_shoptext();
				set_skillshop_contents(army.skill[0], define.get_skillLv(define._players[m_selectplayer] * 11), 0);
				show_skill_invendisplay();
				break;
			}
		}
	}

	void onClickSkillShopSkill(GameObject go)
	{
		m_lobby.play_wave(0);

		for(int i = 0; i < m_butslot_skill.Length; i++) {
			if(go == m_butslot_skill[i].gameObject) {
				aArmy army = ArmyData.arrays[define._players[m_selectplayer]];

				m_sourceslot = i;
				set_skillshop_contents(army.skill[i], define.get_skillLv(define._players[m_selectplayer] * 11 + i), i);
				break;
			}
		}
	}

	/// <summary>
	/// Rechecks max level, unlock order and catnip. On success it spends the catnip, raises the
	/// level by one, redraws, saves and plays sound 5; otherwise it plays sound 2. At max level
	/// nothing happens.
	/// </summary>
	void onClickSkillShopUpgrade(GameObject go)
	{
		int maxlv = m_sourceslot < 7 ? 3 : 1;
		int lv = define.get_skillLv(define._players[m_selectplayer] * 11 + m_sourceslot);

		if(lv < maxlv) {
			aArmy army = ArmyData.arrays[define._players[m_selectplayer]];
			aSkill skill = SkillData.arrays[army.skill[m_sourceslot] - 1];

			bool isUpgrade = check_skillupgrade_enable(m_sourceslot);

			if(skill.get_catnip(lv) <= define._catnip && isUpgrade) {
				define._catnip -= skill.get_catnip(lv);

				int skillLv = define.get_skillLv(define._players[m_selectplayer] * 11 + m_sourceslot);
				define.set_skillLv(define._players[m_selectplayer] * 11 + m_sourceslot, skillLv + 1);

				set_shoptext();
				set_skillshop_contents(army.skill[m_sourceslot], define.get_skillLv(define._players[m_selectplayer] * 11 + m_sourceslot), m_sourceslot);
				show_skill_invendisplay();

				define.Instance.save_information();

				m_lobby.play_wave(5);
			}
			else {
				m_lobby.play_wave(2);
			}
		}
	}
}

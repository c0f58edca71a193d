/*
 * Runs the smith panel: it shows the selected hero's four equipment slots beside the shared
 * inventory slots, and lets the player move items between them, equip an item by tapping it,
 * upgrade the selected item with gold, and use a magic ticket on a chosen item. Update polls touch
 * every frame through update_smith, which picks a slot on press, lifts it into m_itemdrag after a
 * short drag and writes it back on release. The lifted item lives only in m_itemdrag until
 * release, and an idx offset of 1000 marks inventory origin. Every change goes to the static
 * define._playeritem and define._inven arrays, followed by save_information.
 */
using UnityEngine;

public class UIPanelForge : MonoBehaviour {
	/// <summary>
	/// Hero portrait buttons; OnEnable shows at most the first four and hides those beyond
	/// define._players.Count.
	/// </summary>
	public UIImageButton[]	m_smith_players;
	/// <summary>
	/// Per-hero better/worse marker for the displayed item, indexed like m_smith_players.
	/// </summary>
	public UISprite[]		m_smith_itemstate;
	public UIImageButton[]	m_butslot_smith_equip;
	public UIImageButton[]	m_butslot_smith_inven;
	/// <summary>
	/// Index 0 shows clamped coins, 1 shows clamped catnip, 2 shows the upgrade price of the
	/// selected item.
	/// </summary>
	public UILabel[]		m_smith_gold;
	public UISprite[]		m_smith_hero_disable;
	public UISprite[]		m_smith_equip_disable;
	public UISysFontLabel[]	m_smith_itemname;
	public UISysFontLabel	m_smith_itemcontents;
	public UISprite			m_smith_select;
	public UISprite			m_smith_selecticon;
	public UISprite[]		m_smith_valueicon;
	public UISprite[]		m_smith_valueicon_magic;
	public UISysFontLabel[]	m_smith_value;
	public UISysFontLabel[]	m_smith_value_magic;
	public UISysFontLabel[]	m_smith_value_option;
	public UILabel	m_smith_charLv;
	public UISprite	m_smith_herofocus;
	public UISprite[]		m_smith_disable;
	public UIImageButton	m_smith_upgrade;
	public UISysFontLabel[]	m_smith_str_status;
	/// <summary>
	/// Index 0 is the plain stat board, index 1 the board for items carrying magic options.
	/// </summary>
	public GameObject[]		m_smith_explainboard;
	public GameObject		m_BtnEquip;

	private GameLobby m_lobby;

	public UIPanelForge() {}
	//////////////////////////////////////////////////////////////////////////
	// Monobehaviour function
	//////////////////////////////////////////////////////////////////////////
	void Awake () {
		// Listeners and screen bounds are set once here, so OnEnable can rely on them each time
		// the panel reopens.
		m_lobby = GameLobby.GetLobby();
		define.Instance.AddClickEventListener(m_smith_upgrade.gameObject, onClickSmithUpgrade);
		define.Instance.AddClickEventListener(m_BtnEquip, onClickEquip);

		for (int i = 0; i < m_smith_players.Length; ++i)
			define.Instance.AddClickEventListener(m_smith_players[i].gameObject, onClickSmithPlayer);
		for (int i = 0; i < m_butslot_smith_equip.Length; ++i)
			define.Instance.AddClickEventListener(m_butslot_smith_equip[i].gameObject, onClickSlotEquipOntouch);
		for (int i = 0; i < m_butslot_smith_inven.Length; ++i)
			define.Instance.AddClickEventListener(m_butslot_smith_inven[i].gameObject, onClickSlotInvenOnetouch);
		// Both the absolute and the relative bounds of camera 0's widgets are cached; update_smith
		// converts between the two when it places the dragged icon.
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(m_lobby.m_cameras[0].transform);
		m_boundsWorldMin = bounds.min;
		m_boundsWorldMax = bounds.max;
		bounds = NGUIMath.CalculateRelativeWidgetBounds(m_lobby.m_cameras[0].transform);
		m_boundsScreenMax = bounds.max;
		m_boundsScreenMin = bounds.min;
	}

	void Start () {
	}

	void OnEnable () {
		// The Equip button appears only after a tap on an inventory slot, so it starts hidden.
		m_BtnEquip.SetActive(false);
		// Both equip icon sprites stay active while the slots and the selected item are drawn
		// below, and are hidden again at the end of this method.
		m_lobby.m_equipicon[0].gameObject.SetActive(true);
		m_lobby.m_equipicon[1].gameObject.SetActive(true);
		// Each opening resets to the first hero with no touch in progress (m_resultslot of -1).
		m_selectplayer = 0;
		m_sourceslot = 0;
		m_resultslot = -1;
		// Four portrait slots are assumed; for a party of 2, slots 2 and 3 are hidden and slots 0
		// and 1 get the charicon image named from the hero id.
		for (int i = 0; i < 4; ++i) {
			m_smith_itemstate[i].gameObject.SetActive(false);
			if (i >= define._players.Count) {
				m_smith_players[i].gameObject.SetActive(false);
			} else {
				m_smith_players[i].gameObject.SetActive(true);
				string name = string.Format("charicon{0:00}", define._players[i]);
				define.Instance.set_image_NGUIImageButton(m_smith_players[i], name, name);
			}
		}
		
		set_shoptext();
		show_smith_invendisplay();
		// The first equipment slot of the first hero is the initial selection; if it is empty,
		// set_smithitem_contents returns at once and the panel keeps its previous text.
		m_selectslot = define._playeritem[define._players[0] * 4];
		set_smithitem_contents(m_selectslot, m_butslot_smith_equip[0].transform.localPosition, true);
		Vector3 pos = m_smith_players[m_selectplayer].transform.localPosition;
		// The focus marker copies the portrait's position with a fixed depth of -9, apart from the
		// -10 used for the selection marker.
		pos.z = -9;
		m_smith_herofocus.transform.localPosition = pos;
		m_lobby.m_dragitem.gameObject.SetActive(false);
		m_lobby.m_equipicon[0].gameObject.SetActive(false);
		m_lobby.m_equipicon[1].gameObject.SetActive(false);
	}

	void OnDisable () {
		m_lobby.m_equipicon[0].gameObject.SetActive(false);
		m_lobby.m_equipicon[1].gameObject.SetActive(false);
	}

	void Update () {
		update_smith();
	}

	//////////////////////////////////////////////////////////////////////////
	// Logic
	//////////////////////////////////////////////////////////////////////////
	int check_storetouch(Vector3 pos) {
		// Returns 1000 plus the slot index for an inventory hit, the bare index 0 to 3 for an
		// equipment hit, and -1 for no hit; inventory is tested first. A hit on inventory slot 4
		// gives 1004.
		RaycastHit hit;
		Ray ray = m_lobby.m_uicamera.camera.ScreenPointToRay(pos);

		for (int i = 0; i < (int)ItemSlot.Type.Size; ++i) {
			if (m_butslot_smith_inven[i].collider.Raycast(ray, out hit, 100000))
				return 1000 + i;
		}
		for (int i = 0; i < 4; ++i) {
			if (m_butslot_smith_equip[i].collider.Raycast(ray, out hit, 100000))
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Does nothing while a magic ticket is being placed, so no drag can start or finish then.
	/// </summary>
	void update_smith() {
		if (m_mode_magicticket > 0)
			return;
		
		if (InputHelper.IsPress) {
			Vector3 touchpos = InputHelper.TouchPos;
			// Only the first frame of a press selects the touched slot and shows its details;
			// later frames of the same press just track movement.
			if (!m_touchdown) {
				int resultslot = check_storetouch(touchpos);
				if (resultslot >= 1000) {
					m_lobby.play_wave(0);
					int slot = resultslot - 1000;
					m_resultslot = resultslot;
					m_sourceslot = slot;
					m_selectslot = define._inven[slot];
					set_smithitem_contents(define._inven[slot], m_butslot_smith_inven[slot].transform.localPosition, false);
				} else if (resultslot > -1) {
					m_lobby.play_wave(0);
					m_resultslot = resultslot;
					m_sourceslot = resultslot;
					m_selectslot = define._playeritem[define._players[m_selectplayer] * 4 + resultslot];
					set_smithitem_contents(define._playeritem[define._players[m_selectplayer] * 4 + resultslot], m_butslot_smith_equip[resultslot].transform.localPosition, false);
				}
				m_touchdown = true;
				m_touchbegin.Set(touchpos.x, touchpos.y, touchpos.z);
			}
			m_touchpoint.Set(touchpos.x, touchpos.y, touchpos.z);
			Vector3 distance = m_touchpoint - m_touchbegin;
			// m_touchlength keeps the largest distance from the press point during the press, so
			// moving the finger back does not cancel a drag.
			if (distance.magnitude > m_touchlength)
				m_touchlength = distance.magnitude;

			// Past 15 units the touched slot's item is lifted, but only if nothing is already held
			// and the drag sprite is hidden, which stops it from being lifted twice in one press.
			if (m_resultslot > -1 && m_touchlength > 15) {
				if (!m_lobby.m_dragitem.gameObject.activeSelf) {
					if (m_itemdrag.idx == 0) {
						if (m_resultslot >= 1000) {
							onClickSlotInven(m_resultslot - 1000);

						} else if (m_resultslot > -1) {
							onClickSlotEquip(m_resultslot);
						}
						if (m_resultslot > -1)
							show_smith_invendisplay();
					}
				}
			}
		} else {
			// Releasing clears the press state; m_itemdrag is handled below in the same frame.
			m_resultslot = -1;
			m_touchdown = false;
			m_touchlength = 0f;
		}

		// Release handling: the held item is always written back somewhere, either to its target
		// or to its source slot.
		if (m_itemdrag.idx > 0) {
			if (!InputHelper.IsPress) {
				int resultslot = check_storetouch(m_touchpoint);
				if (resultslot >= 1000) {
					m_lobby.play_wave(1);
					int slot = resultslot - 1000;
					// Inventory to inventory: the source slot receives the target's item and the
					// target receives the held one, so dropping onto an occupied slot swaps the
					// two.
					if (m_itemdrag.idx >= 1000) {
						if (m_sourceslot != slot) {
							define._inven[m_sourceslot].copy(define._inven[slot]);
							define._inven[slot].copy(m_itemdrag);
						} else {
							define._inven[m_sourceslot].copy(m_itemdrag);
						}
					} else {
						// Equipment to inventory: the swap happens if the target slot is empty and
						// the held item's cls is 3, or if the hero can wear the target item and
						// check_equip_cls accepts the pair. Otherwise the item returns to its
						// equipment slot.
						aItem item = ItemData.arrays[m_itemdrag.idx - 1];
						if ((define._inven[slot].idx == 0 && item.cls == 3) ||
						    (m_lobby.check_equip_putenable(define._players[m_selectplayer], define._inven[slot].idx) && check_equip_cls(m_itemdrag.idx, define._inven[slot].idx))) {
							define._playeritem[define._players[m_selectplayer] * 4 + m_sourceslot].copy(define._inven[slot]);
							define._inven[slot].copy(m_itemdrag);
						} else {
							define._playeritem[define._players[m_selectplayer] * 4 + m_sourceslot].copy(m_itemdrag);
						}
					}
					define.Instance.save_information();
					set_smithitem_contents(define._inven[slot], m_butslot_smith_inven[slot].transform.localPosition, true);
				} else if (resultslot > -1) {
					m_lobby.play_wave(1); 
					// Inventory to equipment: the 1000 offset is removed for the lookups, and the
					// item must be wearable by the hero, fit the slot's current item, and have a
					// cls equal to the target slot index. The displaced equipment item then goes
					// to the source inventory slot.
					if (m_itemdrag.idx >= 1000) {
						int player = define._players[m_selectplayer];
						aItem item = ItemData.arrays[m_itemdrag.idx - 1000 - 1];
						if (m_lobby.check_equip_putenable(player, m_itemdrag.idx - 1000) && 
						    check_equip_cls(define._playeritem[player * 4 + resultslot].idx, m_itemdrag.idx - 1000) && item.cls == resultslot) {
							define._inven[m_sourceslot].copy(define._playeritem[define._players[m_selectplayer] * 4 + resultslot]);
							define._playeritem[define._players[m_selectplayer] * 4 + resultslot].copy(m_itemdrag);
							set_smithitem_contents(define._playeritem[define._players[m_selectplayer] * 4 + resultslot],
							                       m_butslot_smith_equip[resultslot].transform.localPosition, true);
						} else {
							define._inven[m_sourceslot].copy(m_itemdrag);
						}
					} else {
						define._playeritem[define._players[m_selectplayer] * 4 + m_sourceslot].copy(m_itemdrag);
					}
					define.Instance.save_information();
				} else {
					if (m_itemdrag.idx >= 1000)
						define._inven[m_sourceslot].copy(m_itemdrag);
					else
						define._playeritem[define._players[m_selectplayer] * 4 + m_sourceslot].copy(m_itemdrag);
				}
				show_smith_invendisplay();
				m_itemdrag.empty();
				m_lobby.m_dragitem.gameObject.SetActive(false);
			} else {
				Vector3 touchpos = InputHelper.TouchPos;
				// While held, the touch is converted to a world point by camera 0 and then, using
				// the bounds cached in Awake, into the drag sprite's local space.
				touchpos = m_lobby.m_cameras[0].ScreenToWorldPoint(touchpos);

				float ratex = define.Instance.GetRatePer(m_boundsWorldMin.x, m_boundsWorldMax.x, touchpos.x);
				float ratey = define.Instance.GetRatePer(m_boundsWorldMin.y, m_boundsWorldMax.y, touchpos.y);
				touchpos.x = define.Instance.GetRateValue(m_boundsScreenMin.x, m_boundsScreenMax.x, ratex);
				touchpos.y = define.Instance.GetRateValue(m_boundsScreenMin.y, m_boundsScreenMax.y, ratey);
				
				// Depth -40 keeps the dragged icon apart from the -9 and -10 used by the markers.
				touchpos.z = -40;
				m_lobby.m_dragitem.transform.localPosition = touchpos;
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// function
	///////////////////////////////////////////////////////////////////////////
	bool check_equip_cls(int item1idx, int item2idx) {
		// Two empty slots are never a match; when one side is empty any item fits, and two items
		// fit only if their cls values are equal.
		if (item1idx <= 0 && item2idx <= 0)
			return false;
		
		aItem item1 = null;
		aItem item2 = null;

		if (item1idx > 0)
			item1 = ItemData.arrays[item1idx - 1];
		if (item2idx > 0)
			item2 = ItemData.arrays[item2idx - 1];
		
		if (item1 != null && item2 != null) {
			if (item1.cls == item2.cls)
				return true;
		} else if (item1 == null && item2 != null) {
			return true;
		} else if (item2 == null && item1 != null) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// updateequip controls whether the hero model may change equipment when it is rebuilt; a newly
	/// created model forces it to true.
	/// </summary>
	void set_smithitem_contents(ItemSlot item, Vector3 pos, bool updateequip = true) {
		// Empty slots (idx 0) leave the display unchanged, m_selectslot included.
		if (item.idx < 1)
			return;

		if (define._syslang == SystemLanguage.English) {
			m_smith_itemname[0].FontSize = m_smith_itemname[1].FontSize = 30;
		} else if (define._syslang == SystemLanguage.Japanese) {
			m_smith_itemname[0].FontSize = m_smith_itemname[1].FontSize = 33;
		}

		aItem arr = ItemData.arrays[item.idx - 1];
		// Item ids are 1-based into ItemData.arrays; for arr.idx 5 the name is string 5 and the
		// description string 165.
		string itemtext = define.Instance.get_string(ItemArray_First_Index + arr.idx - 1);
		m_smith_itemname[1].Text = m_smith_itemname[0].Text = itemtext;
		m_smith_itemcontents.Text = define.Instance.get_string(BackPackInfoArray_Frist_Index + arr.idx - 1);
		// An item with a first option value above zero and kind below 12 counts as magic and is
		// shown in blue.
		Color c = (item.opvalue[0] > 0 && arr.kind < 12) ? Color.blue : Color.black;
		m_smith_itemname[1].color = m_smith_itemname[0].color = c;

		Vector3 smithpos = pos;
		smithpos.z = -10;
		m_smith_select.transform.localPosition = smithpos;
		m_selectslot = item;
		m_smith_selecticon.atlas = m_lobby.m_equipicon[(arr.kind <= 6 || arr.kind == 13) ? 0 : 1].atlas;
		m_smith_selecticon.spriteName = arr.image;

		if (item.opvalue[0] > 0 && arr.kind < 12) {
			m_smith_explainboard[0].SetActive(false);
			m_smith_explainboard[1].SetActive(true);
			m_smith_valueicon_magic[1].spriteName = (arr.def > 0) ? "shop_item_def" : "shop_item_att";
			m_smith_value_magic[0].Text = "" + arr.chp;
			m_smith_value_magic[1].Text = "" + arr.get_mainpoint(item.Lv);

			m_smith_value_magic[0].gameObject.SetActive(true);
			m_smith_value_magic[1].gameObject.SetActive(true);
			m_smith_valueicon_magic[0].gameObject.SetActive(true);
			m_smith_valueicon_magic[1].gameObject.SetActive(true);

			// Up to three options are shown; each label is string 616 plus the option type,
			// followed by the value as a percentage.
			for (int a = 0; a < 3; ++a) {
				if(item.opvalue[a] > 0) {
					m_smith_value_option[a].gameObject.SetActive(true);
					m_smith_value_option[a].Text = define.Instance.get_string(616 + item.optype[a]) + " " + item.opvalue[a] + "%";
				} else {
					m_smith_value_option[a].gameObject.SetActive(false);
				}
			}
		} else {
			m_smith_explainboard[0].SetActive(true);
			m_smith_explainboard[1].SetActive(false);
			m_smith_valueicon[1].spriteName = (arr.def > 0) ? "shop_item_def" : "shop_item_att";
			m_smith_value[0].Text = "" + arr.chp;
			m_smith_value[1].Text = "" + arr.get_mainpoint(item.Lv);

			// Kinds 12 and above show a description instead of the two stat values.
			m_smith_value[0].gameObject.SetActive(arr.kind < 12);
			m_smith_value[1].gameObject.SetActive(arr.kind < 12);
			m_smith_valueicon[0].gameObject.SetActive(arr.kind < 12);
			m_smith_valueicon[1].gameObject.SetActive(arr.kind < 12);
			m_smith_itemcontents.gameObject.SetActive(arr.kind >= 12);
		}
		// Kind 13 turns the upgrade button into a use button and hides the price.
		if (arr.kind == 13) {
			define.Instance.set_image_NGUIImageButton(m_smith_upgrade, "shop_use00", "shop_use01");
			m_smith_gold[2].gameObject.SetActive(false);
		} else {
			define.Instance.set_image_NGUIImageButton(m_smith_upgrade, "shop_upgrade00", "shop_upgrade01");
			m_smith_gold[2].gameObject.SetActive(true);
		}
		m_lobby.m_equipLv.gameObject.SetActive(item.Lv > 1 && arr.kind < 12);
		// The level shown is Lv minus 1, so Lv 3 reads "+ 2".
		m_lobby.m_equipLv.text = "+ " + (item.Lv-1);
		// Upgrading needs Lv below 3 and kind other than 12; otherwise the button is disabled and
		// the price reads 0.
		bool enable = ((item.Lv < 3) && (arr.kind != 12));
		define.Instance.set_NGUIImageButton_Enable(m_smith_upgrade, enable);
		m_smith_gold[2].text = "" + ((enable) ? arr.get_upgradeprice(item) : 0);

		// The compared stat is defence when the item has any defence, else attack, taken at the
		// item's own level.
		int mainpoint = (arr.def > 0) ? arr.get_def(item.Lv) : arr.get_atk(item.Lv);
		for (int a = 0; a < define._players.Count; ++a) {			
			// For kind 12 and above the loop only hides markers, so no hero model is created or
			// rebuilt here.
			if (arr.kind >= 12) {
				m_smith_itemstate[a].gameObject.SetActive(false);
				continue;
			}
			
			int player = define._players[a];
			bool putenable = m_lobby.check_equip_putenable(player, item.idx);
			int itempoint = 0;
			// Each hero's current item in the same cls slot is the baseline. A higher value shows
			// stat00, a lower one stat01, and an equal value or an unwearable item hides the
			// marker. A hero's own equipped item therefore shows no marker.
			if (define._playeritem[player * 4 + arr.cls].idx > 0) {
				ItemSlot myitem = define._playeritem[player * 4 + arr.cls];
				aItem myarr = ItemData.arrays[myitem.idx - 1];
				itempoint = (myarr.def > 0) ? myarr.get_def(myitem.Lv) : myarr.get_atk(myitem.Lv);
			}
			if (putenable && mainpoint > itempoint) {
				m_smith_itemstate[a].gameObject.SetActive(true);
				m_smith_itemstate[a].spriteName = "shop_item_stat00";
			} else if (putenable && mainpoint < itempoint) {
				m_smith_itemstate[a].gameObject.SetActive(true);
				m_smith_itemstate[a].spriteName = "shop_item_stat01";
			} else {
				m_smith_itemstate[a].gameObject.SetActive(false);
			}

			if (a == m_selectplayer) {
				// The hero model is loaded on demand from prefabs/armyNN and kept across scene
				// loads.
				if (define.Instance.m_players[a] == null) {
					define.Instance.m_players[a] = Instantiate(Resources.Load (string.Format("prefabs/army{0:00}", define._players[a]))) as GameObject;
					DontDestroyOnLoad(define.Instance.m_players[a]);
					updateequip = true;
				}
				GPlayer gp = define.Instance.m_players[a].GetComponent<GPlayer>();	
				gp.m_disable_changeequip = !updateequip;
				gp.create_army(a, Vector3.zero);
			}
		}

		for (int a = 0; a < define._players.Count; ++a) {
			if (define.Instance.m_players[a] != null) {
				// Only the selected hero's model stays visible, at a fixed spot, mirrored
				// horizontally by the negative x scale.
				define.Instance.m_players[a].SetActive(a == m_selectplayer);
				define.Instance.m_players[a].transform.position = new Vector3(-186f, -173f, 10f);
				define.Instance.m_players[a].transform.localScale = new Vector3(-1.2f, 1.2f, 1f);				
			}
		}
		
		// The status labels read attack, defence and max HP from the selected hero's GPlayer after
		// create_army has run.
		GPlayer player1 = define.Instance.m_players[m_selectplayer].GetComponent<GPlayer>();	
		m_smith_str_status[0].Text = "" + player1.m_atk;
		m_smith_str_status[1].Text = "" + player1.m_def;
		m_smith_str_status[2].Text = "" + player1.m_mhp;
		
		for (int a = 0; a < 4; ++a) {
			// Every equipment slot is masked except the one matching the item's cls, and that one
			// only if the selected hero can wear the item.
			if (a == arr.cls && m_lobby.check_equip_putenable(define._players[m_selectplayer], item.idx)) {
				m_smith_equip_disable[a].gameObject.SetActive(false);
			} else {
				m_smith_equip_disable[a].gameObject.SetActive(true);
			}
			// Portrait slots beyond the party size are always masked.
			if (a >= define._players.Count) {
				m_smith_hero_disable[a].gameObject.SetActive(true);
			} else {
				bool putenable = m_lobby.check_equip_putenable(define._players[a], item.idx);
				m_smith_hero_disable[a].gameObject.SetActive(!putenable);
			}
		}
	}

	/// <summary>
	/// Redraws all slot icons from the data arrays; empty slots are hidden by setting the child
	/// sprite's alpha to 0.
	/// </summary>
	void show_smith_invendisplay() {
		int player = define._players[m_selectplayer];
		for (int a = 0; a < 4; ++a) {
			UISprite sprite = m_butslot_smith_equip[a].GetComponentInChildren<UISprite>();
			if (define._playeritem[player * 4 + a].idx > 0) {
				aItem arr = ItemData.arrays[define._playeritem[player * 4 + a].idx - 1];
				// Kinds up to 6 and kind 13 use the first equip icon atlas, all others the second;
				// the same choice appears wherever an item icon is drawn.
				define.Instance.set_image_NGUIImageButtonWithSprite(m_butslot_smith_equip[a],
					m_lobby.m_equipicon[(arr.kind <= 6 || arr.kind == 13) ? 0 : 1],
					arr.image, arr.image);
				sprite.alpha = 1;
			} else {
				sprite.alpha = 0;
			}
		}
		for (int a = 0; a < (int)ItemSlot.Type.Size; ++a) {
			bool putenable = m_lobby.check_equip_putenable(define._players[m_selectplayer], define._inven[a].idx);
			UISprite sprite = m_butslot_smith_inven[a].GetComponentInChildren<UISprite>();
			if (define._inven[a].idx > 0) {
				aItem arr = ItemData.arrays[define._inven[a].idx - 1];
				define.Instance.set_image_NGUIImageButtonWithSprite(m_butslot_smith_inven[a],
					m_lobby.m_equipicon[(arr.kind <= 6 || arr.kind == 13) ? 0 : 1],
					arr.image, arr.image);
				sprite.alpha = 1;
				// An inventory item the selected hero cannot wear gets a mask drawn with the
				// button's atlas.
				m_smith_disable[a].atlas = m_butslot_smith_inven[a].target.atlas;
				m_smith_disable[a].gameObject.SetActive(!putenable);
			} else {
				sprite.alpha = 0;
				m_smith_disable[a].gameObject.SetActive(false);
			}
		}
	}

	void set_shoptext() {
		// Display only: 1,234,567 coins shows as 999999, and negative values show as 0.
		int gold = Mathf.Clamp(define._coin, 0, GoldLimit);
		int catnip = Mathf.Clamp(define._catnip, 0, CatnipLimit);
		m_smith_gold[0].text = "" + gold;
		m_smith_gold[1].text = "" + catnip;
		m_lobby.set_shoptext();
	}

	//////////////////////////////////////////////////////////////////////////
	// Event
	//////////////////////////////////////////////////////////////////////////
	void onClickSlotEquip(int index) {
		// Lifts an equipment item: the slot is emptied and the item exists only in m_itemdrag
		// until update_smith writes it back.
		ItemSlot slot = define._playeritem[define._players[m_selectplayer] * 4 + index];
		if (slot.idx == 0)
			return;

		aItem arr = ItemData.arrays[slot.idx - 1];
		m_itemdrag.copy(slot);
		m_lobby.m_dragitem.atlas = m_lobby.m_equipicon[(arr.kind <= 6 || arr.kind == 13) ? 0 : 1].atlas;
		m_lobby.m_dragitem.spriteName = arr.image;
		m_lobby.m_dragitem.gameObject.SetActive(true);
		slot.empty();
	}

	void onClickSlotEquipOntouch(GameObject go) {
		m_BtnEquip.SetActive(false);
	}

	/// <summary>
	/// A tap on an inventory slot shows the Equip button and lifts the item, keeping a copy in
	/// m_itemtouchInven for onClickEquip, but hides the drag icon.
	/// </summary>
	void onClickSlotInvenOnetouch(GameObject go) {
		for (int i = 0; i < m_butslot_smith_inven.Length; ++i) {
			if (m_butslot_smith_inven[i].gameObject == go) {
				m_BtnEquip.SetActive(true);
				onClickSlotInven(i);
				m_itemtouchInven.copy(m_itemdrag);
				m_lobby.m_dragitem.gameObject.SetActive(false);
				return;
			}
		}
	}

	/// <summary>
	/// Lifts an inventory item and adds 1000 to its idx so the release code knows its origin; idx
	/// 42 becomes 1042.
	/// </summary>
	void onClickSlotInven(int index) {
		ItemSlot slot = define._inven[index];
		if (slot.idx == 0)
			return;

		aItem arr = ItemData.arrays[slot.idx - 1];
		m_itemdrag.copy(slot);
		m_itemdrag.idx += 1000;
		m_lobby.m_dragitem.atlas = m_lobby.m_equipicon[(arr.kind <= 6 || arr.kind == 13) ? 0 : 1].atlas;
		m_lobby.m_dragitem.spriteName = arr.image;
		m_lobby.m_dragitem.gameObject.SetActive(true);
		slot.empty();
		// The slot icon is hidden at once instead of waiting for the next show_smith_invendisplay.
		UISprite sprite = m_butslot_smith_inven[index].GetComponentInChildren<UISprite>();
		sprite.alpha = 0;
	}
	
	void onClickSmithPlayer(GameObject go) {
		m_lobby.play_wave(0);
		for (int i = 0; i < m_smith_players.Length; ++i) {
			if (go == m_smith_players[i].gameObject) {
				m_selectplayer = i;
				// Switching hero always selects that hero's first equipment slot and redraws every
				// slot for the new hero.
				m_selectslot = define._playeritem[define._players[m_selectplayer] * 4];
				show_smith_invendisplay();
				set_smithitem_contents(define._playeritem[define._players[m_selectplayer] * 4], m_butslot_smith_equip[0].transform.localPosition, true);
				Vector3 pos = m_smith_players[m_selectplayer].transform.localPosition;
				pos.z = -9;
				m_smith_herofocus.transform.localPosition = pos;
				break;
			}
		}
	}

	void onClickSlot_MagicTicket(string type) {
		// Acts only while ticket mode is on; the type string is a slot name and decides the target
		// from its butSlot_e or butSlot_i part.
		if (m_mode_magicticket != 1)
			return;
		m_strMagicTicket = type;
		int mode = (type.Contains("butSlot_e")) ? 0 : 1;
		
		if (mode == 0) {
			int index = define.Instance.GetIndexFromString(type, "butSlot_e");
			// Equipment slot 3 and empty slots cannot take the ticket; play_wave(2) sounds and
			// ticket mode ends.
			if (index == 3 || define._playeritem[define._players[m_selectplayer] * 4 + index].idx == 0) {
				m_lobby.play_wave(2);
				returnSmithFromMagicTicket(m_selectslot);
				return;
			}
			// Message box attribute 202 marks an equipment target and 203 an inventory target;
			// ResponseMessagebox reads these codes back.
			UIPanelMessagebox.ShowMessagebox(m_lobby.m_cameras[0].transform,
			                                 define.Instance.get_string(613), UIPanelMessagebox.Type.YesNo, base.gameObject, 202);
		} else {
			int index = define.Instance.GetIndexFromString(type, "butSlot_i");
			if (define._inven[index].idx == 0) {
				returnSmithFromMagicTicket(m_selectslot);
				return;
			}
			aItem arr = ItemData.arrays[define._inven[index].idx - 1];
			// Inventory items of kind 12 and above are rejected the same way as equipment slot 3.
			if (arr.kind >= 12) {
				m_lobby.play_wave(2);
				returnSmithFromMagicTicket(m_selectslot);
				return;
			}
			UIPanelMessagebox.ShowMessagebox(m_lobby.m_cameras[0].transform,
			                                 define.Instance.get_string(613), UIPanelMessagebox.Type.YesNo, base.gameObject, 203);
		}
	}
	
	/// <summary>
	/// Leaves ticket mode: every child collider is turned back on and the given slot is redrawn at
	/// the current selection marker.
	/// </summary>
	void returnSmithFromMagicTicket(ItemSlot slot) {
		m_mode_magicticket = 0;
		m_smith_herofocus.gameObject.SetActive(true);
		Collider[] colliders = base.gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			c.enabled = true;
		}
		set_smithitem_contents(slot, m_smith_select.transform.localPosition, false);
	}
	
	/// <summary>
	/// Enters ticket mode: update_smith stops polling and only colliders named as slot buttons stay
	/// clickable.
	/// </summary>
	void onClickMagicTicket() {
		m_lobby.play_wave(0);
		m_mode_magicticket = 1;
		Collider[] colliders = base.gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			if (c.name.Contains("butSlot_e") || c.name.Contains("butSlot_i"))
				continue;
			c.enabled = false;
		}
		m_smith_herofocus.gameObject.SetActive(false);
		for (int a = 0; a < 4; ++a) {
			// Only equipment slot 3 is masked, and inventory items of kind 12 and above are
			// masked, matching the targets onClickSlot_MagicTicket rejects.
			m_smith_equip_disable[a].gameObject.SetActive(a == 3);	
		}
		for (int a = 0; a < (int)ItemSlot.Type.Size; ++a) {
			if (define._inven[a].idx > 0) {
				aItem arr = ItemData.arrays[define._inven[a].idx - 1];
				m_smith_disable[a].gameObject.SetActive(arr.kind >= 12);
			}
		}
		define.Instance.set_NGUIImageButton_Enable(m_smith_upgrade, false);
	}

	void onClickEquip(GameObject go) {
		// Works only when the stored tap copy has an idx between 1 and 999. The item goes to the
		// equipment slot given by its cls, and the previous equipment item moves to the inventory
		// slot in m_sourceslot.
		if (m_itemtouchInven.idx > 0 && m_itemtouchInven.idx < 1000) {
			m_lobby.play_wave(1);
			int player = define._players[m_selectplayer];
			aItem item = ItemData.arrays[m_itemtouchInven.idx - 1];
			int cls = item.cls;
			if (m_lobby.check_equip_putenable(player, m_itemtouchInven.idx) && 
			    		check_equip_cls(define._playeritem[player * 4 + cls].idx, m_itemtouchInven.idx) 
			    		&& item.cls == cls) {
				define._inven[m_sourceslot].copy(define._playeritem[define._players[m_selectplayer] * 4 + cls]);
				define._playeritem[define._players[m_selectplayer] * 4 + cls].copy(m_itemtouchInven);
				set_smithitem_contents(define._playeritem[define._players[m_selectplayer] * 4 + cls],
			                       m_butslot_smith_equip[cls].transform.localPosition, true);
				
				m_BtnEquip.SetActive(false);
				show_smith_invendisplay();
			}
			m_itemtouchInven.empty();
			m_lobby.m_dragitem.gameObject.SetActive(false);
		}
	}

	void onClickSmithUpgrade(GameObject go) {
		// Empty slots and items already at level 3 cannot be upgraded.
		if (m_selectslot.idx == 0 || m_selectslot.Lv >= 3)
			return;

		// If the selection is the very ItemSlot object held in inventory slot m_sourceslot and it
		// is the magic ticket, the button starts ticket mode instead of upgrading.
		if (m_sourceslot >= 0 && define._inven[m_sourceslot] == m_selectslot && m_selectslot.idx == MagicTicketIdx) {
			onClickMagicTicket();
			return;
		}
		aItem arr = ItemData.arrays[m_selectslot.idx - 1];
		if (arr.rank == 7 && m_selectslot.Lv > 2)
			return;

		int price = arr.get_upgradeprice(m_selectslot);
		if (define._coin < price)
			return;

		// The price is taken and the shown totals are refreshed before the level changes.
		define._coin -= price;
		set_shoptext();
		m_selectslot.Lv++;
		bool grade = false;
		// Reaching level 3 below rank 7 swaps the item for the first entry with the next rank and
		// the same kind and cls, at level 1. A rank 2 item upgraded from Lv 2 becomes a rank 3
		// item at Lv 1. If no such entry exists, the item stays at Lv 3.
		if (m_selectslot.Lv > 2 && arr.rank < 7) {
			int rank = arr.rank + 1;
			foreach (aItem item in ItemData.arrays) {
				if (item.rank == rank && item.kind == arr.kind && item.cls == arr.cls) {
					m_selectslot.idx = item.idx;
					m_selectslot.Lv = 1;
					grade = true;
					show_smith_invendisplay();
					break;
				}
			}
		}
		// grade is passed as updateequip, so the hero model changes its equipment only when the
		// item changed identity.
		set_smithitem_contents(m_selectslot, m_smith_select.transform.localPosition, grade);
		define.Instance.save_information();
		m_lobby.play_wave(5);
	}

	public void ResponseMessagebox(bool isYes) {
		// The answer is ignored unless it comes from one of this panel's ticket prompts and ticket
		// mode is still on.
		int attribut = UIPanelMessagebox._attribut;
		if (attribut != 202 && attribut != 203)
			return;
		if (m_mode_magicticket != 1)
			return;

		if (isYes) {
			// m_sourceslot still points at the inventory slot holding the ticket, because choosing
			// the target is done through onClickSlot_MagicTicket, not update_smith; that slot is
			// emptied to consume the ticket.
			int sourceslot = m_sourceslot;
			int mode = ((attribut == 202) ? 0 : 1);
			if (mode == 0) {
				int index = define.Instance.GetIndexFromString(m_strMagicTicket, "butSlot_e");
				ItemSlot slot = define._playeritem[define._players[m_selectplayer] * 4 + index];
				m_lobby.play_wave(6);
				GameLobby.set_magicupgrade(slot, 2);
				define._inven[sourceslot].empty();
				set_smithitem_contents(slot, m_butslot_smith_equip[index].transform.localPosition, false);
				returnSmithFromMagicTicket(slot);
			} else {
				int index = define.Instance.GetIndexFromString(m_strMagicTicket, "butSlot_i");
				m_lobby.play_wave(6);
				GameLobby.set_magicupgrade(define._inven[index], 2);
				define._inven[sourceslot].empty();
				set_smithitem_contents(define._inven[index], m_butslot_smith_inven[index].transform.localPosition, false);
				returnSmithFromMagicTicket(define._inven[index]);
			}
			show_smith_invendisplay();
			define.Instance.save_information();
		} else {
			// Answering No leaves ticket mode with the previous selection shown again.
			returnSmithFromMagicTicket(m_selectslot);
		}
	}
	#region Variable
	/// <summary>
	/// Bounds from Awake, used only to place the dragged icon.
	/// </summary>
	Vector3 m_boundsScreenMax;
	Vector3 m_boundsScreenMin;
	Vector3 m_boundsWorldMax;
	Vector3 m_boundsWorldMin;
	
	/// <summary>
	/// Index of the slot the current item came from, inventory or equipment depending on where the
	/// last touch landed.
	/// </summary>
	int m_sourceslot = 0;
	/// <summary>
	/// Encoded slot of the current press as returned by check_storetouch, or -1 when not pressed.
	/// </summary>
	int m_resultslot = -1;

	Vector3 		m_touchpoint    = new Vector3();
	Vector3			m_touchbegin    = new Vector3();

	/// <summary>
	/// Held item during a drag; idx 0 means nothing is held and idx 1000 or more means it came from
	/// the inventory.
	/// </summary>
	ItemSlot		m_itemdrag 		= new ItemSlot();
	ItemSlot		m_itemtouchInven = new ItemSlot();
	bool			m_touchdown 	= false;
	int 			m_selectplayer 	= 0;
	/// <summary>
	/// The slot shown in the details area and the target of the upgrade button; it is a shared
	/// ItemSlot object, so upgrading changes the data array in place.
	/// </summary>
	ItemSlot		m_selectslot	= null;
	const int 		ItemArray_First_Index 			= 1;
	const int 		BackPackInfoArray_Frist_Index 	= 161;
	const int 		MagicTicketIdx 					= 153;
	private const int GoldLimit = 999999;
	private const int CatnipLimit = 9999;

	float			m_touchlength = 0f;
	/// <summary>
	/// 1 while a magic ticket target is being chosen, 0 otherwise.
	/// </summary>
	int 			m_mode_magicticket = 0;
	string			m_strMagicTicket = string.Empty;
	#endregion
}

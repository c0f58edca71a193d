/*
 * Runs the item shop panel: it stocks up to sixteen shop slots, shows the inventory slots beside
 * them, and lets the player buy or sell with the Buy and Sell buttons or by dragging an item
 * between the two grids. Awake fills m_shopslot once through exhibitionProduct, OnEnable redraws
 * the panel and selects shop slot 0, and Update polls the touch each frame to select, pick up and
 * drop items. m_sourceslot, m_resultslot and m_itemdrag carry the current selection and the item
 * in hand from frame to frame. An inventory item in hand has 1000 added to its idx so the drop
 * code can tell where it came from. Every purchase or sale changes define._coin and define._inven
 * and is followed by save_information.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIPanelShop : MonoBehaviour
{
	public UIImageButton m_BtnBuy;
	public UIImageButton m_BtnSell;
	
	public UIImageButton[] m_butslot_shop_shop; //! 상점 아이템 판매버튼
	public UIImageButton[] m_butslot_shop_inven; //! 인벤토리 아이템 구입버튼
	public UILabel[] m_shop_gold; //! 0 : 골드,1 : 캣닢,2 : 구입금액,3 : 판매금액
	public UISysFontLabel[] m_shopitemname; //! 선택된 아이템의 이름
	public UISysFontLabel m_shopitemcontents; //! 선택된 아이템의 설명

	public UISprite[] m_shop_players; //! 장착 가능 국민 아이콘
	public UISprite[] m_shop_players_disable; //! 장착 불가 국민 아이콘
	public UISprite m_shop_select; //! 선택된 아이템
	public UISprite m_shop_selecticon; //! 선택된 아이템 아이콘
	public UISprite[] m_shop_valueicon; //! 선택된 아이템 정보
	public UISprite[] m_shop_valueicon_magic; //! 선택된 아이템 정보 : 룬
	public UISysFontLabel[] m_shop_value; //! 선택된 아이템 정보
	public UISysFontLabel[] m_shop_value_magic; //! 선택된 아이템 정보 : 룬
	public UISysFontLabel[] m_shop_value_option; //! 선택된 아이템 정보 : 룬 : 옵션
	public UISprite[] m_shop_itemstate; //! 국민 아이콘 옆에 아이템의 공격력 or 방어력이 높은 상태인지를 표시
	public GameObject[] m_shop_explainboard;

	GameLobby m_lobby;
	
	/// <summary>
	/// Index of the selected or dragged-from slot, in the shop grid or the inventory depending on
	/// what was last touched; the Buy and Sell buttons act on it.
	/// </summary>
	int m_sourceslot;
	/// <summary>
	/// Item in hand during a drag; idx 0 means nothing is held, and items taken from the inventory
	/// carry idx + 1000.
	/// </summary>
	ItemSlot m_itemdrag = new ItemSlot();
	/// <summary>
	/// Shop stock, one entry per shop button; exhibitionProduct leaves no null here, filling unused
	/// slots with idx 0.
	/// </summary>
	ItemSlot[] m_shopslot = new ItemSlot[16];

	bool m_touchdown;
	ItemSlot m_selectslot;
	/// <summary>
	/// Touch code from check_storetouch for the slot pressed at touch start: 0–15 for the shop,
	/// 1000 and up for the inventory, -1 for none.
	/// </summary>
	int m_resultslot = -1;
	/// <summary>
	/// Largest distance from m_touchbegin reached during the current press, in screen units; a drag
	/// starts once it exceeds 15.
	/// </summary>
	float m_touchlength;
	Vector3 m_touchpoint = new Vector3();
	Vector3 m_touchbegin = new Vector3();
	/// <summary>
	/// Bounds of the first lobby camera's widgets, in world space and relative to it, used to map
	/// the touch position to the drag icon's local position.
	/// </summary>
	Vector3 m_boundsScreenMax;
	Vector3 m_boundsScreenMin;
	Vector3 m_boundsWorldMax;
	Vector3 m_boundsWorldMin;


	/// <summary>
	/// Stock chosen at the first build, kept in a static list so later panels show the same items;
	/// exhibitionProduct rolls new stock only while this list is empty.
	/// </summary>
	public static List<aItem> _Update_shoplist = new List<aItem>();
	

	void Awake()
	{
		m_lobby = GameLobby.GetLobby();

		define.Instance.AddClickEventListener(m_BtnBuy.gameObject, onClickShopBuy);
		define.Instance.AddClickEventListener(m_BtnSell.gameObject, onClickShopSell);

		exhibitionProduct();
		
		Bounds p_bounds = NGUIMath.CalculateAbsoluteWidgetBounds(m_lobby.m_cameras[0].transform);
		m_boundsWorldMin = p_bounds.min;
		m_boundsWorldMax = p_bounds.max;

		Bounds p_boundsScreen = NGUIMath.CalculateRelativeWidgetBounds(m_lobby.m_cameras[0].transform);
		m_boundsScreenMax = p_boundsScreen.max;
		m_boundsScreenMin = p_boundsScreen.min;
	}
	
	void Start()
	{
	}

	void OnEnable()
	{
		// Slot 0 is the default source, so the Buy button acts on the first shop slot until
		// something else is touched.
		m_sourceslot = 0;
		m_resultslot = -1;

		// Both equip icon objects stay active while the grids are drawn and are hidden again at
		// the end of OnEnable.
		m_lobby.m_equipicon[0].gameObject.SetActive(true);
		m_lobby.m_equipicon[1].gameObject.SetActive(true);

		for(int i = 0; i < 4; i++) {
			m_shop_itemstate[i].gameObject.SetActive(false);
			m_shop_players_disable[i].gameObject.SetActive(false);
			// Player icons beyond the party size are hidden; the others show charicon plus the
			// two-digit player id, so id 3 gives charicon03.
			if(i >= define._players.Count) {
				m_shop_players[i].gameObject.SetActive(false);
			}
			else {
				m_shop_players[i].gameObject.SetActive(true);
				m_shop_players[i].spriteName = string.Format("charicon{0:00}", define._players[i]);
			}
		}
		set_shoptext();
		show_shop_invendisplay();
		// Shop slot 0 starts selected; if it is empty, set_shopitem_contents returns early and the
		// detail area keeps its old content.
		m_selectslot = m_shopslot[0];
		set_shopitem_contents(m_shopslot[0], m_butslot_shop_shop[0].transform.localPosition, true);

		m_lobby.m_dragitem.gameObject.SetActive(false);
		m_lobby.m_equipicon[0].gameObject.SetActive(false);
		m_lobby.m_equipicon[1].gameObject.SetActive(false);
	}

	void OnDisable()
	{
	}

	// Update is called once per frame
	void Update()
	{
		update_shop();
	}

	/// <summary>
	/// Rolls the shop stock for the current world and stage, or rebuilds it from _Update_shoplist.
	/// Equipment (kind &lt; 12) of exactly the stage's shoprank fills the main pool, and equipment
	/// of rank 8 or more forms the rare pool. Other kinds go to a second pool of rank 1 (worlds
	/// 0–1) or rank 2 (later worlds), or to a third pool of rank 3. A shoprank of 0 leaves every
	/// slot empty.
	/// </summary>
	void exhibitionProduct()
	{
		RegenData r = new RegenData();
		r.read_regen(define._worldno, define._stageno);

		List<aItem> templist = new List<aItem>();
		List<aItem> templisttwo = new List<aItem>();
		List<aItem> templistthree = new List<aItem>();
		List<aItem> templistrare = new List<aItem>();

		if(r.shoprank > 0) {
			if(_Update_shoplist.Count == 0) {
				int resultcount = 0;
				// Range on ints excludes the upper bound, so the main pool contributes 4 to 8
				// items.
				int resultmax = UnityEngine.Random.Range(4, 9);

				foreach(aItem aItem in ItemData.arrays) {
					if(aItem.kind < 12) {
						if(aItem.rank == r.shoprank) {
							templist.Add(aItem);
						}
						else if(aItem.rank >= 8) {
							templistrare.Add(aItem);
						}
					}
					else if(define._worldno < 2 && aItem.rank == 1) {
						templisttwo.Add(aItem);
					}
					else if(define._worldno >= 2 && aItem.rank == 2) {
						templisttwo.Add(aItem);
					}
					else if(aItem.rank == 3) {
						templistthree.Add(aItem);
					}
				}

				while(resultcount < resultmax) {
					int randNo = UnityEngine.Random.Range(0, templist.Count);
					bool equipable = false;
					for(int i = 0; i < define._players.Count; i++) {
						if(m_lobby.check_equip_putenable(define._players[i], templist[randNo].idx)) {
							equipable = true;
							break;
						}
					}
					// A draw that some party member can equip is thrown back half the time; the
					// item stays in the pool and the loop draws again.
					if(equipable && UnityEngine.Random.Range(0, 100) < 50) {
						continue;
					}
					m_shopslot[resultcount] = ItemSlot.create(templist[randNo].idx);
					templist.RemoveAt(randNo);

					// plus is 0–99, and the 21 values 0–20 give a magic upgrade whose tier rises
					// with plus: 0–3 gives 0, 4–7 gives 1, 8–13 gives 2 and 14–20 gives 3, so plus
					// 10 yields tier 2.
					int plus = UnityEngine.Random.Range(0, 100);
					if(plus <= 20) {
						GameLobby.set_magicupgrade(m_shopslot[resultcount], plus <= 3 ? 0 : plus <= 7 ? 1 : plus <= 13 ? 2 : 3);
					}
					
					resultcount++;
				}

				// Next come two items from the second pool, then a 10% chance of one from the
				// third and a 30% chance of one rare item, each placed after the main items.
				for(int i = 0; i < 2; i++) {
					int randNo = UnityEngine.Random.Range(0, templisttwo.Count);

					m_shopslot[resultcount++] = ItemSlot.create(templisttwo[randNo].idx);
					templisttwo.RemoveAt(randNo);
				}
				if(UnityEngine.Random.Range(0, 100) < 10) {
					int randNo = UnityEngine.Random.Range(0, templistthree.Count);

					m_shopslot[resultcount++] = ItemSlot.create(templistthree[randNo].idx);
				}
				if(UnityEngine.Random.Range(0, 100) < 30 && templistrare.Count > 0) {
					int randNo = UnityEngine.Random.Range(0, templistrare.Count);

					m_shopslot[resultcount++] = ItemSlot.create(templistrare[randNo].idx);
				}

				// Stores the chosen items by their data entry; ItemData.arrays is indexed by idx -
				// 1.
				for(int i = 0; i < 16; i++) {
					if(m_shopslot[i] != null) {
						_Update_shoplist.Add(ItemData.arrays[m_shopslot[i].idx - 1]);
					}
				}
			}
			else {
				for(int i = 0; i < _Update_shoplist.Count; i++) {
					m_shopslot[i] = ItemSlot.create(_Update_shoplist[i].idx);
				}
			}
		}

		templist = null;
		templisttwo = null;
		templistthree = null;
		templistrare = null;

		// Any slot still null becomes an empty slot with idx 0, so later code can read idx on all
		// 16.
		for(int i = 0; i < 16; i++) {
			if(m_shopslot[i] == null) {
				m_shopslot[i] = ItemSlot.create(0);
			}
		}
	}

	/// <summary>
	/// Finds the slot under a screen position by raycasting each button collider: inventory slot i
	/// returns 1000 + i, shop slot i returns i, and no hit returns -1. In each pass the inventory
	/// button is tested before the shop button.
	/// </summary>
	int check_storetouch(Vector3 pos)
	{
		RaycastHit hit;
		Ray ray = m_lobby.m_uicamera.camera.ScreenPointToRay(pos);

		for(int i = 0; i < 16; i++) {
			if(m_butslot_shop_inven[i].collider.Raycast(ray, out hit, 100000f)) {
				return 1000 + i;
			}
			if(m_butslot_shop_shop[i].collider.Raycast(ray, out hit, 100000f)) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Per-frame touch handling. When a press begins, the touched slot is selected and shown. Once
	/// the press has moved more than 15 units with a slot selected and nothing in hand, the item is
	/// picked up. On release with an item in hand, the drop target decides the action; while the
	/// press is held, the drag icon follows the touch.
	/// </summary>
	void update_shop()
	{
		if(InputHelper.IsPress) {
			Vector3 p_vector = InputHelper.TouchPos;
			
			if(m_touchdown == false) {
				int slottouch = check_storetouch(p_vector);

				if(slottouch >= 1000) {
					m_lobby.play_wave(0);

					int slot = slottouch - 1000;
					m_resultslot = slottouch;
					m_sourceslot = slot;
					m_selectslot = define._inven[slot];
					set_shopitem_contents(define._inven[slot], m_butslot_shop_inven[slot].transform.localPosition, false);
				}
				else if(slottouch > -1) {
					m_lobby.play_wave(0);

					m_resultslot = slottouch;
					m_sourceslot = slottouch;
					m_selectslot = m_shopslot[slottouch];
					set_shopitem_contents(m_shopslot[slottouch], m_butslot_shop_shop[slottouch].transform.localPosition, true);
				}

				// m_touchdown limits selection to the first frame of a press; it and m_touchlength
				// are reset on release.
				m_touchdown = true;
				m_touchbegin.Set(p_vector.x, p_vector.y, p_vector.z);
			}
			
			m_touchpoint.Set(p_vector.x, p_vector.y, p_vector.z);
			Vector3 p_result = m_touchpoint - m_touchbegin;

			if(p_result.magnitude > m_touchlength) {
				m_touchlength = p_result.magnitude;
			}

			// Requiring m_itemdrag.idx == 0 and an inactive drag icon keeps one press from picking
			// an item up twice.
			if(m_resultslot > -1 && m_touchlength > 15 && m_lobby.m_dragitem.gameObject.activeSelf == false && m_itemdrag.idx == 0) {
				if(m_resultslot >= 1000) {
					onClickSlotInven(m_resultslot - 1000);
				}
				else {
					onClickSlotShop(m_resultslot);
				}
			}
		}
		else {
			m_touchdown = false;
			m_touchlength = 0; 
			m_resultslot = -1;
		}

		// The release is handled after the press block, so m_touchpoint still holds the last
		// pressed position, and that position serves as the drop point.
		if(m_itemdrag.idx > 0) {
			if(InputHelper.IsPress == false) {
				int slottouch = check_storetouch(m_touchpoint);

				if(slottouch >= 1000) {
					m_lobby.play_wave(1);

					int slot = slottouch - 1000;
					// Inventory to inventory: the source slot, emptied at pickup, takes the target
					// slot's item and the target takes the dragged one, which is a swap; dropping
					// back on the source just restores the item.
					if(m_itemdrag.idx >= 1000) {
						if(slot != m_sourceslot) {
							define._inven[m_sourceslot].copy(define._inven[slot]);
							define._inven[slot].copy(m_itemdrag);
						}
						else {
							define._inven[slot].copy(m_itemdrag);
						}
						
						set_shopitem_contents(define._inven[slot], m_butslot_shop_inven[slot].transform.localPosition, false);
					}
					else {
						// Shop to inventory is a purchase, which puts m_itemdrag into the first
						// free inventory slot; the shop slot is cleared only if the purchase
						// succeeded.
						bool result = shop_itembuysell(true, m_shopslot[m_sourceslot]);

						if(result) {
							m_shopslot[m_sourceslot].empty();
						}
					}
					define.Instance.save_information();
				}
				else if(slottouch > -1) {
					m_lobby.play_wave(1);

					// An inventory item dropped on the shop grid is sold, and it was already
					// removed from the inventory at pickup; a shop item dropped here does nothing.
					if(m_itemdrag.idx >= 1000) {
						shop_itembuysell(false, m_itemdrag);

						define.Instance.save_information();
					}
				}
				else if(m_itemdrag.idx >= 1000) {
					define._inven[m_sourceslot].copy(m_itemdrag);
				}

				show_shop_invendisplay();

				m_itemdrag.empty();
				m_lobby.m_dragitem.gameObject.SetActive(false);
			}
			else {
				Vector3 pos = InputHelper.TouchPos;
				pos = m_lobby.m_cameras[0].ScreenToWorldPoint(pos);

				// Maps the touch from the camera's world bounds to its relative widget bounds
				// through GetRatePer and GetRateValue, giving a local position for the drag icon.
				float xRate = define.Instance.GetRatePer(m_boundsWorldMin.x, m_boundsWorldMax.x, pos.x);
				float yRate = define.Instance.GetRatePer(m_boundsWorldMin.y, m_boundsWorldMax.y, pos.y);

				pos.x = define.Instance.GetRateValue(m_boundsScreenMin.x, m_boundsScreenMax.x, xRate);
				pos.y = define.Instance.GetRateValue(m_boundsScreenMin.y, m_boundsScreenMax.y, yRate);
				pos.z = -40;

				m_lobby.m_dragitem.transform.localPosition = pos;
			}
		}
	}

	/// <summary>
	/// Fills the detail area for one slot and moves the selection frame to pos. When isBuy is true
	/// it shows the buy price and the Buy button, otherwise the sell price and the Sell button.
	/// Empty slots (idx &lt; 1) change nothing.
	/// </summary>
	void set_shopitem_contents(ItemSlot item, Vector3 pos, bool isBuy)
	{
		if(item.idx < 1)
			return;

		if(define._syslang == SystemLanguage.English) {
			int fsize = 30;
			m_shopitemname[0].FontSize = fsize;
			m_shopitemname[1].FontSize = fsize;
		}
		else if(define._syslang == SystemLanguage.Japanese) {
			int fsize = 33;
			m_shopitemname[0].FontSize = fsize;
			m_shopitemname[1].FontSize = fsize;
		}

		aItem itemdata = ItemData.arrays[item.idx - 1];

		// String ids: the name uses id idx (1 + idx - 1) and the description uses 161 + idx - 1,
		// so item 5 uses strings 5 and 165.
		m_shopitemname[0].Text = m_shopitemname[1].Text = define.Instance.get_string(1 + itemdata.idx - 1);
		// Equipment with a positive first option value gets a blue name and the option board in
		// place of the plain board.
		m_shopitemname[0].color = m_shopitemname[1].color = (item.opvalue[0] > 0 && itemdata.kind < 12) ? Color.blue : Color.black;
		m_shopitemcontents.Text = define.Instance.get_string(161 + itemdata.idx - 1);
	
		Vector3 p_new = pos;
		p_new.z = -10;
		m_shop_select.transform.localPosition = p_new;
		// Kinds up to 6 and kind 13 use the first equip icon atlas and all others use the second;
		// the same rule recurs wherever an item icon is drawn.
		m_shop_selecticon.atlas = m_lobby.m_equipicon[(itemdata.kind <= 6 || itemdata.kind == 13) ? 0 : 1].atlas;
		m_shop_selecticon.spriteName = itemdata.image;

		if(item.opvalue[0] > 0 && itemdata.kind < 12) {
			m_shop_explainboard[0].SetActive(false);
			m_shop_explainboard[1].SetActive(true);

			m_shop_valueicon_magic[1].spriteName = itemdata.def > 0 ? "shop_item_def" : "shop_item_att";
			m_shop_value_magic[0].Text = "" + itemdata.chp;
			m_shop_value_magic[1].Text = "" + (itemdata.def > 0 ? itemdata.def : itemdata.atk);
			m_shop_valueicon_magic[0].gameObject.SetActive(itemdata.kind < 12);
			m_shop_valueicon_magic[1].gameObject.SetActive(itemdata.kind < 12);
			m_shop_value_magic[0].gameObject.SetActive(itemdata.kind < 12);
			m_shop_value_magic[1].gameObject.SetActive(itemdata.kind < 12);

			// Up to three options are shown, each as string 616 + optype followed by the value and
			// a percent sign; a zero value hides its row.
			for(int i = 0; i < 3; i++) {
				if(item.opvalue[i] > 0) {
					m_shop_value_option[i].gameObject.SetActive(true);
					m_shop_value_option[i].Text = define.Instance.get_string(616 + item.optype[i]) + " " + item.opvalue[i] + "%";
				}
				else {
					m_shop_value_option[i].gameObject.SetActive(false);
				}
			}
		}
		else {
			m_shop_explainboard[0].SetActive(true);
			m_shop_explainboard[1].SetActive(false);

			m_shop_valueicon[1].spriteName = itemdata.def > 0 ? "shop_item_def" : "shop_item_att";
			m_shop_value[0].Text = "" + itemdata.chp;
			m_shop_value[1].Text = "" + (itemdata.def > 0 ? itemdata.def : itemdata.atk);
			m_shop_valueicon[0].gameObject.SetActive(itemdata.kind < 12);
			m_shop_valueicon[1].gameObject.SetActive(itemdata.kind < 12);
			m_shop_value[0].gameObject.SetActive(itemdata.kind < 12);
			m_shop_value[1].gameObject.SetActive(itemdata.kind < 12);

			// The text description is shown only for kinds 12 and up; equipment shows stats
			// instead.
			m_shopitemcontents.gameObject.SetActive(itemdata.kind >= 12);
		}

		if(isBuy) {
			m_shop_gold[2].text = "" + itemdata.get_buyprice(item);
			m_BtnBuy.gameObject.SetActive(true);
			m_BtnSell.gameObject.SetActive(false);
		}
		else {
			m_shop_gold[3].text = "" + itemdata.get_sellprice(item);
			m_BtnBuy.gameObject.SetActive(false);
			m_BtnSell.gameObject.SetActive(true);
		}

		// The level label shows Lv - 1, so level 3 displays "+ 2"; it is hidden at level 1 and for
		// non-equipment.
		m_lobby.m_equipLv.gameObject.SetActive(item.Lv > 1 && itemdata.kind < 12);
		m_lobby.m_equipLv.text = "+ " + (item.Lv - 1);

		int power = (itemdata.def > 0 ? itemdata.def : itemdata.atk);

		for(int i = 0; i < define._players.Count; i++) {
			int idx = define._players[i];
	
			bool equipable = m_lobby.check_equip_putenable(define._players[i], item.idx);
			m_shop_players_disable[i].gameObject.SetActive(equipable == false);

			int inven_power = 0;
			// Equipped items are stored four per character at id * 4 + cls, so character 2's
			// class-1 item is at index 9.
			if(define._playeritem[idx * 4 + itemdata.cls].idx > 0) {
				ItemSlot inven_slot = define._playeritem[idx * 4 + itemdata.cls];
				aItem inven_item = ItemData.arrays[inven_slot.idx - 1];
				inven_power = inven_item.def > 0 ? inven_item.get_def(inven_slot.Lv) : inven_item.get_atk(inven_slot.Lv);
			}

			// stat00 marks an item stronger than the equipped one and stat01 a weaker one; equal
			// power or non-equipment hides the marker. The shop item's power is its base def or
			// atk, while the equipped item's power is scaled by its level.
			if(equipable && power > inven_power && itemdata.kind < 12) {
				m_shop_itemstate[i].gameObject.SetActive(true);
				m_shop_itemstate[i].spriteName = "shop_item_stat00";
			}
			else if(equipable && power < inven_power && itemdata.kind < 12) {
				m_shop_itemstate[i].gameObject.SetActive(true);
				m_shop_itemstate[i].spriteName = "shop_item_stat01";
			}
			else {
				m_shop_itemstate[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Redraws both grids from m_shopslot and define._inven, setting each filled slot's icon and
	/// hiding empty ones through the icon sprite's alpha.
	/// </summary>
	void show_shop_invendisplay()
	{
		for(int i = 0; i < 16; i++) {
			UISprite icon = m_butslot_shop_shop[i].GetComponentInChildren<UISprite>();

			if(m_shopslot[i].idx > 0) {
				aItem itemdata = ItemData.arrays[m_shopslot[i].idx - 1];
				int index = (itemdata.kind <= 6 || itemdata.kind == 13) ? 0 : 1;
				define.Instance.set_image_NGUIImageButtonWithSprite(m_butslot_shop_shop[i], m_lobby.m_equipicon[index], itemdata.image, itemdata.image);
				icon.alpha = 1;
			}
			else {
				icon.alpha = 0;
			}
		}
		for(int i = 0; i < (int)ItemSlot.Type.Size; i++) {
			UISprite icon = m_butslot_shop_inven[i].GetComponentInChildren<UISprite>();

			if(define._inven[i].idx > 0) {
				aItem itemdata = ItemData.arrays[define._inven[i].idx - 1];
				int index = (itemdata.kind <= 6 || itemdata.kind == 13) ? 0 : 1;
				define.Instance.set_image_NGUIImageButtonWithSprite(m_butslot_shop_inven[i], m_lobby.m_equipicon[index], itemdata.image, itemdata.image);
				icon.alpha = 1;
			}
			else {
				icon.alpha = 0;
			}
		}
	}

	void set_shoptext()
	{
		// Clamping limits only the displayed numbers; the balances themselves are untouched.
		int gold = Mathf.Clamp(define._coin, 0, 999999);
		int catnip = Mathf.Clamp(define._catnip, 0, 9999);

		m_shop_gold[0].text = "" + gold;
		m_shop_gold[1].text = "" + catnip;

		m_lobby.set_shoptext();
	}

	/// <summary>
	/// Performs a buy or sell for slot and returns whether it happened, after stripping any +1000
	/// inventory marker from idx. A buy needs enough coin and a free inventory slot; it charges the
	/// buy price and copies m_itemdrag, not slot, into the first empty slot, so callers must load
	/// m_itemdrag first. With too little coin it plays sound 2; with no space it returns false and
	/// charges nothing. A sale credits the sell price and returns true, leaving removal of the item
	/// to the caller.
	/// </summary>
	bool shop_itembuysell(bool isBuy, ItemSlot slot)
	{
		int idx = slot.idx;
		if(idx >= 1000)
			idx -= 1000;
		if(idx == 0)
			return false;

		aItem itemdata = ItemData.arrays[idx - 1];
		if(isBuy) {
			if(define._coin >= itemdata.get_buyprice(slot)) {
				bool isInven = false;
				for(int i = 0; i < 16; i++) {
					if(define._inven[i].idx == 0) {
						isInven = true;
						define._coin -= itemdata.get_buyprice(slot);
						
						set_shoptext();

						define._inven[i].copy(m_itemdrag);
						m_lobby.play_wave(4);
						break;
					}
				}

				if(isInven == false)
					return false;
			}
			else {
				m_lobby.play_wave(2);
				return false;
			}
		}
		else {
			define._coin += itemdata.get_sellprice(slot);

			set_shoptext();

			m_lobby.play_wave(4);
		}

		return true;
	}

	/// <summary>
	/// Buy button: loads the selected shop item into m_itemdrag for shop_itembuysell, clears the
	/// shop slot on success, then empties the hand again.
	/// </summary>
	void onClickShopBuy(GameObject go)
	{
		if(m_sourceslot < 0)
			return;

		m_itemdrag.copy(m_shopslot[m_sourceslot]);
		bool result = shop_itembuysell(true, m_shopslot[m_sourceslot]);

		if(result) {
			m_shopslot[m_sourceslot].empty();
		}

		m_itemdrag.empty();

		define.Instance.save_information();
		show_shop_invendisplay();
	}

	/// <summary>
	/// Sell button: credits the selected inventory item and empties its slot.
	/// </summary>
	void onClickShopSell(GameObject go)
	{
		if(m_sourceslot < 0)
			return;

		shop_itembuysell(false, define._inven[m_sourceslot]);
		define._inven[m_sourceslot].empty();

		define.Instance.save_information();
		show_shop_invendisplay();
	}

	/// <summary>
	/// Starts dragging a shop item: copies it into m_itemdrag and shows the drag icon over its
	/// button; the shop slot stays filled until a purchase succeeds.
	/// </summary>
	void onClickSlotShop(int index)
	{
		if(m_shopslot[index].idx == 0)
			return;

		aItem itemdata = ItemData.arrays[m_shopslot[index].idx - 1];

		m_itemdrag.copy(m_shopslot[index]);

		m_lobby.m_dragitem.atlas = m_lobby.m_equipicon[(itemdata.kind <= 6 || itemdata.kind == 13) ? 0 : 1].atlas;
		m_lobby.m_dragitem.spriteName = itemdata.image;
		m_lobby.m_dragitem.gameObject.SetActive(true);
		m_lobby.m_dragitem.transform.localPosition = m_butslot_shop_shop[index].transform.localPosition;
	}

	/// <summary>
	/// Starts dragging an inventory item: m_itemdrag gets a copy with idx + 1000, and the slot is
	/// emptied at once with its icon hidden, so the drop code must return, swap or sell the item.
	/// </summary>
	void onClickSlotInven(int index)
	{
		if(define._inven[index].idx == 0)
			return;

		aItem itemdata = ItemData.arrays[define._inven[index].idx - 1];

		m_itemdrag.copy(define._inven[index]);
		m_itemdrag.idx += 1000;

		m_lobby.m_dragitem.atlas = m_lobby.m_equipicon[(itemdata.kind <= 6 || itemdata.kind == 13) ? 0 : 1].atlas;
		m_lobby.m_dragitem.spriteName = itemdata.image;
		m_lobby.m_dragitem.gameObject.SetActive(true);
		m_lobby.m_dragitem.transform.localPosition = m_butslot_shop_inven[index].transform.localPosition;

		define._inven[index].empty();

		UISprite icon = m_butslot_shop_inven[index].GetComponentInChildren<UISprite>();
		icon.alpha = 0;
	}
}

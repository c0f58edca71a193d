// Stand-in for the Unity prefabs panel/PanelShop, PanelForge, PanelSkillShop and PanelSelectHero: blank placeholders
// wired to the lobby panels' scripts, the item slots laid out 90 apart where the shop and forge raycast a touch.
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterShops()
	{
		Engine.RegisterPrefab("panel/PanelShop", PanelShop);
		Engine.RegisterPrefab("panel/PanelForge", PanelForge);
		Engine.RegisterPrefab("panel/PanelSkillShop", PanelSkillShop);
		Engine.RegisterPrefab("panel/PanelSelectHero", PanelSelectHero);
	}

	// n image buttons named fmt with i, in rows of `cols` from (x, y).
	static UIImageButton[] SlotButtons(string fmt, Transform p, int n, int cols, float x, float y)
	{
		UIImageButton[] b = new UIImageButton[n];
		for (int i = 0; i < n; i++) b[i] = Kit.ImageButton(string.Format(fmt, i), p, x + i % cols * 90, y - i / cols * 90, 80, 80);
		return b;
	}

	static T ShopPanel<T>(string name) where T : MonoBehaviour
	{
		return Kit.Obj<UIPanel>(name, null).gameObject.AddComponent<T>();
	}

	static GameObject PanelShop()
	{
		UIPanelShop s = ShopPanel<UIPanelShop>("PanelShop");
		Transform t = s.transform;
		s.m_butslot_shop_shop = SlotButtons("butShop{0:00}", t, 16, 4, -420, 200);
		s.m_butslot_shop_inven = SlotButtons("butInven{0:00}", t, 16, 4, 150, 200);
		s.m_BtnBuy = Kit.ImageButton("BtnBuy", t, 0, -250);
		s.m_BtnSell = Kit.ImageButton("BtnSell", t, 100, -250);
		Kit.Button("butBackFromShop", t, 420, 280);
		Kit.Fill(s, t, Len("m_shop_gold", 4, "m_shopitemname", 2, "m_shop_players", 4, "m_shop_players_disable", 4, "m_shop_valueicon", 2,
			"m_shop_valueicon_magic", 2, "m_shop_value", 2, "m_shop_value_magic", 2, "m_shop_value_option", 3, "m_shop_itemstate", 4, "m_shop_explainboard", 2));
		return s.gameObject;
	}

	static GameObject PanelForge()
	{
		UIPanelForge s = ShopPanel<UIPanelForge>("PanelForge");
		Transform t = s.transform;
		s.m_butslot_smith_equip = SlotButtons("butEquip{0}", t, 4, 4, -420, 200);
		s.m_butslot_smith_inven = SlotButtons("butInven{0:00}", t, 16, 4, 150, 200);
		// the magic ticket's targets: a button on each slot that sends its name to onClickSlot_MagicTicket
		for (int i = 0; i < 20; i++) {
			GButton b = Kit.Button(i < 4 ? "butSlot_e" + i : "butSlot_i" + (i - 4), (i < 4 ? s.m_butslot_smith_equip[i] : s.m_butslot_smith_inven[i - 4]).transform, 0, 0, 80, 80).GetComponent<GButton>();
			b.target = s.gameObject;
			b.functionName = "onClickSlot_MagicTicket";
		}
		s.m_smith_players = SlotButtons("butSmithHero{0}", t, 4, 4, -420, -250);
		s.m_smith_upgrade = Kit.ImageButton("butUpgrade", t, 0, -250);
		s.m_BtnEquip = Kit.Button("BtnEquip", t, 100, -250);
		Kit.Button("butBackFromShop", t, 420, 280);
		Kit.Fill(s, t, Len("m_smith_itemstate", 4, "m_smith_gold", 3, "m_smith_hero_disable", 4, "m_smith_equip_disable", 4, "m_smith_itemname", 2,
			"m_smith_valueicon", 2, "m_smith_valueicon_magic", 2, "m_smith_value", 2, "m_smith_value_magic", 2, "m_smith_value_option", 3,
			"m_smith_disable", 16, "m_smith_str_status", 3, "m_smith_explainboard", 2));
		return s.gameObject;
	}

	static GameObject PanelSkillShop()
	{
		UIPanelSkillShop s = ShopPanel<UIPanelSkillShop>("PanelSkillShop");
		Transform t = s.transform;
		s.m_skill_players = SlotButtons("butSkillHero{0}", t, 4, 4, -420, 250);
		s.m_butslot_skill = SlotButtons("butSkill{0:00}", t, 11, 6, -420, 120);
		s.m_skill_upgrade = Kit.ImageButton("butSkillUpgrade", t, 0, -250);
		Kit.Button("butBackToWorld", t, 420, 280);
		Kit.Fill(s, t, Len("m_skill_disable", 11, "m_skill_gold", 3, "m_skill_itemname", 2, "m_skill_selecticon", 2, "m_skill_clsname", 2, "m_skill_lv", 7));
		return s.gameObject;
	}

	static GameObject PanelSelectHero()
	{
		UIPanelSelectHero s = ShopPanel<UIPanelSelectHero>("PanelSelectHero");
		Transform t = s.transform;
		s.m_home_players = SlotButtons("butHomeHero{0}", t, 4, 4, -420, 200);
		s.m_butslot_home_inven = SlotButtons("butHold{0}", t, 10, 5, 0, 200);
		s.m_BtnRoamHeroArrowLeft = Kit.Button("butRoamLeft", t, -200, -150);
		s.m_BtnRoamHeroArrowRight = Kit.Button("butRoamRight", t, 200, -150);
		s.m_BtnEmploy = Kit.Button("butEmploy", t, 0, -250);
		Kit.Button("butBackFromHome", t, 420, 280);
		Kit.Fill(s, t, Len("m_home_itemname", 2, "m_home_heropoints", 3, "m_home_gold", 3, "m_employs", 10));
		return s.gameObject;
	}
}

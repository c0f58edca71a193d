/*
 * WhiteFlash blinks its sprite by toggling alpha in 0.2-second cycles and deactivates its object
 * once the count set by initialize runs out. ItemSlot stores an item index, a level and up to
 * three option pairs, and create fills those options from the ItemData stats.
 */
using UnityEngine;
using System;
using PnixCommon;

public class WhiteFlash : MonoBehaviour {
	public enum FlashType {
		IceAge=0,
		BlueSky=1,
	}
	FlashType m_type;
	int m_maxcount;
	float m_timer;
	Color m_clr = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	SmoothMoves.Sprite m_sprite;

	void Start () {
		m_sprite = GetComponent<SmoothMoves.Sprite>();
		m_timer = 0;
	}

	public void initialize(FlashType type)
	{
		m_timer = 0;
		m_type = type;
		if (m_type == FlashType.IceAge) {
			m_maxcount = 5;
			m_clr = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		} else if (type == FlashType.BlueSky) {
			m_maxcount = 1;
			m_clr = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}

	// Update is called once per frame
	void Update () {
		if (m_type == FlashType.IceAge) {
			m_timer += Time.deltaTime;
			// In each 0.2 s cycle alpha is 0 for the first 0.1 s and then 0.7, so five cycles last
			// about one second.
			m_clr.a = m_timer > 0.1f?0.7f:0.0f;
			if (m_timer > 0.2f) {
				m_timer = 0;
				if (--m_maxcount <= 0)
				{
					m_maxcount = 0;
					gameObject.SetActive(false);
				}
			}
		} else if (m_type == FlashType.BlueSky) {
			m_timer += Time.deltaTime;
			m_clr.a = m_timer > 0.06f?0.5f:0.0f;
			if (m_timer > 0.2f) {
				m_timer = 0;
				if (--m_maxcount <= 0)
				{
					m_maxcount = 0;
					gameObject.SetActive(false);
				}
			}
		}	
		m_sprite.SetColor(m_clr);
	}
}

public class ItemSlot
{
	public enum Type { Size = 16 }
	public int idx;
	public int Lv;
	public int[] optype = new int[3];
	public int[] opvalue = new int[3];
	
	public ItemSlot()
	{
		Lv = 1;
	}
	public void copy(ItemSlot source)
	{
		idx = source.idx;
		// Indices of 1000 or more are stored less 1000, so 1005 becomes 5.
		if (idx >= 1000) idx -= 1000;
		Lv = source.Lv;
		for(int i=0; i<3; i++) {
			this.optype[i] = source.optype[i];
			this.opvalue[i] = source.opvalue[i];
		}
	}
	public void empty()
	{
		idx = 0; Lv = 1;
		empty_option();
	}

	public void empty_option()
	{
		for(int i=0; i<3; i++ ) 
			this.optype[i] = this.opvalue[i] = 0;
	}

	public static ItemSlot create(int idx)
	{
		ItemSlot s = new ItemSlot();
		s.idx = idx;
		if (idx > 0 && idx <= ItemData.arrays.Count) {
			aItem item = ItemData.arrays[idx-1];
			int[] ar = new int[7] {item.attup, item.defup, item.chpup, item.autohp, item.attspeed, item.movspeed, item.cooltime};
			int n, op;
			// Keeps the first three positive stats in array order, with the array position as
			// option type: defup 5, chpup 10 and autohp 3 give types 1, 2 and 3.
			for(op=0, n=0; op < 7; op++) {
				if (ar[op] > 0) {
						s.optype[n] = op;
						s.opvalue[n] = ar[op];
						if (++n >= 3) break;
				}
			}
		}
		return s;
	}

}

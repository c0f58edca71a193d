/*
 * Timed status effect: time counts down to removal, power is the effect's strength, clr tints the
 * wearer while active, and type selects the effect.
 */
using UnityEngine;

public class GTimeEvent
{
	public float time;
	public float power;
	public EType type;
	public Color clr;
	public int source;
	
	public enum EType
	{
		None = 0,
		HolyShield,
		StrongShield,
		SongOfWarrior,
		SongOfPatience,
		SongOfBlessing,
		Sacrifice,
		Unrival,
		Quickness,
		ShadowCut,
		Palsy,
		IceFreeze,
		JumpBegin,
		Jumpping,
		BossSkill_45,
		BossSkill_55,
		PotenPower,
		AttBuff,
		AntiMagic,
		AntiPhysicAtk,
		AntiNearAtk,
		AntiFarAtk,
		AntiHeal
	}
};

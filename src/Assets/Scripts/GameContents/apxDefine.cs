public class apxDefine
{
	// 특수 패시브 스킬 번호 (aSkill.idx) : GPlayer.find_passiveskill 에 그대로 넘긴다
	public class Passive
	{
		public const int AmbidexterityWeapon = 72;	// 던진 칼 면역
		public const int OrcishTrait = 83;			// 어둠불 피해 절반
		public const int Dragonlover = 84;			// 화염탄에 화상
		public const int Intelligence = 86;			// 얼음 +3초
	}
}

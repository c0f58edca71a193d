// GameRuns 와 GameTutorial 에서 쓰는 번호들

// GameRuns.m_snd 의 인덱스
public enum Sound
{
	PredictSkill = 1,
	TouchEnd = 2,
	Victory = 3,
	Select = 26,
}

// 특수 패시브 스킬 번호 (aSkill.idx)
public enum PassiveSkill
{
	Warp = 82,
	ChivalryCount = 89,
}

// 언어 테이블의 줄 번호
public enum SmallTitle
{
	Att0 = 614,		// 대상을 먼저 선택하세요
}

// 액티브 스킬 번호 (aSkill.idx)
public enum ActionSkill
{
	SelfRangeAttackDie = 2,
	SelfRangeAttack = 7,
	CanPrisonSelfRangeAttack = 9,
	NearRangeAttack = 10,
	ScareAndAttack = 11,
	WhiteFlash = 12,
	BadStatusSelfRangeAttack = 16,
	ScareAndCheerSelfAttack = 17,
	BlueFlash = 18,
	GoodBadStatus = 19,
	SelfRangeHeal = 21,
	MoveJump = 25,
	GoodBadStatusRangeHealDel = 27,
	CrowdDamageSelfRangeAttack = 31,
	IncreaceAttackSelfRangeAttack = 32,
	SelfRangeAttackDel = 34,
}

// 게임 공통 상수
public class GameDefine
{
	// 서버 deviceType 값
	public enum ETYPE_OS
	{
		ANDROID = 0,
		IOS = 1,
	}

	// aItem.kind 값 (ItemData.Kind 와 같은 값)
	public static class ITEM_TYPE
	{
		// 무기류 : 0 ~ 6
		public const int Sword = 0;
		public const int Axe = 1;
		public const int Lance = 2;
		public const int Bow = 3;
		public const int Gun = 4;
		public const int Wand = 5;
		public const int Shield = 6;
		// 방어구류 : 7 ~ 11
		public const int Helmet = 7;
		public const int Skill1 = 8;
		public const int Skill2 = 9;
		public const int Skill3 = 10;
		public const int Skill4 = 11;
		// 12 이상은 모든 영웅이 장착 가능 (12 악세사리, 13 매직티켓)
		public const int MagicTicket = 12;
	}
}

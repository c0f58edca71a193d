// 영웅 테이블 한 줄 (ArmyData 가 채운다)
public class aArmy
{
	public int idx;
	public int weapon;		// 기본 장비 (item idx, 1부터)
	public int armor;
	public int shield;
	public int accessory;
	public int chp;
	public int att;
	public int def;
	public int cost;		// 고용 가격
	public int atype;		// 0 근접, 1 힐러, 2 마법, 3 궁수
	public int aggle;
	public float maxidletime;
	public int[] skill = new int[11];	// 0~6 스킬창, 7 발톱, 8 꼬리, 9 드릴, 10 교육
}

// GameLobby.m_snd 의 인덱스
public static class LobbySndType
{
	public const int UISound0 = 0;	// 클릭
	public const int UISound1 = 1;	// 뒤로
	public const int UISound5 = 5;	// 업그레이드
	public const int UISound6 = 6;	// 매직 업그레이드
}

using System;

// 메모리 해킹 방지용 정수 : 값을 인스턴스마다 다른 키로 XOR 해서 보관한다.
public class AntiHackInt
{
	static Random m_random = new Random();

	int m_key;
	int m_value;

	public AntiHackInt(int value)
	{
		lock (m_random) {
			m_key = m_random.Next(1, int.MaxValue);
		}
		Int = value;
	}

	public int Int
	{
		get { return m_value ^ m_key; }
		set { m_value = value ^ m_key; }
	}
}

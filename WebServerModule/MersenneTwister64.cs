/*
 * Produces a repeatable stream of 64-bit values from a seed: the constructor fills a 312-entry
 * state table, and NextUInt64 returns scrambled entries, regenerating the whole table whenever its
 * position wraps to zero.
 */
namespace WebServerModule;


/// ==========================================================
///  
///            Class: MersenneTwister64
/// 
/// ==========================================================
public class MersenneTwister64
{
	private const int N = 312;
	private const int M = 156;
	private const ulong MATRIX_A = 0xB5026F5AA96619E9UL;
	private const ulong UPPER_MASK = 0xFFFFFFFF80000000UL;
	private const ulong LOWER_MASK = 0x7FFFFFFFUL;
	ulong[] mt = new ulong[N];
	/// <summary>
	/// Zero at start, so the first call regenerates the table before reading.
	/// </summary>
	int index;

	public MersenneTwister64(ulong seed)
	{
		Initialize(seed);
	}

	void Initialize(ulong seed)
	{
		mt[0] = seed;
		for (int i = 1; i < N; i++)
		{
			mt[i] = 6364136223846793005UL * (mt[i - 1] ^ (mt[i - 1] >> 62)) + (ulong)i;
		}
	}

	public ulong NextUInt64()
	{
		if (index == 0)
		{
			GenerateNumbers();
		}

		ulong x = mt[index];
		x = x ^ ((x >> 29) & 0x5555555555555555);
		x = x ^ ((x << 17) & 0x71D67FFFEDA60000);
		x = x ^ ((x << 37) & 0xFFF7EEE000000000);
		x = x ^ (x >> 43);

		index = (index + 1) % N;

		return x;
	}

	private void GenerateNumbers()
	{
		for (int i = 0; i < N; i++)
		{
			ulong x = (mt[i] & UPPER_MASK) + (mt[(i + 1) % N] & LOWER_MASK);
			ulong xA = x >> 1;
			if ((x & 1) != 0)
			{
				xA ^= MATRIX_A;
			}
			// Updates in place: from i = 156 on, the entry M ahead was already regenerated in this
			// pass.
			mt[i] = mt[(i + M) % N] ^ xA;
		}
	}
}

/*
 * Maps each generator value into min..max by taking it modulo the range size and adding min.
 */
namespace WebServerModule;


/// ==========================================================
///  
///            Class: UniformIntDistribution
/// 
/// ==========================================================
public class UniformIntDistribution
{
	private readonly MersenneTwister64 mt;
	private readonly int min;
	private readonly int max;

	public UniformIntDistribution(MersenneTwister64 mt, int min, int max)
	{
		this.mt = mt;
		this.min = min;
		this.max = max;
	}

	public int Next()
	{
		// Example: with min 1, max 6 and a raw value of 20, 20 % 6 = 2, so the result is 3.
		return (int)((long)(mt.NextUInt64() % (ulong)((long)max - min + 1)) + min);
	}
}

/*
 * Checks that ServerManager hands out one shared connector until it is disposed. It also pins
 * MersenneTwister64 and UniformIntDistribution to exact outputs.
 */
using WebServerModule;
using Xunit;

namespace WebServerModule.Tests
{
    public class ServerManagerAndRandomTests
    {
        [Fact]
        public void ServerManager_SharesOneConnectorUntilDisposed()
        {
            ServerManager.Load();
            var first = ServerManager.Handle;
            ServerManager.Load();
            Assert.Same(first, ServerManager.Handle);
            ServerManager.Dispose();
            Assert.NotSame(first, ServerManager.Handle);
        }

        [Fact]
        public void MersenneTwister64_GivesKnownSequence()
        {
            var mt = new MersenneTwister64(5489);
            Assert.Equal(14514284786278117030UL, mt.NextUInt64());
            // One value was already read above and this loop reads 9998 more, so the next
            // assertion checks the 10000th output.
            for (int i = 2; i < 10000; i++)
                mt.NextUInt64();
            Assert.Equal(9981545732273789042UL, mt.NextUInt64());
        }

        [Fact]
        public void UniformIntDistribution_MapsModuloIntoRange()
        {
            var raw = new MersenneTwister64(42);
            var dist = new UniformIntDistribution(new MersenneTwister64(42), -3, 3);
            for (int i = 0; i < 1000; i++)
            {
                // The range -3..3 holds 7 values, so each draw is the raw value mod 7 minus 3: a
                // remainder of 0 gives -3 and a remainder of 6 gives 3.
                int expected = (int)(raw.NextUInt64() % 7) - 3;
                Assert.Equal(expected, dist.Next());
            }
            // A range wider than int still maps into min..max.
            var full = new UniformIntDistribution(new MersenneTwister64(1), int.MinValue, int.MaxValue);
            Assert.Equal((int)((long)(new MersenneTwister64(1).NextUInt64() % 4294967296UL) + int.MinValue), full.Next());
        }
    }
}

/*
 * Sizes successive search batches: calls closer together than the latency double the size, and a
 * slower call resets it to the seed.
 */
using System.Diagnostics;
using System.Timers;

namespace ZALNERO.Atlas.Tools.Search
{
    public class TakeCounter
    {
        private readonly Stopwatch stopwatch;
        private int takeCount;

        private const int seedTakeCount = 10;

        private const int maxTakeCount = 100;

        public TakeCounter()
        {
            latency = System.TimeSpan.FromSeconds(0.5);
            stopwatch = new Stopwatch();
            stopwatch.Start();
            takeCount = seedTakeCount;
        }

        private readonly System.TimeSpan latency;

        public TakeCounter(System.TimeSpan latency) : this()
        {
            this.latency = latency;
        }

        /// <summary>
        /// Example with the default 0.5 s latency: rapid calls return 20, 40, 80, then 160 capped
        /// to 100. After a pause longer than 0.5 s, the next call returns 10. The stopwatch runs
        /// from construction, so even a quick first call returns 20.
        /// </summary>
        public int GetTakeCount()
        {
            if (stopwatch.Elapsed > this.latency)
            {
                this.takeCount = seedTakeCount;
            }
            else 
            {
                this.takeCount = this.takeCount * 2;
            }


            if (this.takeCount >= maxTakeCount)
            {
                this.takeCount = maxTakeCount;    
            }

            this.stopwatch.Restart();

            return this.takeCount;
        }
    }
}

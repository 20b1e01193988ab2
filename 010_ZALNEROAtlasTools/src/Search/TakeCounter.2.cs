namespace ZALNERO.Atlas.Tools.Search
{
    using System;
    using System.Diagnostics;
    public class TakeCounter
    {
        private readonly Stopwatch timer;
        private int takeCount;
        private readonly TimeSpan latency;

        public TakeCounter()
        {
            this.latency = TimeSpan.FromSeconds(0.5d);
            this.timer = new Stopwatch();
            this.timer.Start();
            this.takeCount = 10; 
        }

        public TakeCounter(TimeSpan latency):this()
        {
            this.latency = latency;
        }
        public int GetTakeCount()
        {
            // The timer starts in the constructor, so a first call within the latency already
            // returns 20.
            if (timer.Elapsed > latency)
            {
                takeCount = 10;
            }
            else
            {
                takeCount = takeCount*2;
            }

            if (takeCount >= 100)
            {
                takeCount = 100;
            }

            timer.Restart();
            return takeCount;
        }
    }
}

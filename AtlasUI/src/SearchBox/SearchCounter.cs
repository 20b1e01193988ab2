/*
 * Counts searches in progress. Add and Remove change the count under a lock, with Remove never
 * going below zero, and IsSearching reports whether any remain, reading the count without taking
 * the lock.
 */
namespace ZALNERO.Atlas.UI.SearchBox
{
    internal class SearchCounter
    {
        private readonly object reference = new object();
        private int count;
        public void Add()
        {
            lock (this.reference)
            {
                this.count++;
            }
        }

        public void Remove()
        {
            lock (this.reference)
            {
                if (this.count > 0)
                {
                    this.count--;
                }
            }
        }

        public bool IsSearching
        {
            get
            {
                return this.count > 0;
            }
        }
    }
}

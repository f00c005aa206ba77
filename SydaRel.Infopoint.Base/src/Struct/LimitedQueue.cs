/*
 * A queue that drops its oldest item when full, keeping at most Limit items.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    using System.Collections.Generic;

    public class LimitedQueue<T> : Queue<T>
    {
        private int limit = -1;

        public LimitedQueue(int limit)
            : base(limit)
        {
            this.Limit = limit;
        }

        public int Limit
        {
            get { return this.limit; }
            set { this.limit = value; }
        }

        /// <summary>
        /// Hides Queue.Enqueue rather than overriding it, so calls through a Queue&lt;T&gt;
        /// reference skip the limit.
        /// </summary>
        public new void Enqueue(T item)
        {
            if (this.Count >= this.Limit)
            {
                this.Dequeue();
            }

            base.Enqueue(item);
        }
    }
}

/*
 * Holds pending print jobs as (PrintTicketEnum, payload) pairs in one process-wide first-in,
 * first-out queue. The backing queue is created together with the lazy singleton, so every caller
 * reaches it through Instance. Clear drops the pending jobs by swapping in a new, empty queue.
 */
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Concurrent;

namespace DALLALIN.RENRIRA.Android.Business.Utils
{
    public class PrinterQueue
    {
        private static ConcurrentQueue<Tuple<PrintTicketEnum, object>> _queue = null;
        private static object _lock = new object();

        private static PrinterQueue _instance = null;
        public static PrinterQueue Instance
        {
            get
            {
                // Double-checked lock, so concurrent first reads create the queue and the instance
                // only once.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _queue = new ConcurrentQueue<Tuple<PrintTicketEnum, object>>();
                            _instance = new PrinterQueue();
                        }
                    }
                }
                return _instance;
            }
        }

        public void Enqueue(Tuple<PrintTicketEnum, object> data)
        {
            _queue.Enqueue(data);
        }

        public Tuple<PrintTicketEnum, object> Dequeue()
        {
            Tuple<PrintTicketEnum, object> data = null;
            if (_queue.TryDequeue(out data))
            {
                return data;
            }
            // An empty queue gives null rather than throwing, so a consumer can poll in a loop.
            return null;
        }

        public void Clear()
        {
            _queue = new ConcurrentQueue<Tuple<PrintTicketEnum, object>>();
        }
    }
}

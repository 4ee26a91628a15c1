/*
 * Runs posted delegates on a fixed set of background threads that all take from one shared
 * blocking queue. ThreadPoolInit starts the threads once and PostRequest enqueues work. Each
 * worker logs a failed request and moves on to the next.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using FenriTor.Indexus.Common.Handler;

namespace FenriTor.Indexus.Common.Pool
{
    /// <summary>
    /// Worker threads that invoke posted requests one at a time each; what a request throws is logged.
    /// </summary>
    public static class ThreadPoolManagement
    {
        private static readonly BlockingCollection<Tuple<Delegate, object[]>> Requests = new BlockingCollection<Tuple<Delegate, object[]>>();
        private static int started;

        public static void ThreadPoolInit()
        {
            // Exchange lets only the first call start the workers, one per processor; later calls
            // return here.
            if (Interlocked.Exchange(ref started, 1) == 1)
            {
                return;
            }

            for (int i = 0; i < Environment.ProcessorCount; i++)
            {
                new Thread(Work) { IsBackground = true }.Start();
            }
        }

        public static void PostRequest(Delegate request, object[] param)
        {
            Requests.Add(Tuple.Create(request, param));
        }

        private static void Work()
        {
            foreach (var request in Requests.GetConsumingEnumerable())
            {
                try
                {
                    request.Item1.DynamicInvoke(request.Item2);
                }
                catch (Exception e)
                {
                    // DynamicInvoke wraps whatever the target throws, so the inner exception is
                    // logged when present.
                    LogHandler.Error(e.InnerException ?? e);
                }
            }
        }
    }
}

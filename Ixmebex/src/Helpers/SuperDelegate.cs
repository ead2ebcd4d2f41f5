using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// A named event whose subscribers each get the fired EventArgs in batches, at most one call
    /// per subscriber per its rate in ms. A call that is due is made on the firing thread; events
    /// fired before then are collected and delivered from a timer when the rate allows.
    /// </summary>
    public class SuperDelegate
    {
        private readonly string m_sName;
        private readonly List<Subscriber> m_Subscribers = new List<Subscriber>();

        /// <summary>
        /// Creates the event with its name.
        /// </summary>
        public SuperDelegate(string sName)
        {
            m_sName = sName;
        }

        /// <summary>
        /// Adds handler, to be called at most once per nMaxNotifyRateMs (0: on every Fire).
        /// Returns false when it is already subscribed.
        /// </summary>
        public bool SubscribeTo(BaseSuperDelegate handler, long nMaxNotifyRateMs)
        {
            lock (m_Subscribers)
            {
                if (m_Subscribers.Exists(s => s.Handler == handler))
                {
                    return false;
                }
                m_Subscribers.Add(new Subscriber(handler, nMaxNotifyRateMs));
                return true;
            }
        }

        /// <summary>
        /// Removes handler; events still waiting for it are dropped.
        /// </summary>
        public void UnSubscribeTo(BaseSuperDelegate handler)
        {
            lock (m_Subscribers)
            {
                foreach (Subscriber s in m_Subscribers.FindAll(s => s.Handler == handler))
                {
                    lock (s)
                    {
                        if (s.Timer != null)
                        {
                            s.Timer.Dispose();
                        }
                        s.Pending.Clear();
                    }
                }
                m_Subscribers.RemoveAll(s => s.Handler == handler);
            }
        }

        /// <summary>
        /// Queues ea for every subscriber and calls those whose rate allows a call now.
        /// </summary>
        public void Fire(object sender, EventArgs ea)
        {
            Subscriber[] subscribers;
            lock (m_Subscribers)
            {
                subscribers = m_Subscribers.ToArray();
            }
            foreach (Subscriber s in subscribers)
            {
                List<EventArgs> batch = null;
                lock (s)
                {
                    s.Pending.Add(ea);
                    s.Sender = sender;
                    if (s.Timer == null)
                    {
                        long nWaitMs = (s.SinceLastCall == null) ? 0 : s.RateMs - s.SinceLastCall.ElapsedMilliseconds;
                        if (nWaitMs > 0)
                        {
                            s.Timer = new Timer(OnTimer, s, nWaitMs, Timeout.Infinite);
                        }
                        else
                        {
                            batch = s.TakeBatch();
                        }
                    }
                }
                if (batch != null)
                {
                    s.Handler(sender, batch);
                }
            }
        }

        private static void OnTimer(object state)
        {
            Subscriber s = (Subscriber)state;
            List<EventArgs> batch;
            lock (s)
            {
                s.Timer.Dispose();
                s.Timer = null;
                if (s.Pending.Count == 0)
                {
                    return;
                }
                batch = s.TakeBatch();
            }
            s.Handler(s.Sender, batch);
        }

        /// <summary>
        /// One subscriber with its rate and the events waiting for it.
        /// </summary>
        private class Subscriber
        {
            public readonly BaseSuperDelegate Handler;
            public readonly long RateMs;
            public List<EventArgs> Pending = new List<EventArgs>();
            public object Sender;
            public Stopwatch SinceLastCall;
            public Timer Timer;

            public Subscriber(BaseSuperDelegate handler, long nRateMs)
            {
                Handler = handler;
                RateMs = nRateMs;
            }

            /// <summary>
            /// Takes the waiting events and restarts the rate clock.
            /// </summary>
            public List<EventArgs> TakeBatch()
            {
                List<EventArgs> batch = Pending;
                Pending = new List<EventArgs>();
                SinceLastCall = Stopwatch.StartNew();
                return batch;
            }
        }
    }
}

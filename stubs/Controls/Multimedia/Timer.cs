// Stand-in for the third-party Multimedia.Timer (a Windows multimedia timer), written from its
// callers in Generate2: a periodic timer on its own background thread, timed by a Stopwatch.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Multimedia
{
    /// <summary>
    /// How often a Timer ticks once started.
    /// </summary>
    public enum TimerMode
    {
        /// <summary>Tick every Period until stopped.</summary>
        Periodic
    }

    /// <summary>
    /// A millisecond timer that raises Tick on a background thread. Ticks are scheduled on a
    /// steady clock, so lateness does not add up; after a stall longer than a period the missed
    /// ticks are dropped rather than raised in a burst. Ticks never overlap.
    /// </summary>
    public class Timer : Component
    {
        private readonly object m_lock = new object();
        private volatile Thread m_thread;

        /// <summary>
        /// Raised on the timer's thread each time the timer fires.
        /// </summary>
        public event EventHandler Tick;

        /// <summary>
        /// Periodic, the one mode the callers use.
        /// </summary>
        public TimerMode Mode { get; set; } = TimerMode.Periodic;

        /// <summary>
        /// Time between ticks in milliseconds; a change applies from the next tick.
        /// </summary>
        public int Period { get; set; } = 1;

        /// <summary>
        /// Accepted lateness of a tick in milliseconds. The thread waits in whole milliseconds, so
        /// ticks come within about one millisecond of their time.
        /// </summary>
        public int Resolution { get; set; } = 1;

        /// <summary>
        /// True from Start until Stop.
        /// </summary>
        public bool IsRunning => m_thread != null;

        /// <summary>
        /// Starts the timer; the first tick comes one Period later. Does nothing when running.
        /// </summary>
        public void Start()
        {
            lock (m_lock)
            {
                if (m_thread != null)
                {
                    return;
                }
                m_thread = new Thread(Run) { IsBackground = true, Name = "Multimedia.Timer", Priority = ThreadPriority.AboveNormal };
                m_thread.Start();
            }
        }

        /// <summary>
        /// Stops the timer. Called from another thread, it returns once a tick in progress ended.
        /// </summary>
        public void Stop()
        {
            Thread thread;
            lock (m_lock)
            {
                thread = m_thread;
                m_thread = null;
                Monitor.PulseAll(m_lock);
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        /// <summary>
        /// Stops the timer when disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Stop();
            base.Dispose(disposing);
        }

        private void Run()
        {
            Stopwatch clock = Stopwatch.StartNew();
            double due = 0;
            while (true)
            {
                lock (m_lock)
                {
                    due += Period;
                    double wait;
                    while (m_thread == Thread.CurrentThread && (wait = due - clock.Elapsed.TotalMilliseconds) > 0)
                    {
                        Monitor.Wait(m_lock, (int)Math.Ceiling(wait));
                    }
                    if (m_thread != Thread.CurrentThread)
                    {
                        return;
                    }
                }
                Tick?.Invoke(this, EventArgs.Empty);
                due = Math.Max(due, clock.Elapsed.TotalMilliseconds - Period);
            }
        }
    }
}

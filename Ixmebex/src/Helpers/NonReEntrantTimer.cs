using System.Threading;
using System.Timers;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// A periodic timer whose Elapsed handlers never run concurrently with themselves: a tick
    /// that comes while the previous one is still being handled is skipped.
    /// </summary>
    public class NonReEntrantTimer
    {
        private readonly System.Timers.Timer m_Timer;
        private int m_nBusy;

        /// <summary>
        /// Raised on each tick that is not skipped.
        /// </summary>
        public event ElapsedEventHandler Elapsed;

        /// <summary>
        /// Creates a stopped timer with the default interval of 100 ms.
        /// </summary>
        public NonReEntrantTimer() : this(100)
        {
        }

        /// <summary>
        /// Creates a stopped timer with the given interval in ms.
        /// </summary>
        public NonReEntrantTimer(double dIntervalMs)
        {
            m_Timer = new System.Timers.Timer(dIntervalMs);
            m_Timer.Elapsed += OnElapsed;
        }

        /// <summary>
        /// The interval between ticks in ms.
        /// </summary>
        public double Interval
        {
            get { return m_Timer.Interval; }
            set { m_Timer.Interval = value; }
        }

        /// <summary>
        /// Starts ticking.
        /// </summary>
        public void Start()
        {
            m_Timer.Start();
        }

        /// <summary>
        /// Stops ticking; a handler already running finishes.
        /// </summary>
        public void Stop()
        {
            m_Timer.Stop();
        }

        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            if (Interlocked.CompareExchange(ref m_nBusy, 1, 0) != 0)
            {
                return;
            }
            try
            {
                ElapsedEventHandler handler = Elapsed;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            finally
            {
                Interlocked.Exchange(ref m_nBusy, 0);
            }
        }
    }
}

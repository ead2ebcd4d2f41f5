using System;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// A time in 100 ns ticks on the clock of one device, tagged with the UID of that clock
    /// (its originator): 0 means the ticks are already common time, 1 the PC's own clock and -1
    /// a time that conversions pass through unchanged.
    /// </summary>
    [Serializable]
    public struct InstrumentTime
    {
        private readonly long m_nTicks;
        private readonly long m_nOriginator;

        /// <summary>
        /// The invalid time; conversions without a mapping give it and pass it through unchanged.
        /// </summary>
        public static readonly InstrumentTime MinValue = new InstrumentTime(long.MinValue, -1);

        /// <summary>
        /// The latest time, counterpart of CommonTime.MaxValue.
        /// </summary>
        public static readonly InstrumentTime MaxValue = new InstrumentTime(long.MaxValue, -1);

        /// <summary>
        /// Creates a time of nTicks on the clock of nOriginator.
        /// </summary>
        public InstrumentTime(long nTicks, long nOriginator)
        {
            m_nTicks = nTicks;
            m_nOriginator = nOriginator;
        }

        /// <summary>
        /// The time in 100 ns ticks of the originator's clock.
        /// </summary>
        public long Ticks
        {
            get { return m_nTicks; }
        }

        /// <summary>
        /// The UID of the clock the ticks belong to.
        /// </summary>
        public long Originator
        {
            get { return m_nOriginator; }
        }

        /// <summary>
        /// False for MinValue, true otherwise.
        /// </summary>
        public bool IsValid
        {
            get { return this != MinValue; }
        }

        /// <summary>
        /// Moves the time forward by a span, on the same clock.
        /// </summary>
        public static InstrumentTime operator +(InstrumentTime a, TimeSpan b)
        {
            return new InstrumentTime(a.m_nTicks + b.Ticks, a.m_nOriginator);
        }

        /// <summary>
        /// Moves the time back by a span, on the same clock.
        /// </summary>
        public static InstrumentTime operator -(InstrumentTime a, TimeSpan b)
        {
            return new InstrumentTime(a.m_nTicks - b.Ticks, a.m_nOriginator);
        }

        /// <summary>
        /// Equal when both ticks and originator are equal.
        /// </summary>
        public static bool operator ==(InstrumentTime a, InstrumentTime b)
        {
            return a.m_nTicks == b.m_nTicks && a.m_nOriginator == b.m_nOriginator;
        }

        /// <summary>
        /// Not equal when ticks or originator differ.
        /// </summary>
        public static bool operator !=(InstrumentTime a, InstrumentTime b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator <(InstrumentTime a, InstrumentTime b)
        {
            return a.m_nTicks < b.m_nTicks;
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator >(InstrumentTime a, InstrumentTime b)
        {
            return a.m_nTicks > b.m_nTicks;
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator <=(InstrumentTime a, InstrumentTime b)
        {
            return a.m_nTicks <= b.m_nTicks;
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator >=(InstrumentTime a, InstrumentTime b)
        {
            return a.m_nTicks >= b.m_nTicks;
        }

        /// <summary>
        /// Value equality, as ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is InstrumentTime && this == (InstrumentTime)obj;
        }

        /// <summary>
        /// Hash of ticks and originator.
        /// </summary>
        public override int GetHashCode()
        {
            return m_nTicks.GetHashCode() ^ m_nOriginator.GetHashCode();
        }
    }
}

using System;
using System.Diagnostics;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// A time in 100 ns ticks on the PC's steady clock (the performance counter), counted from
    /// when this type was first used. As an InstrumentTime its originator is 1. Adding or
    /// subtracting stops at MinValue and MaxValue instead of wrapping round.
    /// </summary>
    [Serializable]
    public struct PCInstrumentTime
    {
        private static readonly long m_nStartCount = Stopwatch.GetTimestamp();
        private static readonly long m_nStartUtcTicks = DateTime.UtcNow.Ticks;
        private readonly long m_nTicks;

        /// <summary>
        /// The earliest time, used as "never".
        /// </summary>
        public static readonly PCInstrumentTime MinValue = new PCInstrumentTime(long.MinValue);

        /// <summary>
        /// The latest time, used as "not yet".
        /// </summary>
        public static readonly PCInstrumentTime MaxValue = new PCInstrumentTime(long.MaxValue);

        /// <summary>
        /// Creates a PC time of nTicks.
        /// </summary>
        public PCInstrumentTime(long nTicks)
        {
            m_nTicks = nTicks;
        }

        /// <summary>
        /// The time in 100 ns ticks.
        /// </summary>
        public long Ticks
        {
            get { return m_nTicks; }
        }

        /// <summary>
        /// The current PC time: the performance counter (Stopwatch reads QueryPerformanceCounter on
        /// Windows) since first use, scaled to 100 ns ticks.
        /// </summary>
        public static PCInstrumentTime Now
        {
            get
            {
                long nCount = Stopwatch.GetTimestamp() - m_nStartCount;
                long nFrequency = Stopwatch.Frequency;
                // Whole seconds and the remainder are scaled apart so the product cannot overflow.
                return new PCInstrumentTime(nCount / nFrequency * TimeSpan.TicksPerSecond
                    + nCount % nFrequency * TimeSpan.TicksPerSecond / nFrequency);
            }
        }

        /// <summary>
        /// The UTC ticks read when the clock started: added to a PC time it gives approximate UTC.
        /// </summary>
        public static long InitialCommonTimeOffsetTicks
        {
            get { return m_nStartUtcTicks; }
        }

        /// <summary>
        /// a + b, stopping at long.MinValue or long.MaxValue instead of wrapping round.
        /// </summary>
        private static long Add(long a, long b)
        {
            long nSum = unchecked(a + b);
            // Overflow: both operands have one sign and the sum has the other.
            return ((a ^ nSum) & (b ^ nSum)) < 0 ? (a < 0 ? long.MinValue : long.MaxValue) : nSum;
        }

        /// <summary>
        /// a - b, stopping at long.MinValue or long.MaxValue instead of wrapping round.
        /// </summary>
        private static long Subtract(long a, long b)
        {
            long nDiff = unchecked(a - b);
            // Overflow: the operands differ in sign and the difference has the sign of b.
            return ((a ^ b) & (a ^ nDiff)) < 0 ? (a < 0 ? long.MinValue : long.MaxValue) : nDiff;
        }

        /// <summary>
        /// Moves the time forward by a span, saturating at MaxValue.
        /// </summary>
        public static PCInstrumentTime operator +(PCInstrumentTime a, TimeSpan b)
        {
            return new PCInstrumentTime(Add(a.m_nTicks, b.Ticks));
        }

        /// <summary>
        /// Moves the time back by a span, saturating at MinValue.
        /// </summary>
        public static PCInstrumentTime operator -(PCInstrumentTime a, TimeSpan b)
        {
            return new PCInstrumentTime(Subtract(a.m_nTicks, b.Ticks));
        }

        /// <summary>
        /// The span from b to a, saturating at TimeSpan.MinValue and MaxValue.
        /// </summary>
        public static TimeSpan operator -(PCInstrumentTime a, PCInstrumentTime b)
        {
            return new TimeSpan(Subtract(a.m_nTicks, b.m_nTicks));
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator ==(PCInstrumentTime a, PCInstrumentTime b)
        {
            return a.m_nTicks == b.m_nTicks;
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator !=(PCInstrumentTime a, PCInstrumentTime b)
        {
            return a.m_nTicks != b.m_nTicks;
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator <(PCInstrumentTime a, PCInstrumentTime b)
        {
            return a.m_nTicks < b.m_nTicks;
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator >(PCInstrumentTime a, PCInstrumentTime b)
        {
            return a.m_nTicks > b.m_nTicks;
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator <=(PCInstrumentTime a, PCInstrumentTime b)
        {
            return a.m_nTicks <= b.m_nTicks;
        }

        /// <summary>
        /// Compares the ticks.
        /// </summary>
        public static bool operator >=(PCInstrumentTime a, PCInstrumentTime b)
        {
            return a.m_nTicks >= b.m_nTicks;
        }

        /// <summary>
        /// A PC time is an instrument time of the PC's clock, originator 1.
        /// </summary>
        public static implicit operator InstrumentTime(PCInstrumentTime t)
        {
            return new InstrumentTime(t.m_nTicks, 1);
        }

        /// <summary>
        /// Takes back an instrument time of the PC's clock; InstrumentTime.MinValue becomes
        /// MinValue, and any other originator than 1 throws InvalidCastException.
        /// </summary>
        public static explicit operator PCInstrumentTime(InstrumentTime t)
        {
            if (t == InstrumentTime.MinValue)
                return MinValue;
            if (t.Originator != 1)
                throw new InvalidCastException("Instrument time of originator " + t.Originator + " is not PC time");
            return new PCInstrumentTime(t.Ticks);
        }

        /// <summary>
        /// Value equality, as ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is PCInstrumentTime && this == (PCInstrumentTime)obj;
        }

        /// <summary>
        /// Hash of the ticks.
        /// </summary>
        public override int GetHashCode()
        {
            return m_nTicks.GetHashCode();
        }
    }
}

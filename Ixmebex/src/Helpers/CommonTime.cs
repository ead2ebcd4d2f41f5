using System;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// A time on the system's common, UTC-like timescale in 100 ns ticks, as DateTime counts them.
    /// MinValue is the invalid time ("CommonTime.Invalid"); a copy can be marked valid.
    /// </summary>
    [Serializable]
    public struct CommonTime
    {
        private readonly long m_nTicks;
        private bool m_bIsValid;

        /// <summary>
        /// The invalid time, at DateTime.MinValue's ticks.
        /// </summary>
        public static readonly CommonTime MinValue = new CommonTime();

        /// <summary>
        /// The latest time, at DateTime.MaxValue's ticks.
        /// </summary>
        public static readonly CommonTime MaxValue = new CommonTime(DateTime.MaxValue.Ticks);

        /// <summary>
        /// Creates a valid common time of nTicks.
        /// </summary>
        public CommonTime(long nTicks)
        {
            m_nTicks = nTicks;
            m_bIsValid = true;
        }

        /// <summary>
        /// Creates a valid common time from the ticks of dt.
        /// </summary>
        public CommonTime(DateTime dt) : this(dt.Ticks)
        {
        }

        /// <summary>
        /// The time in 100 ns ticks.
        /// </summary>
        public long Ticks
        {
            get { return m_nTicks; }
        }

        /// <summary>
        /// True when the time comes from a conversion or a clock; false for MinValue.
        /// </summary>
        public bool IsValid
        {
            get { return m_bIsValid; }
            set { m_bIsValid = value; }
        }

        /// <summary>
        /// The year.
        /// </summary>
        public int Year
        {
            get { return new DateTime(m_nTicks).Year; }
        }

        /// <summary>
        /// The month, 1 to 12.
        /// </summary>
        public int Month
        {
            get { return new DateTime(m_nTicks).Month; }
        }

        /// <summary>
        /// The day of the month.
        /// </summary>
        public int Day
        {
            get { return new DateTime(m_nTicks).Day; }
        }

        /// <summary>
        /// The hour, 0 to 23.
        /// </summary>
        public int Hour
        {
            get { return new DateTime(m_nTicks).Hour; }
        }

        /// <summary>
        /// The minute, 0 to 59.
        /// </summary>
        public int Minute
        {
            get { return new DateTime(m_nTicks).Minute; }
        }

        /// <summary>
        /// The second, 0 to 59.
        /// </summary>
        public int Second
        {
            get { return new DateTime(m_nTicks).Second; }
        }

        /// <summary>
        /// The time formatted with a DateTime format string.
        /// </summary>
        public string ToString(string format)
        {
            return new DateTime(m_nTicks).ToString(format);
        }

        /// <summary>
        /// Equal when the ticks are equal.
        /// </summary>
        public static bool operator ==(CommonTime a, CommonTime b)
        {
            return a.m_nTicks == b.m_nTicks;
        }

        /// <summary>
        /// Not equal when the ticks differ.
        /// </summary>
        public static bool operator !=(CommonTime a, CommonTime b)
        {
            return a.m_nTicks != b.m_nTicks;
        }

        /// <summary>
        /// Value equality, as ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is CommonTime && this == (CommonTime)obj;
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

/*
 * Supplies time for the generator as an ITimeProvider. It combines a static clock built on the
 * Windows performance counter, a per-instance offset between instrument and UTC time fed by
 * NewTimeOffsetHandler, and one registered callback that SendTMS fires. The static constructor
 * reads the counter and the UTC clock at the same moment. Now then reports 100-ns ticks elapsed
 * since that counter reading, and InitialCommonTimeOffsetTicks returns the UTC time taken with it.
 * Many of the remaining interface members return fixed answers or have empty bodies.
 */
using System;
using Ixmebex.Time;
using System.Numerics;
using Ixmebex.Helpers;

namespace Generate2
{
    public class GenerateTimeProvider : ITimeProvider
    {
        /// <summary>
        /// Set by NewTimeOffsetHandler to PC ticks minus instrument ticks at the last update;
        /// Int64.MinValue until the first update.
        /// </summary>
        private long m_LatestDifference = Int64.MinValue;
        private PCInstrumentTime m_LatestNSHUpdate = PCInstrumentTime.MinValue;
        /// <summary>
        /// Starts at MaxValue, so the first update below it sets m_NSHtoUTCoffset; after that the
        /// offset is set again only when instrument time goes backwards.
        /// </summary>
        private InstrumentTime m_LatestNSHTime = InstrumentTime.MaxValue;
        private long m_NSHtoUTCoffset = Int64.MinValue;
        /// <summary>
        /// These hold the counter ticks per second and the counter and UTC readings taken together
        /// in the static constructor; the counter reading is stored already converted to 100-ns
        /// ticks.
        /// </summary>
        private static readonly long m_nFrequencyReference;
        private static readonly long m_nRefQPCTicks;
        private static readonly long m_nRefUTCTicks;

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        static GenerateTimeProvider()
        {
            m_nFrequencyReference = -1;
            m_nRefQPCTicks = -1;
            m_nRefUTCTicks = 0;
            // The counter and UTC clock are read back to back so both references mark the same
            // instant; if the frequency query reports failure, both references keep the values set
            // above.
            if (QueryPerformanceFrequency(out m_nFrequencyReference))
            {
                long performanceCount;
                QueryPerformanceCounter(out performanceCount);
                long utcTicks = DateTime.UtcNow.Ticks;
                m_nRefQPCTicks = MulDiv64(performanceCount, TimeSpan.TicksPerSecond, m_nFrequencyReference);
                m_nRefUTCTicks = utcTicks;
            }
        }

        public static PCInstrumentTime Now
        {
            get
            {
                long performanceCount;
                QueryPerformanceCounter(out performanceCount);
                // Converts the raw count to 100-ns ticks and subtracts the reference, so the
                // result counts from type initialisation; at 3,000,000 counts per second, a count
                // of 6,000,000 gives 20,000,000 ticks (2 s) before the subtraction.
                return new PCInstrumentTime(MulDiv64(performanceCount, TimeSpan.TicksPerSecond, m_nFrequencyReference) - m_nRefQPCTicks);
            }
        }

        /// <summary>
        /// Computes Operand * Multiplier / Divisor in BigInteger so the product may exceed the long
        /// range before dividing; the quotient truncates toward zero, and the cast back throws
        /// OverflowException if it does not fit in a long.
        /// </summary>
        private static long MulDiv64(long Operand, long Multiplier, long Divisor)
        {
            BigInteger operand = Operand;
            BigInteger multiplier = Multiplier;
            BigInteger divisor = Divisor;
            return (long)((operand * multiplier) / divisor);
        }

        /// <summary>
        /// UTC ticks captured with the counter reference; adding the elapsed ticks that Now counts
        /// estimates the current UTC time.
        /// </summary>
        public static long InitialCommonTimeOffsetTicks
        {
            get
            {
                return m_nRefUTCTicks;
            }
        }
    
        private RequestTimeOffsetFromTimeOriginatorDelegate m_TMSrequest = null;
        public ETimeSource TimeSource
        {
            get;
        }

        /// <summary>
        /// Calls the delegate last passed to RegisterTimeOriginator; does nothing if none is
        /// registered or it was deregistered.
        /// </summary>
        public void SendTMS()
        {
            if (m_TMSrequest != null)
            {
                m_TMSrequest();
            }
        }

        public int PCSystemTimeUpdateIntervalMinutes
        {
            get;
            set;
        }

        public double MaximumTimeOffsetAcceptanceThresholdMs
        {
            get;
            set;
        }

        public bool HaveNshOrEsh
        {
            get;
            set;
        }

        public CommonTime GetApproximateCommonTime()
        {
            return new CommonTime(DateTime.UtcNow);
        }

        public void NSHTimeSetFromPC()
        {
        }

        public bool IsPTPEstablished()
        {
            return true;
        }

        public bool IsPTPConnected()
        {
            return true;
        }

        public void StartPTP(string sIPaddress)
        {
        }

        public void StopPTP()
        {
        }

        public ETimeSource GetStratum()
        {
            return ETimeSource.NSHPC;
        }

        public bool IsTimeStable()
        {
            return true;
        }

        public bool IsNshOrEshTimeStable()
        {
            return true;
        }

        public void SetUTCSynchronisedFlag(bool bUTCSynchronised)
        {
        }

        public bool IsUTCSynchronised()
        {
            return true;
        }

        public void SetTimeSource(ETimeSource timeSource)
        {
        }

        #region ITimeOffsetUpdateHandler Members

        /// <summary>
        /// Forwards only the originator, instrument time and common time; the arrival times and the
        /// source flag are dropped.
        /// </summary>
        public void NewTimeOffsetHandler(long timeOriginatorUID, InstrumentTime instrumentTime, CommonTime commonTime, InstrumentTime timeOfArrival, bool bFromNSH, PCInstrumentTime? pcTimeOfArrival = null)
        {
            NewTimeOffsetHandler(timeOriginatorUID, instrumentTime, commonTime);
        }
    
        public void NewTimeOffsetHandler(long timeOriginatorUID, InstrumentTime instrumentTime, CommonTime commonTime)
        {
            m_LatestNSHUpdate = PCInstrumentTime.Now;
            m_LatestDifference = m_LatestNSHUpdate.Ticks - instrumentTime.Ticks;
            if (instrumentTime < m_LatestNSHTime)
            {
                // The offset is truncated toward zero to whole seconds: a raw difference of
                // 25,000,000 ticks gives 2 * 10,000,000 = 20,000,000, and -25,000,000 gives
                // -20,000,000.
                m_NSHtoUTCoffset = ((DateTime.UtcNow.Ticks - instrumentTime.Ticks) / TimeSpan.TicksPerSecond) * TimeSpan.TicksPerSecond;
            }
            m_LatestNSHTime = instrumentTime;
        }
        public DateTime ConvertNSHTimeToUTC(InstrumentTime it)
        {
            // Adds the offset from the last backward step to the instrument ticks; before any
            // update the offset is still Int64.MinValue.
            return new DateTime(m_NSHtoUTCoffset + it.Ticks, DateTimeKind.Utc);
        }
        public long LatestDifference
        {
            get
            {
                return m_LatestDifference;
            }
        }
        public PCInstrumentTime LatestNSHUpdate
        {
            get
            {
                return m_LatestNSHUpdate;
            }
        }
        public InstrumentTime LatestNSHTime
        {
            get
            {
                return m_LatestNSHTime;
            }
        }
        
        #endregion

        #region ITimeOriginator Members

        /// <summary>
        /// Only one delegate is kept: a later registration replaces the earlier one whatever
        /// deviceUID is, and DeregisterTimeOriginator clears it for any UID.
        /// </summary>
        public void RegisterTimeOriginator(long deviceUID, RequestTimeOffsetFromTimeOriginatorDelegate requestTimeOffsetDelegate)
        {
            m_TMSrequest = requestTimeOffsetDelegate;
        }

        public void DeregisterTimeOriginator(long deviceUID)
        {
            m_TMSrequest = null;
        }

        #endregion
    
        public void OverrideCommonTime(InstrumentTime toa, long timeOriginatorUID, InstrumentTime instrumentTime, CommonTime commonTime)
        {
        }

        public void NshOrEshSyncReceived()
        {
        }

        public void SetCommonTimeOriginator(long instanceUIDValue)
        {
        }

        public void SetNshSyncStatusUtc(bool utcSyncStatus)
        {
        }
    }
}

using System;
using System.Collections.Generic;

using Ixmebex.Helpers;

namespace Ixmebex.Time
{
    /// <summary>
    /// Converter for all types of time supported by the system
    /// </summary>
    public class TimeConverter : ITimeConverter
    {
        /// <summary>
        /// Maps a time originator UID to the tick offset that is added to its instrument ticks to
        /// give common ticks. An offset of long.MinValue means the originator is known but has no
        /// usable offset.
        /// </summary>
        Dictionary<long, long> m_TimeOffsets = new Dictionary<long, long>();

        /// <summary>
        /// The source timestamp has a known origin and it contains no information about it's offset from any other timestamp 
        /// that originates from anywhere else.
        /// 
        /// This information is used to allow us to convert from source timestamp to common timestamp
        /// </summary>
        public Dictionary<long, long> TimeOffsets
        {
            // Returns a copy taken under the read lock, so callers can enumerate or change it
            // without affecting the live mapping.
            get
            {
                Dictionary<long, long> offsets = new Dictionary<long, long>();
                using (m_TimeOffsetsLock.EnterRead())
                {
                    foreach (KeyValuePair<long, long> kvp in m_TimeOffsets)
                        offsets.Add(kvp.Key, kvp.Value);
                }
                return offsets;
            }
            set
            {
                // The new dictionary is built outside the lock and then swapped in whole, so
                // readers see either the old or the new mapping and never a partly filled one. A
                // null value throws here before the lock is taken.
                Dictionary<long, long> offsets = new Dictionary<long, long>();
                foreach (KeyValuePair<long, long> kvp in value)
                    offsets.Add(kvp.Key, kvp.Value);
                using (m_TimeOffsetsLock.EnterWrite(33000))
                {
                    m_TimeOffsets = offsets;
                }
            }
        }

        /// <summary>
        /// Guards m_TimeOffsets; every lookup takes the read lock, and only the whole-dictionary
        /// swap in the setter takes the write lock.
        /// </summary>
        LevelledReaderWriterLockSlim m_TimeOffsetsLock = new LevelledReaderWriterLockSlim(-1, "TimeOffsetsLock");

        /// <summary>
        /// Convert from generic instrument time to pc instrument time
        /// 
        /// Uses this clock as the reference. Required by MSS to convert from
        /// NSH's instrument time to the MSS clock instrument time
        /// </summary>
        /// <param name="timeIn"></param>
        /// <returns>Time in the new time, can be InstrumentTime.Invalid if there is no mapping to the common mapping</returns>
        public PCInstrumentTime ConvertToPCInstrumentTime(InstrumentTime timeIn)
        {
            // UID 1 is the PC's own clock, so this is the general conversion with the PC as
            // target; the cast assumes the result converts to PCInstrumentTime.
            return (PCInstrumentTime)ConvertToInstrumentTime(timeIn, 1);
        }

        /// <summary>
        /// Convert InstrumentTime to an instrument time from another, generic instrument
        /// If it matches the timeOriginUID that was passed in then timeIn is returned.
        /// Otherwise the offset is applied and the resulting time in the desired time referenc is returned.
        /// </summary>
        /// <param name="timeIn"></param>
        /// <param name="timeOriginUID"></param>
        /// <returns>The InstrumentTime in the desired instrument time referenc or InstrumentTime.Invalid if there is no mapping to the desired mapping</returns>
        public InstrumentTime ConvertToInstrumentTime(InstrumentTime timeIn, long timeOriginUID)
        {
            // An originator of -1 is passed through untouched, even when the target UID differs.
            if(timeIn.Originator == -1L)
                return timeIn;

            // Stays MinValue, which callers treat as invalid, whenever a needed offset is missing
            // or is long.MinValue.
            InstrumentTime timeOut = InstrumentTime.MinValue;
            // Originator 0 counts as common time itself, with an implied offset of zero. Example:
            // with an offset of 500 for UID 7, common 1000 becomes 500 on UID 7, and 500 on UID 7
            // becomes common 1000.
            if (timeIn.Originator == timeOriginUID)
                timeOut = timeIn;
            // Shortcut for any instrument time. The timestamps supplied by the nsh times the timeOriginUID ends with 4f anyway.
            else if (timeIn.Originator == 0L)
            {
                // If the timeOriginUID is unknown then we don't know what the offset should be, so ignore this request
                long toUIDOffset = long.MinValue;
                using (m_TimeOffsetsLock.EnterRead())
                {
                    if (m_TimeOffsets.TryGetValue(timeOriginUID, out toUIDOffset) && toUIDOffset != long.MinValue)
                        timeOut = new InstrumentTime(timeIn.Ticks - toUIDOffset, timeOriginUID);
                }
            }
            else if (timeOriginUID == 0L)
            {
                // If the timeIn's originator is unknown then we don't know what the offset should be, so ignore this request
                long timeInOffset = long.MinValue;
                using (m_TimeOffsetsLock.EnterRead())
                {
                    if (m_TimeOffsets.TryGetValue(timeIn.Originator, out timeInOffset) && timeInOffset != long.MinValue)
                        timeOut = new InstrumentTime(timeIn.Ticks + timeInOffset, timeOriginUID);
                }
            }
            else
            {
                // For two real UIDs the time goes through common time: add the source offset, then
                // take away the target offset. Example: 1000 with a source offset of 300 and a
                // target offset of 100 gives 1200.
                long fromUIDOffset = long.MinValue;
                long toUIDOffset = long.MinValue;
                using (m_TimeOffsetsLock.EnterRead())
                {
                    // If the timeIn's originator is unknown then we don't know what the offset should be
                    // If the timeOriginUID is unknown then we don't know what the offset should be
                    // either of these applying means we must ingore this request
                    if (m_TimeOffsets.TryGetValue(timeOriginUID, out toUIDOffset) && m_TimeOffsets.TryGetValue(timeIn.Originator, out fromUIDOffset) 
                        && toUIDOffset != long.MinValue && fromUIDOffset != long.MinValue )
                        timeOut = new InstrumentTime((timeIn.Ticks + fromUIDOffset) - toUIDOffset, timeOriginUID);
                }
            }
            return timeOut;
        }

        /// <summary>
        /// Convert InstrumentTime to an instrument time from another, generic instrument
        /// If it matches the timeOriginUID that was passed in then timeIn is returned.
        /// Otherwise the offset is applied and the resulting time in the desired time referenc is returned.
        /// </summary>
        /// <param name="timeIn"></param>
        /// <param name="timeOriginUID"></param>
        /// <returns>The PCInstrumentTime in the desired instrument time referenc or PCInstrumentTime.Invalid if there is no mapping to the desired mapping</returns>
        public InstrumentTime ConvertToInstrumentTime(PCInstrumentTime timeIn, long timeOriginUID)
        {
            // The PCInstrumentTime overload only casts and delegates, so both overloads follow the
            // same rules.
            return ConvertToInstrumentTime((InstrumentTime)timeIn, timeOriginUID);
        }

        /// <summary>
        /// Convert a CommonTime into the current PC instrument time
        /// 
        /// Uses this clock as the reference.
        /// </summary>
        /// <returns>The PCInstrumentTime in the PC instrument time reference</returns>
        public PCInstrumentTime ConvertToPCInstrumentTime(CommonTime timeIn)
        {
            return (PCInstrumentTime)ConvertToInstrumentTime(timeIn, 1);
        }

        /// <summary>
        /// Convert a CommonTime into an InstrumentTime in the desired instrument time 
        /// If a mapping does not exist that InstrumentTime will be set to InstrumentTime.Invalid
        /// Note that this should only be called from the Time Originator's TimeProvider or from a system that has a timestamp
        /// that is defined as being from the time originator.
        /// </summary>
        /// <param name="timeIn">Time in our common timestamp</param>
        /// <param name="timeOriginUID">The timeOriginUID of the instrument time to return</param>
        /// <returns>The InstrumentTime in the desired instrument time</returns>
        public InstrumentTime ConvertToInstrumentTime(CommonTime timeIn, long timeOriginUID)
        {
            // MinValue and MaxValue act as sentinels and map to the matching extreme, never
            // through an offset that would overflow them.
            if (timeIn == CommonTime.MinValue)
                return InstrumentTime.MinValue;
            if (timeIn == CommonTime.MaxValue)
                return InstrumentTime.MaxValue;
            InstrumentTime timeOut = InstrumentTime.MinValue;
            // UID 0 means common time, so the ticks are copied unchanged.
            if (timeOriginUID == 0L)
                timeOut = new InstrumentTime(timeIn.Ticks, timeOriginUID);
            else
            {
                long toUIDOffset = long.MinValue;
                using (m_TimeOffsetsLock.EnterRead())
                {
                    // If timeOriginUID is not in the mapping we don't know how valid the conversion is.
                    if (m_TimeOffsets.TryGetValue(timeOriginUID, out toUIDOffset) && toUIDOffset != long.MinValue)
                        timeOut = new InstrumentTime(timeIn.Ticks - toUIDOffset, timeOriginUID);
                }
            }
            return timeOut;
        }

        /// <summary>
        /// Convert from an InstrumentTime to a CommonTime.
        /// Note that this should only be called from the Time Originator's TimeProvider or from a system that has a timestamp
        /// that is defined as being from the time originator.
        /// </summary>
        /// <param name="instTime">InstrumentTime in the time referenec provided by the timeOriginator</param>
        /// <returns>The CommonTime or CommonTime.Invalid if there is no mapping to the the default CommonTime instrument</returns>
        public CommonTime ConvertToCommonTime(InstrumentTime instTime)
        {
            if (instTime == InstrumentTime.MinValue)
                return CommonTime.MinValue;
            if (instTime == InstrumentTime.MaxValue)
                return CommonTime.MaxValue;
            // Remains MinValue if the originator has no usable offset.
            CommonTime timeOut = CommonTime.MinValue;
            if (instTime.Originator == 0L)
                timeOut = new CommonTime(instTime.Ticks);
            else
            {
                long fromUIDOffset;
                using (m_TimeOffsetsLock.EnterRead())
                {
                    // If the timeOriginator provided is not in the mapping we don't know how valid the conversion is.
                    if (m_TimeOffsets.TryGetValue(instTime.Originator, out fromUIDOffset) && fromUIDOffset != long.MinValue)
                        timeOut = new CommonTime(TimeReference.FixTickRange(instTime.Ticks + fromUIDOffset));
                }
            }
            return timeOut;  
        }

        /// <summary>
        /// Convert from an PCInstrumentTime to a CommonTime.
        /// Note that this should only be called from the Time Originator's TimeProvider or from a system that has a timestamp
        /// that is defined as being from the time originator.
        /// </summary>
        /// <param name="instTime">InstrumentTime in the time referenec provided by the timeOriginator</param>
        /// <returns>The CommonTime or CommonTime.Invalid if there is no mapping to the the default CommonTime instrument</returns>
        public CommonTime ConvertToCommonTime(PCInstrumentTime instTime)
        {
            return ConvertToCommonTime((InstrumentTime)instTime);
        }

        /// <summary>
        /// Retrieves the last approximate common time available.  The time is less accurate than CommonTime conversion since
        /// the underlying clocks are not compared at the time of conversion, so errors could be in the tens of millisecond
        /// levels.  Prefer calling ConvertToCommonTime if accuracy is important, this function should only be used for obtaining
        /// a timestamp for log lines where accuracy is not paramount.
        /// </summary>
        /// <returns>An approximate absolute timestamp.</returns>
        public CommonTime GetApproximateCommonTime()
        {
            // If the PC has no offset, this yields CommonTime.MinValue, yet it is still marked
            // valid below.
            CommonTime cmnNow = ConvertToCommonTime(PCInstrumentTime.Now);
            // Forced valid so log timestamps are always usable, accepting the accuracy loss the
            // summary describes.
            cmnNow.IsValid = true;
            return cmnNow;
        }
    }
}

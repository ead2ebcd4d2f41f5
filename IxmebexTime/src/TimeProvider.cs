using System;

using Ixmebex.Helpers;

namespace Ixmebex.Time
{
    /// <summary>
    /// Provides access to the time reference for this program.
    /// There is a default UTC reference in all programs.
    /// </summary>
    public class TimeProvider : ITimeProvider, ITimeConverter
    {
        /// <summary>
        /// Convert the timeIn InstrumentTime into a PCInstrumentTime
        /// </summary>
        /// <param name="timeIn">The InstrumentTime to convert</param>
        /// <returns>The PCInstrumentTime if there is a mapping or PCInstrumentTime.Invalid if there is no mapping between the instruments</returns>
        public PCInstrumentTime ConvertToPCInstrumentTime(InstrumentTime timeIn)
        {
            // Every member of this class delegates to the static TimeReference or to its
            // CurrentTimeConverter, so instances hold no state and all of them share one time
            // reference per process.
            return TimeReference.CurrentTimeConverter.ConvertToPCInstrumentTime(timeIn);
        }

        /// <summary>
        /// Convert the timeIn CommonTime into a PCInstrumentTime
        /// </summary>
        /// <param name="timeIn">The InstrumentTime to convert</param>
        /// <returns>The PCInstrumentTime if there is a mapping or PCInstrumentTime.Invalid if there is no mapping between the instruments</returns>
        public PCInstrumentTime ConvertToPCInstrumentTime(CommonTime timeIn)
        {
            return TimeReference.CurrentTimeConverter.ConvertToPCInstrumentTime(timeIn);
        }

        /// <summary>
        /// Convert the commonTime CommonTime into an InstrumentTime in the referenec from timeOriginUID
        /// 
        /// Note that this should only be called from the System that is indicated as being the originator for the request timeOriginUID.
        /// </summary>
        /// <param name="commonTime">The CommonTime to convert</param>
        /// <param name="timeOriginUID">The timeOriginator that timestamps for the InstrumentTime that is to be returned</param>
        /// <returns>The InstrumentTime if there is a mapping or InstrumentTime.Invalid if this system has no information about the timeOriginator</returns>
        public InstrumentTime ConvertToInstrumentTime(CommonTime commonTime, long timeOriginUID)
        {
            // Uses whichever converter is current at the moment of the call; if the offsets are
            // replaced between two calls, the two results can rest on different mappings.
            return TimeReference.CurrentTimeConverter.ConvertToInstrumentTime(commonTime, timeOriginUID);
        }

        /// <summary>
        /// Convert the from instrument time from some instrumens time into the referenec from timeOriginUID
        /// 
        /// Note that this can be executed on any system that has a mapping for both the timeOriginUID instrument reference and the instrumentTime reference.
        /// </summary>
        /// <param name="instrumentTime">The instrumentTime to convert</param>
        /// <param name="timeOriginUID">The timeOriginator of the system that has a mapping to both the instrumentTime instrument reference and the timeOriginUID instrument reference</param>
        /// <returns>The InstrumentTime if there is a mapping or InstrumentTime.Invalid if this system has no information about both instrumetns</returns>
        public InstrumentTime ConvertToInstrumentTime(InstrumentTime instrumentTime, long timeOriginUID)
        {
            // Has the same invalid result rules as TimeConverter: the UIDs of both the source and
            // the target need usable offsets unless one of them is 0.
            return TimeReference.CurrentTimeConverter.ConvertToInstrumentTime(instrumentTime, timeOriginUID);
        }

        /// <summary>
        /// Convert the from PC instrument time from some instrumens time into the referenec from timeOriginUID
        /// 
        /// Note that this can be executed on any system that has a mapping for both the timeOriginUID instrument reference and the instrumentTime reference.
        /// </summary>
        /// <param name="instrumentTime">The instrumentTime to convert</param>
        /// <param name="timeOriginUID">The timeOriginator of the system that has a mapping to both the instrumentTime instrument reference and the timeOriginUID instrument reference</param>
        /// <returns>The InstrumentTime if there is a mapping or InstrumentTime.Invalid if this system has no information about both instrumetns</returns>
        public InstrumentTime ConvertToInstrumentTime(PCInstrumentTime instrumentTime, long timeOriginUID)
        {
            return TimeReference.CurrentTimeConverter.ConvertToInstrumentTime(instrumentTime, timeOriginUID);
        }

        /// <summary>
        /// Convert an InstrumentTime into the current time reference
        /// 
        /// Note that this should only be called from a system that has a mapping between their currently selected
        /// time reference and the instrument time reference that was passed in. Otherwise this will return the value
        /// of InstrumentTime.Invalid. Example: PC selects NSH time reference and requests conversion to a Sector time instrument
        /// when PC does not have a mapping between Sector time and NSH time.
        /// </summary>
        /// <param name="instrTime"></param>
        /// <returns>CommonTime if there is a mapping or CommonTime.Invalid if this system has no information about both the selected instrument and the instrument in instrTime</returns>
        public CommonTime ConvertToCommonTime(InstrumentTime instrTime)
        {
            // Returns CommonTime.MinValue and not an exception when the instrument's originator is
            // not mapped, so callers must check the result.
            return TimeReference.CurrentTimeConverter.ConvertToCommonTime(instrTime);
        }

        /// <summary>
        /// Convert a PCInstrumentTime into the current time reference
        /// 
        /// Note that this should only be called from a system that has a mapping between their currently selected
        /// time reference and the instrument time reference that was passed in. Otherwise this will return the value
        /// of InstrumentTime.Invalid. Example: PC selects NSH time reference and requests conversion to a Sector time instrument
        /// when PC does not have a mapping between Sector time and NSH time.
        /// </summary>
        /// <param name="instrTime"></param>
        /// <returns>CommonTime if there is a mapping or CommonTime.Invalid if this system has no information about both the selected instrument and the instrument in instrTime</returns>
        public CommonTime ConvertToCommonTime(PCInstrumentTime instrTime)
        {
            return TimeReference.CurrentTimeConverter.ConvertToCommonTime(instrTime);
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
            // Intended for log timestamps only; it skips the stricter conversion path and may be
            // off by tens of milliseconds.
            return TimeReference.CurrentTimeConverter.GetApproximateCommonTime();
        }
        /// <summary>
        /// True if a NSH or a ESH is a sync source, false otherwise
        /// </summary>
        public bool HaveNshOrEsh
        {
            get
            {
                // The flag lives in static TimeReference state, so setting it through any
                // TimeProvider instance changes it for the whole process.
                return TimeReference.HaveNshOrEsh;
            }
            set
            {
                TimeReference.HaveNshOrEsh = value;
            }
        }

        /// <summary>
        /// Determines whether the syncronisation source timestamps indicate a stable time frequency.
        /// Works on the last five times set
        /// </summary>
        /// <returns>true if the times are stable after correcting the UTC times for latency, else false</returns>
        public bool IsTimeStable()
        {
            // Stability is judged on recent sync samples kept by TimeReference, so this can stay
            // false until enough syncs have arrived.
            return TimeReference.IsTimeStable();
        }

        /// <summary>
        /// Determines whether the synd time frequency has been corrected for latency using it's internal timestamps.  They are thereform only stable
        /// reference to a common event between two syncronisation sources
        /// </summary>
        /// <returns>true if the times are stable, else false</returns>
        public bool IsNshOrEshTimeStable()
        {
            return TimeReference.IsNshOrEshTimeStable();
        }

        /// <summary>
        /// The system UTC syncronisation source being used
        /// </summary>
        public ETimeSource TimeSource
        {
            get
            {
                return TimeReference.TimeSource;
            }
        }

        /// <summary>
        /// Sets a flag to indicate whether the logger and NSH are synchronised to UTC Time.
        /// </summary>
        /// <param name="bUTCSynchronised">Flag to indicate if the logger and NSH are synchronised to UTC Time</param>
        public void SetUTCSynchronisedFlag( bool bUTCSynchronised )
        {
            // Only records the flag; this call does not change any offsets.
            TimeReference.SetUTCSynchronisedFlag( bUTCSynchronised );
        }

        /// <summary>
        /// Gets the synchronised flag.
        /// </summary>
        /// <returns>The synchronised flag.</returns>
        public bool IsUTCSynchronised()
        {
            return TimeReference.IsUTCSynchronised();
        }

        /// <summary>
        /// Set the UTC syncronisation source to use
        /// </summary>
        /// <param name="eTimeSource">The UTC syncronisation source to use</param>
        public void SetTimeSource(ETimeSource eTimeSource)
        {
            // Changing the source affects every TimeProvider and converter in the process, because
            // the state is static.
            TimeReference.SetTimeSource(eTimeSource);
        }

        /// <summary>
        /// Called when a new time offset is available for the specified device
        /// </summary>
        /// <param name="timeOriginatorUID">Device UID</param>
        /// <param name="instrumentTime">The time from the device in instrument ticks</param>
        /// <param name="commonTime">The time we converted from the instrument time in ticks</param>
        /// <param name="timeOfArrival">The time the ping containing this timeOffset was received</param>
        /// <param name="bFromNSH"></param>
        /// <param name="PcTimeOfArrival"></param>
        public void NewTimeOffsetHandler(long timeOriginatorUID, InstrumentTime instrumentTime, CommonTime commonTime,
            InstrumentTime timeOfArrival, bool bFromNSH, PCInstrumentTime? PcTimeOfArrival)
        {
            // Passed straight to TimeReference, which decides whether the sample updates the
            // offset table; PcTimeOfArrival may be null.
            TimeReference.NewTimeOffsetHandler(timeOriginatorUID, instrumentTime, commonTime, timeOfArrival,
                bFromNSH, PcTimeOfArrival);
        }

        /// <summary>
        /// Register a time originator so that it can respond to remote requests
        /// for time offsets
        /// </summary>
        /// <param name="deviceUID">UID of device registering</param>
        /// <param name="requestTimeOffsetDelegate">Delegate that gets called on a remote time request</param>
        public void RegisterTimeOriginator(long deviceUID, RequestTimeOffsetFromTimeOriginatorDelegate requestTimeOffsetDelegate)
        {
            // Registration is keyed by device UID, so devices answer remote offset requests only
            // while they are registered.
            TimeReference.RegisterTimeOriginator(deviceUID, requestTimeOffsetDelegate);
        }

        /// <summary>
        /// Deregister a time originator
        /// </summary>
        /// <param name="deviceUID"></param>
        public void DeregisterTimeOriginator(long deviceUID)
        {
            TimeReference.DeregisterTimeOriginator(deviceUID);
        }

        /// <summary>
        /// Set NSH time to PC system (only used during specific scenario - see NSHTimeSetFromPC)
        /// </summary>
        public void NSHTimeSetFromPC()
        {
            TimeReference.NSHTimeSetFromPC();
        }

        /// <summary>
        /// Returns a snapshot of the current Time Converters TimeOffsets so that other software programs can convert time based on the times that are currently set
        /// in this process.  
        /// 
        /// Example: CIS-N has NSHTime, a client tells us that PC reference from CIS-N is UTC.  CIS-N wants to respond with the 
        /// time in UTC, hence we pass back a snapshot of TimeConverter.TimeOffsets.
        /// </summary>
        /// <returns></returns>
        public ITimeConverter GetTimeConverterSnapshot()
        {
            // The snapshot holds a copy of the offsets, so later updates in this process do not
            // change what the receiver converts with.
            return TimeReference.GetTimeConverterSnapshot();
        }

        /// <summary>
        /// Set the interval between PC time update from UTC in minutes
        /// </summary>
        public int PCSystemTimeUpdateIntervalMinutes
        {
            set
            {
                // Write-only; the value is in minutes and controls how often the PC clock is
                // updated from UTC.
                TimeReference.PCSystemTimeUpdateIntervalMinutes = value;
            }
        }

        /// <summary>
        /// Sets the maximum time offset acceptance threshold milliseconds.
        /// Time updates will be rejected if the offset between the 2 sources exceeds this value.
        /// </summary>
        /// <value>Maximum time offset acceptance threshold milliseconds</value>
        public double MaximumTimeOffsetAcceptanceThresholdMs
        {
            set
            {
                // Write-only; the value is in milliseconds, and offset updates whose difference is
                // larger than this are rejected.
                TimeReference.MaximumTimeOffsetAcceptanceThresholdMs = value;
            }
        }

        /// <summary>
        /// Fake the arrival of an NSH or ESH sync, for test purposes. Note: no new timeoffsets will result.
        /// </summary>
        public void NshOrEshSyncReceived()
        {
            // Test hook: it marks a sync as received but adds no offset, so conversions stay as
            // they were.
            TimeReference.NshOrEshSyncReceived();
        }

        /// <summary>
        /// Sets the time originators instance uid that will be used if we do not have a PPS to set the common time
        /// 
        /// </summary>
        /// <param name="instanceUid">An instance uid that uniquely identifies this instance of the system process
        /// that time is being originated from</param>
        public void SetCommonTimeOriginator(long instanceUid)
        {
            // This UID is the fallback originator for common time when there is no PPS.
            TimeReference.SetCommonTimeOriginator(instanceUid);
        }

        /// <summary>
        /// Sets the state of the UTC sync input. It is "ok" if true, else no UTC signal
        /// 
        /// </summary>
        /// <param name="utcSyncStatus">"ok" if true</param>
        public void SetNshSyncStatusUtc(bool utcSyncStatus)
        {
            TimeReference.SetNshSyncStatusUtc(utcSyncStatus);
        }


        /// <summary>
        /// Overrides the current common time conversion source with the given timeOriginatorUID, instrumentTime and commonTime.
        /// After calling this function the time converter will use the 3 parameters provided in this function to convert between
        /// common and instrument time. No other system will be able to provide a new time offset including primary synchronisation
        /// sources like NSH, ESH, CSH, RTSH etc.
        ///
        /// The time common time will be used as a reference output. This is logged with the time of arrival of the command and, depending
        /// on the configuration, the time it took between the command arrival and the lcient issuing the command.
        /// </summary>
        /// <param name="toa">Time of arrival of the command on the CIS-N</param>
        /// <param name="timeOriginatorUID">The time originators uid</param>
        /// <param name="instrumentTime">The operator provided instrument time reference</param>
        /// <param name="commonTime">The operator provided common time reference</param>
        public void OverrideCommonTime(InstrumentTime toa, long timeOriginatorUID,
            InstrumentTime instrumentTime, CommonTime commonTime)
        {
            // After this call, offsets from the normal sync sources no longer replace the
            // override, so conversions keep using these three values.
            TimeReference.OverrideCommonTime(toa, timeOriginatorUID, instrumentTime, commonTime);
        }
    }
}

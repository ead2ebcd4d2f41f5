using Ixmebex.Helpers;

namespace Ixmebex.Time
{
    /// <summary>
    /// The process's time reference: synchronisation sources, time originators and offsets.
    /// </summary>
    public interface ITimeProvider
    {
        /// <summary>True when an NSH or ESH is a synchronisation source.</summary>
        bool HaveNshOrEsh { get; set; }

        /// <summary>The UTC synchronisation source in use.</summary>
        ETimeSource TimeSource { get; }

        /// <summary>Interval between PC clock updates from UTC, in minutes.</summary>
        int PCSystemTimeUpdateIntervalMinutes { set; }

        /// <summary>Offset updates differing by more than this many ms are rejected.</summary>
        double MaximumTimeOffsetAcceptanceThresholdMs { set; }

        /// <summary>The current common time, approximately.</summary>
        CommonTime GetApproximateCommonTime();

        /// <summary>True when the time is stable.</summary>
        bool IsTimeStable();

        /// <summary>True when an NSH or ESH gives a stable time.</summary>
        bool IsNshOrEshTimeStable();

        /// <summary>Records whether the system is synchronised to UTC.</summary>
        void SetUTCSynchronisedFlag(bool bUTCSynchronised);

        /// <summary>The flag SetUTCSynchronisedFlag recorded.</summary>
        bool IsUTCSynchronised();

        /// <summary>Offers a UTC synchronisation source.</summary>
        void SetTimeSource(ETimeSource eTimeSource);

        /// <summary>A time originator reports its instrument time and the matching common time.</summary>
        void NewTimeOffsetHandler(long timeOriginatorUID, InstrumentTime instrumentTime, CommonTime commonTime,
            InstrumentTime timeOfArrival, bool bFromNSH, PCInstrumentTime? pcTimeOfArrival);

        /// <summary>Registers a time originator that is asked for its time.</summary>
        void RegisterTimeOriginator(long deviceUID, RequestTimeOffsetFromTimeOriginatorDelegate requestTimeOffsetDelegate);

        /// <summary>Deregisters a time originator.</summary>
        void DeregisterTimeOriginator(long deviceUID);

        /// <summary>Records that the NSH's clock was set from the PC.</summary>
        void NSHTimeSetFromPC();

        /// <summary>Records that an NSH or ESH sync arrived.</summary>
        void NshOrEshSyncReceived();

        /// <summary>Sets the originator whose offsets set the PC's common time.</summary>
        void SetCommonTimeOriginator(long instanceUid);

        /// <summary>Records the NSH's UTC sync status.</summary>
        void SetNshSyncStatusUtc(bool utcSyncStatus);

        /// <summary>Replaces the offsets with ones from the given times.</summary>
        void OverrideCommonTime(InstrumentTime toa, long timeOriginatorUID, InstrumentTime instrumentTime, CommonTime commonTime);
    }
}

using Ixmebex.Helpers;

namespace Ixmebex.Time
{
    /// <summary>
    /// Converts between instrument, PC and common time with a table of offsets.
    /// </summary>
    public interface ITimeConverter
    {
        /// <summary>Converts an instrument time to PC time, or PCInstrumentTime.MinValue.</summary>
        PCInstrumentTime ConvertToPCInstrumentTime(InstrumentTime timeIn);

        /// <summary>Converts a common time to PC time, or PCInstrumentTime.MinValue.</summary>
        PCInstrumentTime ConvertToPCInstrumentTime(CommonTime timeIn);

        /// <summary>Converts a common time to the clock of timeOriginUID, or InstrumentTime.MinValue.</summary>
        InstrumentTime ConvertToInstrumentTime(CommonTime timeIn, long timeOriginUID);

        /// <summary>Converts an instrument time to the clock of timeOriginUID, or InstrumentTime.MinValue.</summary>
        InstrumentTime ConvertToInstrumentTime(InstrumentTime timeIn, long timeOriginUID);

        /// <summary>Converts a PC time to the clock of timeOriginUID, or InstrumentTime.MinValue.</summary>
        InstrumentTime ConvertToInstrumentTime(PCInstrumentTime timeIn, long timeOriginUID);

        /// <summary>Converts an instrument time to common time, or CommonTime.MinValue.</summary>
        CommonTime ConvertToCommonTime(InstrumentTime instTime);

        /// <summary>Converts a PC time to common time, or CommonTime.MinValue.</summary>
        CommonTime ConvertToCommonTime(PCInstrumentTime instTime);

        /// <summary>The current common time from the PC clock, always marked valid.</summary>
        CommonTime GetApproximateCommonTime();
    }
}

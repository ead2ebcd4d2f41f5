namespace Ixmebex.Time
{
    /// <summary>
    /// The source that the system's UTC synchronisation comes from.
    /// </summary>
    public enum ETimeSource
    {
        /// <summary>No source known.</summary>
        Unknown,
        /// <summary>UTC from a GPS-synchronised hub.</summary>
        UTC,
        /// <summary>UTC was lost; PTP may take over.</summary>
        UTCExpired,
        /// <summary>Precision time protocol.</summary>
        PTP,
        /// <summary>An SNTP server.</summary>
        SNTP,
        /// <summary>The hub's clock set from the PC.</summary>
        NSHPC
    }
}

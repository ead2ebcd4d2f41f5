namespace Ixmebex.Time
{
    /// <summary>
    /// Asks a registered time originator to report its time through NewTimeOffsetHandler.
    /// </summary>
    public delegate void RequestTimeOffsetFromTimeOriginatorDelegate();
}

namespace Ixmebex.UID
{
    /// <summary>
    /// The optional refinement of an observation's EObservationType
    /// </summary>
    public enum EObservationSubType
    {
        /// <summary>
        /// Not yet known
        /// </summary>
        Unknown
    }
}

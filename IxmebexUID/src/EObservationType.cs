namespace Ixmebex.UID
{
    /// <summary>
    /// The kind of result an observation holds
    /// </summary>
    public enum EObservationType
    {
        /// <summary>
        /// Not yet known
        /// </summary>
        Unknown
    }
}

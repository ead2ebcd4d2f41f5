namespace Ixmebex.Security
{
    /// <summary>
    /// How a licence expires.
    /// </summary>
    public enum eExpiryType
    {
        /// <summary>It does not expire.</summary>
        DENOVO_EXPIRY_TYPE_NONE,
    }
}

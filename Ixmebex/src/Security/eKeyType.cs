namespace Ixmebex.Security
{
    /// <summary>
    /// The kind of licence key.
    /// </summary>
    public enum eKeyType
    {
        /// <summary>A test key.</summary>
        DENOVO_KEY_TEST,
    }
}

namespace Ixmebex.Security
{
    /// <summary>
    /// What the licence data describes.
    /// </summary>
    public enum eProductMapType
    {
        /// <summary>A product class.</summary>
        DENOVO_PRODUCT_CLASS,
    }
}

using System;
using Ixmebex.Helpers;

namespace Generate2
{
    /// <summary>
    /// Enum helpers visible to every Generate2 file, including those without a using of
    /// Ixmebex.Helpers.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The [Description] text of an enum value, e.g. "9600" for eBaudRates.BAUD9600.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            return EnumSupport.GetDescriptionAttributeFromEnumValue(value);
        }
    }
}

using System;
using System.ComponentModel;
using System.Reflection;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// Parsing of enum names and reading of their [Description] texts.
    /// </summary>
    public static class EnumSupport
    {
        /// <summary>
        /// Parses s as a member name (or number) of the enum T; false when it names no member.
        /// </summary>
        public static bool TryParse<T>(string s, out T value) where T : struct
        {
            return Enum.TryParse(s, out value) && Enum.IsDefined(typeof(T), value);
        }

        /// <summary>
        /// The [Description] text of the value's member, or its name when it has none.
        /// </summary>
        public static string GetDescriptionAttributeFromEnumValue(Enum e)
        {
            FieldInfo field = e.GetType().GetField(e.ToString());
            DescriptionAttribute attribute = (field == null) ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return (attribute == null) ? e.ToString() : attribute.Description;
        }
    }
}

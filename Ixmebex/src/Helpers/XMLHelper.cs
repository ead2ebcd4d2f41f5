using System;
using System.Globalization;
using System.Xml;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// Writes values as XML attributes in invariant culture and reads them back; a missing
    /// attribute reads as the default given.
    /// </summary>
    public static class XMLHelper
    {
        /// <summary>
        /// Sets attribute sName of e to value (doubles in round-trip form).
        /// </summary>
        public static void SaveAttribute<T>(ref XmlDocument doc, ref XmlElement e, string sName, T value)
        {
            object o = value;
            e.SetAttribute(sName, o is double ? ((double)o).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(o, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets attribute sName of e to the enum value's name.
        /// </summary>
        public static void SaveEnumAttribute<T>(ref XmlDocument doc, ref XmlElement e, string sName, T value) where T : struct
        {
            e.SetAttribute(sName, value.ToString());
        }

        /// <summary>
        /// Reads attribute sName of e as a T, or defaultValue when the attribute is missing.
        /// </summary>
        public static T LoadAttribute<T>(XmlElement e, string sName, T defaultValue)
        {
            if (!e.HasAttribute(sName))
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(e.GetAttribute(sName), typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads attribute sName of e as an enum name, or defaultValue when the attribute is missing.
        /// </summary>
        public static T LoadEnumAttribute<T>(XmlElement e, string sName, T defaultValue) where T : struct
        {
            if (!e.HasAttribute(sName))
            {
                return defaultValue;
            }
            return (T)Enum.Parse(typeof(T), e.GetAttribute(sName));
        }
    }
}

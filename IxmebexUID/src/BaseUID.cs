using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

using Ixmebex.Helpers;

namespace Ixmebex.UID
{
    /// <summary>
    /// Root of all UIDs: one 64-bit value. Two UIDs are equal when they are of the same class and
    /// hold the same value.
    /// </summary>
    [Serializable]
    public class BaseUID
    {
        /// <summary>
        /// The last value handed out by the default constructor. It starts at the current time in
        /// ticks, so new values lie above those of earlier runs and far from the small reserved
        /// values (-4 to 1).
        /// </summary>
        private static long s_nLastValue = DateTime.UtcNow.Ticks;

        private long m_nValue;

        /// <summary>
        /// Initializes a new instance of the BaseUID class with a value no other UID of this
        /// process holds
        /// </summary>
        public BaseUID()
        {
            m_nValue = Interlocked.Increment(ref s_nLastValue);
        }

        /// <summary>
        /// Initializes a new instance of the BaseUID class using a long value
        /// </summary>
        public BaseUID(long nValue)
        {
            m_nValue = nValue;
        }

        /// <summary>
        /// Initializes a new instance of the BaseUID class using a UIDType value
        /// </summary>
        public BaseUID(UIDType tUID)
        {
            m_nValue = tUID.Value;
        }

        /// <summary>
        /// The value of this UID
        /// </summary>
        public long Value
        {
            get { return m_nValue; }
        }

        /// <summary>
        /// Returns the category name of this UID class
        /// </summary>
        public static string CategoryName
        {
            get { return "UID"; }
        }

        /// <summary>
        /// Returns the name of this UID class
        /// </summary>
        public static string Name
        {
            get { return CategoryName; }
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from BaseUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            List<Type> types = new List<Type>() { typeof(BaseUID) };
            types.AddRange(DeviceUID.GetDerivedTypes());
            types.AddRange(DataObjectUID.GetDerivedTypes());
            types.AddRange(ReferenceFrameUID.GetDerivedTypes());
            return types;
        }

        /// <summary>
        /// The value's eight bytes as Base64 text
        /// </summary>
        public string ValueAsBase64String()
        {
            return Convert.ToBase64String(BitConverter.GetBytes(m_nValue));
        }

        /// <summary>
        /// Gets a string representation of the current UID
        /// </summary>
        public override string ToString()
        {
            return string.Format("BaseUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// This method is required as .NET will hash the object type with the UID value otherwise
        /// </summary>
        /// <returns>A .NET hash code</returns>
        public virtual int GetStaticHashCode()
        {
            return GetType().ToString().GetHashCode();
        }

        /// <summary>
        /// The hash of the class (GetStaticHashCode) combined with that of the value
        /// </summary>
        public override int GetHashCode()
        {
            return GetStaticHashCode() ^ m_nValue.GetHashCode();
        }

        /// <summary>
        /// True when obj is a UID of the same class with the same value
        /// </summary>
        public override bool Equals(object obj)
        {
            return this == (obj as BaseUID);
        }

        /// <summary>
        /// True when both are null, or both are of the same class with the same value
        /// </summary>
        public static bool operator ==(BaseUID a, BaseUID b)
        {
            if (ReferenceEquals(a, b))
            { return true; }

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            { return false; }

            return (a.GetType() == b.GetType()) && (a.m_nValue == b.m_nValue);
        }

        /// <summary>
        /// The opposite of ==
        /// </summary>
        public static bool operator !=(BaseUID a, BaseUID b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Appends to e an element named sName that holds the class and the value of uid
        /// </summary>
        public static void SaveUIDToXML(ref XmlDocument doc, ref XmlElement e, string sName, BaseUID uid)
        {
            XmlElement uidElement = doc.CreateElement(sName);
            XMLHelper.SaveAttribute(ref doc, ref uidElement, "Type", uid.GetType().FullName);
            XMLHelper.SaveAttribute(ref doc, ref uidElement, "Value", uid.m_nValue);
            e.AppendChild(uidElement);
        }

        /// <summary>
        /// Rebuilds a UID of the saved class with the saved value from an element that
        /// SaveUIDToXML wrote
        /// </summary>
        public static BaseUID GenerateUIDFromXML(XmlElement e)
        {
            // Every UID class has a parameterless constructor (not all have the long one); the
            // saved value then replaces the new one.
            Type type = typeof(BaseUID).Assembly.GetType(XMLHelper.LoadAttribute(e, "Type", ""), true);
            BaseUID r_UID = (BaseUID)Activator.CreateInstance(type);
            r_UID.m_nValue = XMLHelper.LoadAttribute(e, "Value", 0L);
            return r_UID;
        }
    }
}

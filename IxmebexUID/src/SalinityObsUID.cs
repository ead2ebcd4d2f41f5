using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of a Salinity observation
    /// </summary>
    [Serializable]
    public class SalinityObsUID : ObservationUID
    {
        /// <summary>
        /// Initializes a new instance of the SalinityObsUID class
        /// </summary>
        public SalinityObsUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SalinityObsUID class using a long value
        /// </summary>
        public SalinityObsUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SalinityObsUID class using a UIDType value
        /// </summary>
        public SalinityObsUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the category name of this UID class
        /// </summary>
        public static string CategoryName
        {
            get { return "SalinityObs"; }
        }

        /// <summary>
        /// Returns the name of this UID class
        /// </summary>
        public static string Name
        {
            get { return CategoryName; }
        }

        /// <summary>
        /// Gets a string representation of the current UID
        /// </summary>
        public override string ToString()
        {
            return string.Format("SalinityObsUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from SalinityObsUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            return new List<Type>() { typeof(SalinityObsUID) };
        }
    }
}

using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of a Speed observation
    /// </summary>
    [Serializable]
    public class SpeedObsUID : ObservationUID
    {
        /// <summary>
        /// Initializes a new instance of the SpeedObsUID class
        /// </summary>
        public SpeedObsUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SpeedObsUID class using a long value
        /// </summary>
        public SpeedObsUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SpeedObsUID class using a UIDType value
        /// </summary>
        public SpeedObsUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the category name of this UID class
        /// </summary>
        public static string CategoryName
        {
            get { return "SpeedObs"; }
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
            return string.Format("SpeedObsUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from SpeedObsUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            return new List<Type>() { typeof(SpeedObsUID) };
        }
    }
}

using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of a Temperature observation
    /// </summary>
    [Serializable]
    public class TemperatureObsUID : ObservationUID
    {
        /// <summary>
        /// Initializes a new instance of the TemperatureObsUID class
        /// </summary>
        public TemperatureObsUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TemperatureObsUID class using a long value
        /// </summary>
        public TemperatureObsUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TemperatureObsUID class using a UIDType value
        /// </summary>
        public TemperatureObsUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the category name of this UID class
        /// </summary>
        public static string CategoryName
        {
            get { return "TemperatureObs"; }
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
            return string.Format("TemperatureObsUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from TemperatureObsUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            return new List<Type>() { typeof(TemperatureObsUID) };
        }
    }
}

using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of a data object: observations and associations derive from it
    /// </summary>
    [Serializable]
    public class DataObjectUID : BaseUID
    {
        /// <summary>
        /// Initializes a new instance of the DataObjectUID class
        /// </summary>
        public DataObjectUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataObjectUID class using a long value
        /// </summary>
        public DataObjectUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataObjectUID class using a UIDType value
        /// </summary>
        public DataObjectUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the category name of this UID class
        /// </summary>
        public static string CategoryName
        {
            get { return "DataObject"; }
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
            return string.Format("DataObjectUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from DataObjectUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            List<Type> types = new List<Type>() { typeof(DataObjectUID) };
            types.AddRange(ObservationUID.GetDerivedTypes());
            types.AddRange(AssociationUID.GetDerivedTypes());
            return types;
        }
    }
}

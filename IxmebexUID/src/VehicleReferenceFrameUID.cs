using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of a vehicle reference frame: structure, AUV, towfish and diver frames
    /// </summary>
    [Serializable]
    public class VehicleReferenceFrameUID : ReferenceFrameUID
    {
        /// <summary>
        /// Initializes a new instance of the VehicleReferenceFrameUID class
        /// </summary>
        public VehicleReferenceFrameUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the VehicleReferenceFrameUID class using a long value
        /// </summary>
        public VehicleReferenceFrameUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the VehicleReferenceFrameUID class using a UIDType value
        /// </summary>
        public VehicleReferenceFrameUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the category name of this UID class
        /// </summary>
        public static string CategoryName
        {
            get { return "Vehicle"; }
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
            return string.Format("VehicleReferenceFrameUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from VehicleReferenceFrameUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            List<Type> types = new List<Type>() { typeof(VehicleReferenceFrameUID) };
            types.AddRange(StructureReferenceFrameUID.GetDerivedTypes());
            types.AddRange(AUVReferenceFrameUID.GetDerivedTypes());
            types.AddRange(TowfishReferenceFrameUID.GetDerivedTypes());
            types.AddRange(DiverReferenceFrameUID.GetDerivedTypes());
            return types;
        }
    }
}

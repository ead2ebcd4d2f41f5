using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of a surface vessel reference frame. It is not a vehicle frame.
    /// </summary>
    [Serializable]
    public class SurfaceVesselReferenceFrameUID : ReferenceFrameUID
    {
        /// <summary>
        /// Initializes a new instance of the SurfaceVesselReferenceFrameUID class
        /// </summary>
        public SurfaceVesselReferenceFrameUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SurfaceVesselReferenceFrameUID class using a long value
        /// </summary>
        public SurfaceVesselReferenceFrameUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SurfaceVesselReferenceFrameUID class using a UIDType value
        /// </summary>
        public SurfaceVesselReferenceFrameUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the category name of this UID class
        /// </summary>
        public static string CategoryName
        {
            get { return "SurfaceVessel"; }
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
            return string.Format("SurfaceVesselReferenceFrameUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from SurfaceVesselReferenceFrameUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            List<Type> types = new List<Type>() { typeof(SurfaceVesselReferenceFrameUID) };
            types.AddRange(USVReferenceFrameUID.GetDerivedTypes());
            return types;
        }
    }
}

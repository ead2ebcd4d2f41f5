using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of a reference frame: vehicle and surface vessel frames derive from it
    /// </summary>
    [Serializable]
    public class ReferenceFrameUID : BaseUID
    {
        /// <summary>
        /// Initializes a new instance of the ReferenceFrameUID class
        /// </summary>
        public ReferenceFrameUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ReferenceFrameUID class using a long value
        /// </summary>
        public ReferenceFrameUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ReferenceFrameUID class using a UIDType value
        /// </summary>
        public ReferenceFrameUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the category name of this UID class
        /// </summary>
        public static string CategoryName
        {
            get { return "ReferenceFrame"; }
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
            return string.Format("ReferenceFrameUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from ReferenceFrameUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            List<Type> types = new List<Type>() { typeof(ReferenceFrameUID) };
            types.AddRange(VehicleReferenceFrameUID.GetDerivedTypes());
            types.AddRange(SurfaceVesselReferenceFrameUID.GetDerivedTypes());
            return types;
        }
    }

    /// <summary>
    /// Structure frames are a VehicleReferenceFrameUID subclass, so any test for the vehicle base
    /// type also accepts them. All three constructors pass straight to the base, which holds the
    /// value. This class adds only its label, its string form and a hash shared by the whole type.
    /// </summary>
    [Serializable]
    public class StructureReferenceFrameUID : VehicleReferenceFrameUID
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// default constructor
        /// </summary>
        public StructureReferenceFrameUID()
            : base()
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// Long constructor
        /// </summary>
        /// <param name="nValue"></param>
        public StructureReferenceFrameUID(Int64 nValue)
            : base(nValue)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// UIDType constructor
        /// </summary>
        /// <param name="tUID"></param>
        public StructureReferenceFrameUID(UIDType tUID)
            : base(tUID)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string CategoryName { get { return "Structure"; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used 
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string Name { get { return CategoryName; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is here to keep the lint checker happy
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The class name prefix tells frames of different kinds apart in logs even when their
            // Base64 values match.
            return string.Format("StructureReferenceFrameUID: {0}", ValueAsBase64String());
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is used when bucketing newly instantiated instances by this 
        /// class. 
        /// </summary>
        /// <returns></returns>
        public override int GetStaticHashCode()
        {
            // Only the full type name is hashed, never the value, so every
            // StructureReferenceFrameUID returns the same number and all land in one bucket.
            // String hash codes are not guaranteed to be the same across runtime versions or
            // processes. Use this result for in-memory grouping only and never store it.
            return this.GetType().ToString().GetHashCode();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// In order for deserializing of UIDNode and BaseUIDNode classes to 
        /// work (XML) the following method must be present. It is used when
        /// an instance of this class needs to be deserialised from a UID tree
        /// </summary>
        /// <returns>A list of all Types serializable by the UIDNode and BaseUIDNode classes</returns>
        public static List<Type> GetDerivedTypes()
        {
            // A new list is built on each call, so a caller may add to it without affecting anyone
            // else. Only this exact type is listed, so a class derived from it must be added here
            // as well.
            return new List<Type>()
            {
                typeof(StructureReferenceFrameUID)
            };
        }

    }

    /// <summary>
    /// AUV frames are a VehicleReferenceFrameUID subclass, like the structure, towfish and diver
    /// frames. The constructors pass straight through, so the rules for the value are those of the
    /// base.
    /// </summary>
    [Serializable]
    public class AUVReferenceFrameUID : VehicleReferenceFrameUID
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// default constructor
        /// </summary>
        public AUVReferenceFrameUID()
            : base()
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// Long constructor
        /// </summary>
        /// <param name="nValue"></param>
        public AUVReferenceFrameUID(Int64 nValue)
            : base(nValue)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// UIDType constructor
        /// </summary>
        /// <param name="tUID"></param>
        public AUVReferenceFrameUID(UIDType tUID)
            : base(tUID)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string CategoryName { get { return "AUV"; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used 
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string Name { get { return CategoryName; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is here to keep the lint checker happy
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The prefix repeats the class name. A renamed class should update this string too, or
            // logs will go on showing the old kind.
            return string.Format("AUVReferenceFrameUID: {0}", ValueAsBase64String());
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is used when bucketing newly instantiated instances by this 
        /// class. 
        /// </summary>
        /// <returns></returns>
        public override int GetStaticHashCode()
        {
            // Each kind hashes its own type name, so all AUV frames share one bucket. Different
            // kinds can still collide on the same number, so members of a bucket must be told
            // apart by type as well.
            return this.GetType().ToString().GetHashCode();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// In order for deserializing of UIDNode and BaseUIDNode classes to 
        /// work (XML) the following method must be present. It is used when
        /// an instance of this class needs to be deserialised from a UID tree
        /// </summary>
        /// <returns>A list of all Types serializable by the UIDNode and BaseUIDNode classes</returns>
        public static List<Type> GetDerivedTypes()
        {
            // Only the exact runtime type is named. A frame of any other class is not covered by
            // this entry.
            return new List<Type>()
            {
                typeof(AUVReferenceFrameUID)
            };
        }

    }

    /// <summary>
    /// Towfish frames are a VehicleReferenceFrameUID subclass. The value and its rules come
    /// entirely from the base constructors.
    /// </summary>
    [Serializable]
    public class TowfishReferenceFrameUID : VehicleReferenceFrameUID
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// default constructor
        /// </summary>
        public TowfishReferenceFrameUID()
            : base()
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// Long constructor
        /// </summary>
        /// <param name="nValue"></param>
        public TowfishReferenceFrameUID(Int64 nValue)
            : base(nValue)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// UIDType constructor
        /// </summary>
        /// <param name="tUID"></param>
        public TowfishReferenceFrameUID(UIDType tUID)
            : base(tUID)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string CategoryName { get { return "Towfish"; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used 
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string Name { get { return CategoryName; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is here to keep the lint checker happy
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The prefix keeps towfish frames apart from other kinds that share the same Base64
            // value.
            return string.Format("TowfishReferenceFrameUID: {0}", ValueAsBase64String());
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is used when bucketing newly instantiated instances by this 
        /// class. 
        /// </summary>
        /// <returns></returns>
        public override int GetStaticHashCode()
        {
            // Same for every TowfishReferenceFrameUID whatever its value, because only the type
            // name is hashed.
            return this.GetType().ToString().GetHashCode();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// In order for deserializing of UIDNode and BaseUIDNode classes to 
        /// work (XML) the following method must be present. It is used when
        /// an instance of this class needs to be deserialised from a UID tree
        /// </summary>
        /// <returns>A list of all Types serializable by the UIDNode and BaseUIDNode classes</returns>
        public static List<Type> GetDerivedTypes()
        {
            // A one-element list holding this exact type. A subclass of it is not included unless
            // added here.
            return new List<Type>()
            {
                typeof(TowfishReferenceFrameUID)
            };
        }

    }

    /// <summary>
    /// USV frames derive from SurfaceVesselReferenceFrameUID, unlike the other four kinds here, so
    /// a test for the vehicle base type does not match them.
    /// </summary>
    [Serializable]
    public class USVReferenceFrameUID : SurfaceVesselReferenceFrameUID
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// default constructor
        /// </summary>
        public USVReferenceFrameUID()
            : base()
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// Long constructor
        /// </summary>
        /// <param name="nValue"></param>
        public USVReferenceFrameUID(Int64 nValue)
            : base(nValue)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// UIDType constructor
        /// </summary>
        /// <param name="tUID"></param>
        public USVReferenceFrameUID(UIDType tUID)
            : base(tUID)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string CategoryName { get { return "USV"; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used 
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string Name { get { return CategoryName; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is here to keep the lint checker happy
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The prefix keeps USV frames apart from vehicle frames with the same Base64 value.
            return string.Format("USVReferenceFrameUID: {0}", ValueAsBase64String());
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is used when bucketing newly instantiated instances by this 
        /// class. 
        /// </summary>
        /// <returns></returns>
        public override int GetStaticHashCode()
        {
            // Depends only on the type name, so every USV frame gives the same number within one
            // process.
            return this.GetType().ToString().GetHashCode();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// In order for deserializing of UIDNode and BaseUIDNode classes to 
        /// work (XML) the following method must be present. It is used when
        /// an instance of this class needs to be deserialised from a UID tree
        /// </summary>
        /// <returns>A list of all Types serializable by the UIDNode and BaseUIDNode classes</returns>
        public static List<Type> GetDerivedTypes()
        {
            // Only USVReferenceFrameUID itself is listed, not its surface vessel base type.
            return new List<Type>()
            {
                typeof(USVReferenceFrameUID)
            };
        }

    }

    /// <summary>
    /// Diver frames derive from VehicleReferenceFrameUID, so any test for the vehicle base type
    /// groups divers with vehicles.
    /// </summary>
    [Serializable]
    public class DiverReferenceFrameUID : VehicleReferenceFrameUID
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// default constructor
        /// </summary>
        public DiverReferenceFrameUID()
            : base()
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// Long constructor
        /// </summary>
        /// <param name="nValue"></param>
        public DiverReferenceFrameUID(Int64 nValue)
            : base(nValue)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// UIDType constructor
        /// </summary>
        /// <param name="tUID"></param>
        public DiverReferenceFrameUID(UIDType tUID)
            : base(tUID)
        { }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string CategoryName { get { return "Diver"; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// The suggested name of this type of ReferenceFrameUID as used 
        /// by all instances of it as a label for display in a tree of UIDs.
        /// </summary>
        public static string Name { get { return CategoryName; } }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is here to keep the lint checker happy
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The prefix keeps diver frames apart from other kinds with the same Base64 value.
            return string.Format("DiverReferenceFrameUID: {0}", ValueAsBase64String());
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// This is used when bucketing newly instantiated instances by this 
        /// class. 
        /// </summary>
        /// <returns></returns>
        public override int GetStaticHashCode()
        {
            // Depends only on the type name, never on the value, so all diver frames share one
            // bucket.
            return this.GetType().ToString().GetHashCode();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// In order for deserializing of UIDNode and BaseUIDNode classes to 
        /// work (XML) the following method must be present. It is used when
        /// an instance of this class needs to be deserialised from a UID tree
        /// </summary>
        /// <returns>A list of all Types serializable by the UIDNode and BaseUIDNode classes</returns>
        public static List<Type> GetDerivedTypes()
        {
            // Only this exact type is listed. A class derived from it must be added separately.
            return new List<Type>()
            {
                typeof(DiverReferenceFrameUID)
            };
        }

    }
}

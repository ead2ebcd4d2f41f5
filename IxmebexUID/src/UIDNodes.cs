using System;

using Ixmebex.Helpers;

namespace Ixmebex.UID
{
    //-----------------------------------------------------------------
    /// <summary>
    /// This class represents a node in a tree of ReferenceFrameUIDNode that positions can
    /// be grouped around for ease of management. Implemented as a tree, one node per 
    /// reference frame
    /// </summary>
    [Serializable()]
    public class ReferenceFrameUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            // Adds no fields of its own, so this is exactly the base comparison.
            return base.CompletelyEquals(node);
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // This type must be created here before the base runs; otherwise the base makes a
            // plain BaseUIDNode and the copy loses its type, which FindNodesByType matches
            // exactly. A node passed in keeps whatever type it already has.
            if (newNode == null) { newNode = new ReferenceFrameUIDNode(); }
            base.DeepCopy(ref newNode);
        }
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// This class represents a node in a tree of observations that can
    /// be grouped around for ease of management. Implemented as a tree, 
    /// one node per observation.
    /// </summary>
    [Serializable()]
    public class ObservationUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Who sent us the observation?
        /// </summary>
        public ReferenceFrameUID SourceUID { get; set; }

        //---------------------------------------------------------------------
        /// <summary>
        /// Mandatory. Wtf is this result all about
        /// </summary>
        public EObservationType ObservationType { get; set; }

        //---------------------------------------------------------------------
        /// <summary>
        /// Optional. 
        /// </summary>
        public EObservationSubType ObservationSubType { get; set; }
        

        //---------------------------------------------------------------------
        /// <summary>
        /// Default constructor
        /// </summary>
        public ObservationUIDNode()
        {
            // Both enums start at Unknown, so a node created by AddNode through Activator holds
            // defined values until they are set.
            SourceUID = null;
            ObservationType = EObservationType.Unknown;
            ObservationSubType = EObservationSubType.Unknown;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            bool baseCheck = base.CompletelyEquals(node);

            // as gives null for any other type, so a plain node or a node of another kind never
            // equals this one, even with identical base fields. SourceUID is compared with the ==
            // operator of its type.
            ObservationUIDNode objToCheck = node as ObservationUIDNode; 

            if (baseCheck && objToCheck != null)
            {
                if (this.SourceUID == objToCheck.SourceUID &&
                    this.ObservationType == objToCheck.ObservationType &&
                    this.ObservationSubType == objToCheck.ObservationSubType)
                { return true; }
                else
                { return false; }
            }
            else
            {
                return false;
            }
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // The extra fields are copied only when the target is an ObservationUIDNode; any other
            // target gets just the base fields and children. SourceUID is shared with the copy,
            // not duplicated.
            if (newNode == null) { newNode = new ObservationUIDNode(); }
            if (newNode is ObservationUIDNode)
            {
                ObservationUIDNode newNodeDue2Abstraction = newNode as ObservationUIDNode;
                newNodeDue2Abstraction.SourceUID = SourceUID;
                newNodeDue2Abstraction.ObservationType = ObservationType;
                newNodeDue2Abstraction.ObservationSubType = ObservationSubType;
            }
            // The base runs last and appends the copied children to the target's existing list.
            base.DeepCopy(ref newNode);
        }
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// This class represents a node in a tree of observations that can
    /// be grouped around for ease of management. Implemented as a tree, 
    /// one node per observation group.
    /// </summary>
    [Serializable()]
    public class ObservationGroupUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Mandatory. Wtf is this result all about
        /// </summary>
        public EObservationType ObservationType { get; set; }
        //---------------------------------------------------------------------
        /// <summary>
        /// Default constructor
        /// </summary>
        public ObservationGroupUIDNode()
        {
            // Unknown is the default, so a node created through Activator starts with a defined
            // value.
            ObservationType = EObservationType.Unknown;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            bool baseCheck = base.CompletelyEquals(node);

            // A node of any other type is never equal, even when its base fields match.
            ObservationGroupUIDNode objToCheck = node as ObservationGroupUIDNode;

            if (baseCheck && objToCheck != null)
            {
                if (this.ObservationType == objToCheck.ObservationType)
                { return true; }
                else
                { return false; }
            }
            else
            {
                return false;
            }
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // Creates this type first so the copy keeps it; ObservationType is copied only into a
            // target of this type.
            if (newNode == null) { newNode = new ObservationGroupUIDNode(); }
            if (newNode is ObservationGroupUIDNode)
            {
                ObservationGroupUIDNode newNodeDue2Abstraction = newNode as ObservationGroupUIDNode;
                newNodeDue2Abstraction.ObservationType = ObservationType;
            }
            base.DeepCopy(ref newNode);
        }
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// This node is used to group all Systems (e.g. SPRINT-Nav)
    /// together in a tidy tree of nodes.
    /// </summary>
    [Serializable()]
    public class SystemRootUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            // The type alone marks this group node, and it adds no fields, so equality is the base
            // check.
            return base.CompletelyEquals(node);
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // FindNodesByType matches exact types, so a copy must stay a SystemRootUIDNode or the
            // group can no longer be found.
            if (newNode == null) { newNode = new SystemRootUIDNode(); }
            base.DeepCopy(ref newNode);
        }
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// This class contains all mobiles (e.g. a BAR) in a tidy tree of 
    /// nodes. Having a 'Mobiles' argument as part of the root crazyness
    /// does reduce the complexity is other parts of the tool.
    /// </summary>
    [Serializable()]
    public class MobilesRootUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            return base.CompletelyEquals(node);
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // Creating this type keeps the copied mobiles group findable by its exact type.
            if (newNode == null) { newNode = new MobilesRootUIDNode(); }
            base.DeepCopy(ref newNode);
        }
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// This class contains all arrays (e.g. a BAR Array) in a tidy 
    /// tree of nodes. Having an 'Arrays' argument as part of the root 
    /// crazyness does reduce the complexity is other parts of the tool.
    /// </summary>
    [Serializable()]
    public class ArraysRootUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            return base.CompletelyEquals(node);
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // Creating this type keeps the copied arrays group findable by its exact type.
            if (newNode == null) { newNode = new ArraysRootUIDNode(); }
            base.DeepCopy(ref newNode);
        }
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// This class contains all waypoints in a tidy tree of 
    /// nodes. Having a 'WayPointsRootUIDNode' is partly an 
    /// artefact from legacy and partly to force the confirming of 
    /// waypints before they are added to the network tree.
    /// </summary>
    [Serializable()]
    public class WayPointsRootUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            return base.CompletelyEquals(node);
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // Creating this type keeps the copied waypoints group findable by its exact type.
            if (newNode == null) { newNode = new WayPointsRootUIDNode(); }
            base.DeepCopy(ref newNode);
        }
    }

    //-----------------------------------------------------------------
    [Serializable()]
    public class ExternalControlRootUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            return base.CompletelyEquals(node);
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // Creating this type keeps the copy findable by its exact type.
            if (newNode == null) { newNode = new ExternalControlRootUIDNode(); }
            base.DeepCopy(ref newNode);
        }
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// This node is used to store all threshold nodes (e.g. each 
    /// depth range threshold) in a tidy tree of nodes.
    /// </summary>
    [Serializable()]
    public class DepthThresholdsRootUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            return base.CompletelyEquals(node);
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // Creating this type keeps the copied thresholds group findable by its exact type.
            if (newNode == null) { newNode = new DepthThresholdsRootUIDNode(); }
            base.DeepCopy(ref newNode);
        }
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// This node is used to group all trackers in a tidy tree of nodes.
    /// </summary>
    [Serializable()]
    public class TrackerRootUIDNode : BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Tests whether this UIDNode is completely equal to the parameter.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            return base.CompletelyEquals(node);
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node.
        /// </summary>
        /// <param name="newNode"></param>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            // Creating this type keeps the copied trackers group findable by its exact type.
            if (newNode == null) { newNode = new TrackerRootUIDNode(); }
            base.DeepCopy(ref newNode);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Ixmebex.Helpers;

namespace Ixmebex.UID
{
    /// <summary>
    /// Base class for a node in a tree of BaseUIDs
    /// </summary>
    [Serializable()]
    public class BaseUIDNode
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// default constructor
        /// </summary>
        public BaseUIDNode()
        {
            // Name starts as an empty string and the child list as an empty list, so the recursive
            // walkers below can read both without null checks. TreeNodeUID stays null until the
            // tree or a caller sets it.
            TreeNodeUID = null;
            ParentTreeNodeUID = null;
            Name = "";
            ChildUIDNodesInternal = new List<BaseUIDNode>();
            Cloaked = false;
            Expanded = false;
        }
        
        //---------------------------------------------------------------------
        /// <summary>
        /// The name of this node
        /// </summary>
        public string Name { get; set; }

        //---------------------------------------------------------------------
        /// <summary>
        /// The uid of this node
        /// </summary>
        public BaseUID TreeNodeUID { get; set; }

        //---------------------------------------------------------------------
        /// <summary>
        /// The uid of this node's parent
        /// </summary>
        public BaseUID ParentTreeNodeUID { get; set; }

        //---------------------------------------------------------------------
        /// <summary>
        /// Container for this node's direct chilren
        /// </summary>
        internal List<BaseUIDNode> ChildUIDNodesInternal { get; set; }

        //---------------------------------------------------------------------
        /// <summary>
        /// A copy of this node's direct chilren. This is a thread safe wrapping of
        /// the internal data by using a TreeLock.
        /// </summary>
        public List<BaseUIDNode> ChildUIDNodes
        {
            get
            {
                List<BaseUIDNode> r_Nodes = new List<BaseUIDNode>();
                // The write lock is taken even though the children are only read, so this getter
                // waits on every other tree user and blocks them; 33000 is passed to the lock as
                // its wait limit. The result is a snapshot: adding to it never changes the tree,
                // and later changes to the tree do not appear in it.
                using (BaseUIDTree.TreeLock.EnterWrite(33000))
                {
                    r_Nodes.AddRange(ChildUIDNodesInternal);
                }
                return r_Nodes;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Tags this node to be hidden
        /// </summary>
        public bool Cloaked { get; set; }

        //---------------------------------------------------------------------
        /// <summary>
        /// Tags this node to be expanded when displayed in a tree
        /// </summary>
        public bool Expanded { get; set; }

        //---------------------------------------------------------------------
        /// <summary>
        /// Tests every property and collection for equality
        /// </summary>
        /// <param name="node"></param>
        /// <returns>true if true :( </returns>
        public virtual bool CompletelyEquals(BaseUIDNode node) 
        {
            // Children are not compared. Two nodes with different sub-trees still count as
            // completely equal when these five fields match. The UIDs are compared with the ==
            // operator of BaseUID.
            if (node == null) return false;

            if (object.ReferenceEquals(node, this)) return true;

            if ((this.TreeNodeUID == node.TreeNodeUID) &&
                (this.ParentTreeNodeUID == node.ParentTreeNodeUID) &&
                (this.Name == node.Name) &&
                (this.Cloaked == node.Cloaked) &&
                (this.Expanded == node.Expanded))
            { return true; }

            return false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Makes a deep copy of this node. Nodes are added recursively 
        /// </summary>
        /// <param name="newNode">On input, either null or an exisiting instance 
        /// of a node. On exit, a deep copy of this node and it's children.</param>
        public virtual void DeepCopy(ref BaseUIDNode newNode)
        {
            try
            {
                // Subclasses create their own type before calling here, so a plain BaseUIDNode is
                // made only when this base method is called directly with null. When an existing
                // node is passed in, its child list is added to, not cleared.
                if (newNode == null) 
                { newNode = new BaseUIDNode(); }

                newNode.Name = this.Name;
                // The UID objects are shared with the copy, not duplicated.
                newNode.TreeNodeUID = this.TreeNodeUID;
                newNode.ParentTreeNodeUID = this.ParentTreeNodeUID;
                newNode.Cloaked = this.Cloaked;
                newNode.Expanded = this.Expanded;

                BaseUIDNode w_TempNode = null;
                foreach (BaseUIDNode child in ChildUIDNodesInternal)
                {
                    w_TempNode = null;
                    // Each child copies through its own override, so every child in the copy keeps
                    // its runtime type.
                    child.DeepCopy(ref w_TempNode);
                    newNode.ChildUIDNodesInternal.Add(w_TempNode);
                }
            }
            catch (Exception excep)
            {
                // A failure is only logged. newNode may then hold a partial copy, and the caller
                // is not told. No lock is taken here; the tree-level DeepCopy holds it for the
                // whole walk.
                WindowsEvent.Log(excep);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Only tests the TreeNodeUID property for equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A null argument fails the is test and returns false.
            if (!(obj is BaseUIDNode))
            { return false; }

            if (ReferenceEquals(obj, this))
            { return true; }

            // Equality rests on TreeNodeUID alone, so two different node objects with the same UID
            // are equal. ChildParentNodeDictionary, IndexOf and Remove on child lists all depend
            // on this.
            if ((obj as BaseUIDNode).TreeNodeUID == TreeNodeUID)
            { return true; }

            return false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Only considers TreeNodeUID as part of the calculation
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Matches Equals by hashing only TreeNodeUID, with null mapped to 0. If TreeNodeUID
            // changes on a node that is already a dictionary key, the entry sits in the wrong
            // bucket and can no longer be found.
            if (TreeNodeUID == null)
            { return 0; }

            return TreeNodeUID.GetHashCode();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Name, TreeNodeUID, and ParentUID are returned as strings
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Null UIDs print as the text null, so an unplaced or parentless node can still be
            // logged.
            return "Name=" + Name + " " +
                "TreeNodeUID=" + (TreeNodeUID != null ? TreeNodeUID.ValueAsBase64String() : "null") + " " +
                "ParentTreeNodeUID=" + (ParentTreeNodeUID != null ? ParentTreeNodeUID.ValueAsBase64String() : "null")
                ;
        }
    }


    /// <summary>
    /// One Root, a list of nodes not yet placed, and a map from child to parent. TreeLock is
    /// static, so every tree in the process shares it and work on one tree blocks all the others.
    /// </summary>
    [Serializable()]
    public class BaseUIDTree
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Default Constructor
        /// </summary>
        public BaseUIDTree()
        {
        }

        private BaseUIDNode m_RootNode;
        
        //---------------------------------------------------------------------
        /// <summary>
        /// The current root node of the constructed tree. This can be null 
        /// If Orphans is also empty then this may mean the tree has been 
        /// cleared.
        /// </summary>
        public BaseUIDNode Root 
        { 
            get { return m_RootNode; }
            // Setting Root directly bypasses Orphans and ChildParentNodeDictionary; neither is
            // updated to match.
            set { m_RootNode = value; }
        }

        private List<BaseUIDNode> m_Orphans = new List<BaseUIDNode>();

        //---------------------------------------------------------------------
        /// <summary>
        /// Nodes added not connected to a tree are held in a list of Orphans
        /// awaiting their points of connection to be added themselves.
        /// SONAR-1174 related.
        /// </summary>
        public List<BaseUIDNode> Orphans
        {
            get { return m_Orphans; }
            // A list set here replaces the one that BuildTree, AddNode and RemoveNode use from
            // then on.
            set { m_Orphans = value; }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Whether the tree is re-created whenever a node is added to the tree.
        /// SONAR-1174 related.
        /// </summary>
        public bool BuildTreeAsNodesAreAdded 
        {
            get { return m_bBuildTreeAsNodesAreAdded; }
            set { m_bBuildTreeAsNodesAreAdded = value; }
        }
        /// <summary>
        /// True makes every AddNode rebuild the tree. For a bulk load, set it false, add all the
        /// nodes, then call BuildTree once.
        /// </summary>
        private bool m_bBuildTreeAsNodesAreAdded = true;

        //---------------------------------------------------------------------
        /// <summary>
        /// Each node can only have one parent - but a parent can have an 
        /// infinite numer of children.  a.k.a. parent:child cardinality 1:n
        /// Faster to store a look up tables for child:parent relationship when it
        /// comes to filling in node connections recursively during bulk updates
        /// SONAR-1174 related.
        /// </summary>
        private ConcurrentDictionary<BaseUIDNode, BaseUIDNode> m_childParentNodeDictionary = new ConcurrentDictionary<BaseUIDNode, BaseUIDNode>();

        //---------------------------------------------------------------------
        /// <summary>
        /// The dictionary holding the parent/child couples (i.e. a key/value pair) 
        /// Each node can only have one parent - but a parent can have an infinite
        /// numer of children.  a.k.a. parent:child cardinality 1:n
        /// Faster to store a look up tables for child:parent relationship when it
        /// comes to filling in node connections recursively during bulk updates
        /// SONAR-1174 related.
        /// </summary>
        public ConcurrentDictionary<BaseUIDNode, BaseUIDNode> ChildParentNodeDictionary
        {
            // Keys compare by TreeNodeUID. A value is null when the parent was not yet known at
            // the time the child was added.
            get { return m_childParentNodeDictionary; }
            set { m_childParentNodeDictionary = value; }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// A thread safe lock object. Call its public methods like Enter*
        /// </summary>
        internal static LevelledReaderWriterLockSlim TreeLock = new LevelledReaderWriterLockSlim(0.1d, "BaseUIDTreeLock");

        //---------------------------------------------------------------------
        /// <summary>
        /// This method builds the tree based on UIDNode.ParentTreeNodeUID
        /// SONAR-1174 related.
        /// </summary>
        public void BuildTree()
        {
            // Methods in this class enter TreeLock again while already holding it (AddNode calls
            // BuildTree, Sort calls Sort), so the lock must let a thread enter recursively.
            using (TreeLock.EnterWrite(33000))
            {
                // Each pass places at most one orphan and then restarts the scan from the front.
                // There are never more passes than the orphan count at the start. Example: orphans
                // listed as child, then root, take two passes: the root is placed in pass one and
                // the child in pass two. Whatever is still unplaced after the last pass stays in
                // Orphans.
                for (int i = m_Orphans.Count; (i > 0) && (m_Orphans.Count > 0); --i)
                {
                    for (int j = 0; j < m_Orphans.Count; ++j)
                    {
                        BaseUIDNode o = m_Orphans[j];

                        // null node or unconnected node (e.g parent not exists)
                        if (o.ParentTreeNodeUID == null)
                        {
                            // A second parentless orphan throws. The exception leaves BuildTree
                            // and any AddNode that called it, with the node still in Orphans.
                            if (Root == null)
                            {
                                Root = o;
                            }
                            else
                            {
                                // cannot drop root
                                throw new Exception("BaseUIDTree.BuildTree() : More than one root node added (parent == null)");
                            }

                            m_Orphans.RemoveAt(j);
                            break;
                        }

                        // connected node
                        if ((Root != null) && (o.ParentTreeNodeUID == Root.TreeNodeUID))
                        {
                            // The return value is ignored, so the orphan leaves Orphans even when
                            // the root already has a child with that UID.
                            AttachChildToParent(o, Root);

                            // SONAR-1174 start
                            if (!ChildParentNodeDictionary.ContainsKey(o))
                            {
                                ChildParentNodeDictionary.Add(o, Root);
                            }
                            // SONAR-1174 end

                            m_Orphans.RemoveAt(j);
                            break;
                        }
                        else 
                        {
                            // Below the root level the parent is not searched for in the tree. It
                            // is the value stored in ChildParentNodeDictionary under this orphan's
                            // own UID, which AddNode sets to the node with the parent UID once that
                            // node is known. Until then null is stored and the orphan waits. When
                            // nothing matches, FirstOrDefault returns a default pair whose Value is
                            // null.
                            if (Root != null)
                            {
                                // 1. find the parent 
                                // 2. attach the node
                                // 3 remove it from orphans list

                                // SONAR-1174 start
                                // rather iterate through each node of the tree,
                                // finding the child:parent relationship is
                                // faster to store a look up tables for 
                                // child:parent relationship
                                BaseUIDNode parent =
                                    ChildParentNodeDictionary.Where(x => x.Key.TreeNodeUID == o.TreeNodeUID).FirstOrDefault().Value;

                                if (parent != null)
                                {
                                    AttachChildToParent(o, parent);

                                    if (!ChildParentNodeDictionary.ContainsKey(o))
                                    {
                                        ChildParentNodeDictionary.Add(o, parent);
                                    }

                                    m_Orphans.RemoveAt(j);
                                    break;
                                }
                                // SONAR-1174 end
                            }
                        }
                    }
                }
            }
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Returns a copy of this tree which can be altered without affecting this tree
        /// </summary>
        /// <returns>Deep copy of this tree</returns>
        public virtual BaseUIDTree DeepCopy()
        {
            // The copy starts with empty Orphans and with BuildTreeAsNodesAreAdded back at true.
            // Its ChildParentNodeDictionary is its own, mapping each copied node to its copied
            // parent.
            BaseUIDTree newTree = new BaseUIDTree();

            using (TreeLock.EnterWrite(33000))
            {
                if (Root != null)
                {
                    // The field is passed because a property cannot be passed by ref.
                    // Root.DeepCopy fills it with a node of the root's own type.
                    Root.DeepCopy(ref newTree.m_RootNode);
                }
            }

            // SONAR-1174 start
            if (newTree.Root != null)
            { ForEachInSubTree(newTree.Root, null, (n, p) => newTree.ChildParentNodeDictionary[n] = p); }
            // SONAR-1174 end

            return newTree;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Calls action with node and parent, then with each node below node and its parent
        /// </summary>
        private static void ForEachInSubTree(BaseUIDNode node, BaseUIDNode parent, Action<BaseUIDNode, BaseUIDNode> action)
        {
            action(node, parent);
            foreach (BaseUIDNode child in node.ChildUIDNodesInternal)
            {
                ForEachInSubTree(child, node, action);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Sorts the entire tree, recursively using the default sorter
        /// </summary>
        public void Sort()
        {
            using (TreeLock.EnterWrite(33000))
            { Sort(new DefaultBaseUIDNodeSorter()); }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Sorts the entire tree, recursively using a specified sorter
        /// </summary>
        /// <param name="comparer"></param>
        public void Sort(IComparer<BaseUIDNode> comparer)
        {
            using (TreeLock.EnterWrite(33000))
            {
                // Root itself is never moved; sorting starts at its children. With no Root there
                // is nothing to do.
                if (Root != null)
                {
                    Sort(Root.ChildUIDNodesInternal, comparer);
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Recursive sorting of all nodes and their children
        /// </summary>
        /// <param name="nodeCollection">The collection to start from</param>
        /// <param name="comparer">The sorter to use</param>
        public void Sort(List<BaseUIDNode> nodeCollection, IComparer<BaseUIDNode> comparer)
        {
            using (TreeLock.EnterWrite(33000))
            {
                // List.Sort is not stable, so nodes with equal names may swap places from one sort
                // to the next.
                nodeCollection.Sort(comparer);
                foreach (BaseUIDNode childUIDNode in nodeCollection)
                {
                    Sort(childUIDNode.ChildUIDNodesInternal, comparer);
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Default sorter using node names
        /// </summary>
        private class DefaultBaseUIDNodeSorter : IComparer<BaseUIDNode>
        {
            public int Compare(BaseUIDNode nx, BaseUIDNode ny)
            {
                // String.Compare without a culture argument uses the current culture and is
                // case-sensitive. A null name sorts before any other name.
                return String.Compare(nx.Name, ny.Name);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Clearing the tree of nodes
        /// </summary>
        public void Clear()
        {
            using (TreeLock.EnterWrite(33000))
            {
                // The map is cleared only after the lock is released, so another thread may
                // briefly see an empty tree alongside the old map.
                m_Orphans.Clear();
                // Nodes dropped here keep their own children and parent UIDs; they are only
                // unlinked from this tree.
                Root = null;
            }

            // SONAR-1174 start
            ChildParentNodeDictionary.Clear();
            // SONAR-1174 end
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Used to add a new node to the tree.
        /// </summary>
        /// <param name="nodeType"></param>
        /// <param name="treeNodeUID"></param>
        /// <param name="parentTreeNodeUID"></param>
        /// <param name="name"></param> 
        /// <returns></returns>
        public BaseUIDNode AddNode(Type nodeType, BaseUID treeNodeUID, BaseUID parentTreeNodeUID, string name)
        {
            BaseUIDNode newNode = null;

            using (TreeLock.EnterWrite(33000))
            {
                // A node that names itself as its parent is only logged; it is still added.
                if (treeNodeUID == parentTreeNodeUID)
                { WindowsEvent.Log("UIDTree.AddNode() : Parent uid is same as node uid"); }

                // Checked before the type, so a duplicate UID is refused even when the type is
                // also bad. Both refusals return null and add nothing.
                if (UIDExists(treeNodeUID))
                {
                    WindowsEvent.Log("UIDTree.AddNode() : node already exists with that uid");
                    return null;
                }

                if (!typeof(BaseUIDNode).IsAssignableFrom(nodeType))
                {
                    WindowsEvent.Log("UIDTree.AddNode() : nodeType provided is not inherited from BaseUIDNode");
                    return null;
                }

                // Activator needs a public parameterless constructor. An abstract type, or one
                // without such a constructor, makes CreateInstance throw, and the exception leaves
                // this method.
                newNode = Activator.CreateInstance(nodeType) as BaseUIDNode;
                newNode.TreeNodeUID = treeNodeUID;
                newNode.ParentTreeNodeUID = parentTreeNodeUID;
                newNode.Name = name;

                // Orphans added earlier that name this node as their parent are pointed at it.
                foreach (BaseUIDNode orphan in m_Orphans.Where(x => x.ParentTreeNodeUID == treeNodeUID))
                { ChildParentNodeDictionary[orphan] = newNode; }

                // Every new node starts as an orphan; only BuildTree moves it into the tree.
                m_Orphans.Add(newNode);

                // SONAR-1174 start
                // Get the childnode(s)
                BaseUIDNode parentNode = null;
                // Only nodes already in the map can be found as the parent, and the root is in it
                // only if it was added through this method. If the parent is added later, its own
                // AddNode updates this entry.
                foreach (BaseUIDNode childNode in ChildParentNodeDictionary.Keys)
                {
                    if (childNode.TreeNodeUID == parentTreeNodeUID)
                    {
                        parentNode = childNode;
                        break;
                    }
                }

                // add node to dictionary
                if (!ChildParentNodeDictionary.ContainsKey(newNode))
                {
                    // ContainsKey compares by UID, so an existing key with the same UID keeps its
                    // old parent.
                    ChildParentNodeDictionary.Add(newNode, parentNode);
                }
                // SONAR-1174 end

                // SONAR-1174 start
                if (BuildTreeAsNodesAreAdded)
                {
                    // BuildTree may throw on a second root. No node is returned then, but the new
                    // node stays in Orphans and in the map.
                    BuildTree();
                }
                // SONAR-1174 end
            }

            // The returned node may still be an orphan, either because BuildTreeAsNodesAreAdded is
            // false or because its parent could not be placed.
            return newNode;
        }
        //---------------------------------------------------------------------
        private bool UIDExists(BaseUID treeNodeUID)
        {
            // The map is searched only while a root exists; before that, only Orphans are checked.
            // AddNode calls this with the write lock held, so EnterRead here is a nested entry.
            bool r_bFoundInTree = false;
            bool r_bFoundInOrphans = false;
            using (TreeLock.EnterRead())
            {
                for (int i = 0; i < m_Orphans.Count; ++i)
                {
                    if (m_Orphans[i].TreeNodeUID == treeNodeUID)
                    {
                        r_bFoundInOrphans = true;
                        break;
                    }
                }

                // SONAR-1174 start
                if (Root != null)
                {
                    // search in ChildParentNodeDictionary rather in tree
                    r_bFoundInTree = ChildParentNodeDictionary.Where(x => x.Key.TreeNodeUID == treeNodeUID).FirstOrDefault().Key != null;
                }
                // SONAR-1174 end
            }
            return (r_bFoundInTree || r_bFoundInOrphans);

        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Used to attach an node to a parent node
        /// </summary>
        /// <param name="childNode"></param>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        public bool AttachChildToParent(BaseUIDNode childNode, BaseUIDNode parentNode)
        {
            // The duplicate check covers only the parent's direct children, so the same UID
            // elsewhere in the tree goes unnoticed. The child's ParentTreeNodeUID is overwritten
            // to match its new parent.
            bool r_bSuccess = false;
            using (TreeLock.EnterWrite(33000))
            {
                if (!(parentNode == null))
                {
                    if (parentNode.ChildUIDNodesInternal.Find(
                        delegate(BaseUIDNode child) { return child.TreeNodeUID == childNode.TreeNodeUID; })
                        == null)
                    {
                        parentNode.ChildUIDNodesInternal.Add(childNode);
                        childNode.ParentTreeNodeUID = parentNode.TreeNodeUID;
                        r_bSuccess = true;
                    }
                    else
                    {
                        WindowsEvent.Log("BaseUIDTree.AttachChildToParent() : Child already exists on parent");
                    }
                }
                else
                {
                    // With no parent, the node becomes Root only if there is none yet. The result
                    // stays false in this branch even when the node does become Root.
                    if (Root == null)
                    {
                        Root = childNode;
                        childNode.ParentTreeNodeUID = null;
                    }
                    else
                    {
                        WindowsEvent.Log("BaseUIDTree.AttachChildToParent() : Can not have more than one root node (parent == null)");
                    }
                }
            }
            return r_bSuccess;
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Used to remove a node from the tree. Its children are also removed
        /// </summary>
        /// <param name="treeNodeUID"></param>
        /// <returns>true if the node was successfully removed</returns>
        public bool RemoveNode(BaseUID treeNodeUID)
        {
            bool r_bSuccess = false;

            using (TreeLock.EnterWrite(33000))
            {
                // Taking the node out of its parent's list removes its whole sub-tree with it.
                // The sub-tree also leaves ChildParentNodeDictionary, so its UIDs can be added
                // again.
                BaseUIDNode nodeToRemove = FindNodeByTreeUID(treeNodeUID);
                if (nodeToRemove != null)
                {
                    if (nodeToRemove.ParentTreeNodeUID == null)
                    {
                        // A parentless node that is not the current root is not removed here; it
                        // falls through to the orphan list.
                        if (ReferenceEquals(nodeToRemove, Root))
                        {
                            Root = null;
                            r_bSuccess = true;
                        }
                    }
                    else
                    {
                        BaseUIDNode parentNode = FindNodeByTreeUID(nodeToRemove.ParentTreeNodeUID);
                        if (parentNode != null)
                        {
                            // Removes every direct child with this UID, not just the first.
                            parentNode.ChildUIDNodesInternal.RemoveAll(
                                    delegate(BaseUIDNode child) { return child.TreeNodeUID == treeNodeUID; }
                                );
                            r_bSuccess = true;
                        }
                    }
                }

                if (r_bSuccess)
                { ForEachInSubTree(nodeToRemove, null, (n, p) => ChildParentNodeDictionary.Remove(n)); }

                if (!r_bSuccess)
                {
                    // Orphans are tried only when removal from the tree failed. A UID present in
                    // both the tree and Orphans loses only its tree copy.
                    if (m_Orphans.RemoveAll(
                        delegate(BaseUIDNode child) { return child.TreeNodeUID == treeNodeUID; }
                        )  > 0)
                    {
                        r_bSuccess = true;
                    }
                }
            }
            return r_bSuccess;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Locates a specific node given its formal UID. Using this method
        /// is better than using e.g. FindNodeByName because the UIDs are 
        /// all thread safe and immutable. To find all nodes of a specific
        /// type, call FindNodeByTreeUIDType with retrieved TreeNodeUID's.
        /// </summary>
        /// <param name="treeNodeUID"></param>
        /// <returns></returns>
        public BaseUIDNode FindNodeByTreeUID(BaseUID treeNodeUID)
        {
            BaseUIDNode result = null;

            using (TreeLock.EnterRead())
            {
                // Any exception during the search is swallowed and gives null, the same as not
                // found. Orphans are never searched.
                try
                {
                    if (Root != null)
                    {
                        // When twiddling with the UI, there are transitionary moments when 
                        // no root exists. Particularly during RTOW complete_setup wayponts
                        // This manifests as situation exceptions, which trickles up to the 
                        // UI to produce severe red dots 
                        if (Root.TreeNodeUID == treeNodeUID)
                        {
                            result = Root;
                        }
                        else
                        {
                            // The search is depth-first in list order and the first match wins, so
                            // if a UID appears twice, the node in the earlier branch is returned.
                            result = FindNodeByTreeUID(Root.ChildUIDNodesInternal, treeNodeUID);
                        }
                    }
                }
                catch { }
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// The recursive helper method behind FindNodeByTreeUID(BaseUID treeNodeUID)
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="treeNodeUID"></param>
        /// <returns></returns>
        public BaseUIDNode FindNodeByTreeUID(List<BaseUIDNode> nodeCollection, BaseUID treeNodeUID)
        {
            BaseUIDNode result = null;

            using (TreeLock.EnterRead())
            {
                // A null UID never matches below the root.
                if (treeNodeUID != null)
                {
                    foreach (BaseUIDNode childUIDNode in nodeCollection)
                    {
                        if (childUIDNode.TreeNodeUID == treeNodeUID)
                        {
                            result = childUIDNode;
                            break;
                        }

                        BaseUIDNode possibleNode = FindNodeByTreeUID(childUIDNode.ChildUIDNodesInternal, treeNodeUID);
                        if (possibleNode != null)
                        {
                            result = possibleNode;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Locates all nodes with a specific name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<BaseUIDNode> FindNodesByName(string name)
        {
            List<BaseUIDNode> result = new List<BaseUIDNode>();

            using (TreeLock.EnterRead())
            {
                // hande the Root
                if (Root != null)
                {
                    if (Root.Name == name)
                    {
                        result.Add(Root);
                    }

                    // A name match on the root still searches all of its children, as the helper
                    // below does for every node.
                    result.AddRange(FindNodesByName(Root.ChildUIDNodesInternal, name));
                }
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// The recursive helper method behind FindNodesByName
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<BaseUIDNode> FindNodesByName(List<BaseUIDNode> nodeCollection, string name)
        {
            // A matching node's descendants are searched too. Example: Root > A named x > B named
            // x returns A and B.
            List<BaseUIDNode> result = new List<BaseUIDNode>();
            using (TreeLock.EnterRead())
            {
                // handle all nodes from this level down
                foreach (BaseUIDNode childUIDNode in nodeCollection)
                {
                    // add the descendants
                    if (childUIDNode.Name == name)
                    {
                        result.Add(childUIDNode);
                    }
                    result.AddRange(FindNodesByName(childUIDNode.ChildUIDNodesInternal, name));
                }
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Locates all instance of a specific class
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<BaseUIDNode> FindNodesByType(Type type)
        {
            List<BaseUIDNode> result = new List<BaseUIDNode>();

            using (TreeLock.EnterRead())
            {
                // hande the Root
                if (Root != null)
                {
                    // Matches the exact runtime type only; a subclass of type is not matched.
                    if (Root.GetType() == type)
                    {
                        result.Add(Root);
                    }

                    result.AddRange(FindNodesByType(Root.ChildUIDNodesInternal, type));
                }
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// The recursive helper method behind FindNodesByType
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<BaseUIDNode> FindNodesByType(List<BaseUIDNode> nodeCollection, Type type)
        {
            // Searches below each match too, as the name search does, and compares exact types.
            List<BaseUIDNode> result = new List<BaseUIDNode>();
            using (TreeLock.EnterRead())
            {
                // handle all nodes from this level down
                foreach (BaseUIDNode childUIDNode in nodeCollection)
                {
                    // add the descendants
                    if (childUIDNode.GetType() == type)
                    {
                        result.Add(childUIDNode);
                    }
                    result.AddRange(FindNodesByType(childUIDNode.ChildUIDNodesInternal, type));
                }
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Locates all nodes with a specific UID type. This is how best to
        /// locate all instances of... say... SurfaceLocationUID in the tree
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<BaseUIDNode> FindNodesByTreeUIDType(Type type)
        {
            List<BaseUIDNode> result = new List<BaseUIDNode>();

            using (TreeLock.EnterRead())
            {
                // hande the Root
                if (Root != null)
                {
                    // Every node in the tree, root included, must have a TreeNodeUID. A null one
                    // throws a NullReferenceException, which is not caught here. The match is on
                    // the exact type, so a derived UID type is not found through its base type.
                    if (Root.TreeNodeUID.GetType() == type)
                    {
                        result.Add(Root);
                    }

                    result.AddRange(FindNodesByTreeUIDType(Root.ChildUIDNodesInternal, type));
                }
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// The recursive helper method behind FindNodesByTreeUIDType
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<BaseUIDNode> FindNodesByTreeUIDType(List<BaseUIDNode> nodeCollection, Type type)
        {
            // Searches below each match too. A node with a null TreeNodeUID throws here.
            List<BaseUIDNode> result = new List<BaseUIDNode>();
            using (TreeLock.EnterRead())
            {
                // handle all nodes from this level down
                foreach (BaseUIDNode childUIDNode in nodeCollection)
                {
                    // add the descendants
                    if (childUIDNode.TreeNodeUID.GetType() == type)
                    {
                        result.Add(childUIDNode);
                    }
                    result.AddRange(FindNodesByTreeUIDType(childUIDNode.ChildUIDNodesInternal, type));
                }
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// When the UI parser processes the notification of hidden tree nodes
        /// it cloaks all effected branches with the cloak flag
        /// </summary>
        /// <param name="node"></param>
        /// <param name="state"></param>
        /// <param name="recursive"></param>
        public void SetCloakState(BaseUIDNode node, bool state, bool recursive)
        {
            using (TreeLock.EnterWrite(33000))
            {
                // node must not be null. A non-recursive call flags only this node. Descendants
                // are overwritten and their previous states are not kept, so uncloaking a branch
                // also uncloaks nodes that had been hidden on their own.
                node.Cloaked = state;

                if (recursive)
                {
                    SetCloakState(node.ChildUIDNodesInternal, state);
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// The heler recursive method for SetCloakState 
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="state"></param>
        public void SetCloakState(List<BaseUIDNode> nodeCollection, bool state)
        {
            using (TreeLock.EnterWrite(33000))
            {
                foreach (BaseUIDNode childUIDNode in nodeCollection)
                {
                    childUIDNode.Cloaked = state;
                    SetCloakState(childUIDNode.ChildUIDNodesInternal, state);
                }
            }
        }


        //---------------------------------------------------------------------
        /// <summary>
        /// Whenever a tree subnode is appended to an existing UID tree,
        /// if any nodes exist already, copy across their expand states.
        /// </summary>
        /// <param name="destinationTree"></param>
        public void CopyOutExistingTreeNodeExpandStates(BaseUIDTree destinationTree)
        {
            using (TreeLock.EnterWrite(33000))
            {
                if (destinationTree != null)
                {
                    // Copies from this tree into destinationTree, not the other way round. Both
                    // roots must exist; a null Root on either side throws here, and this method
                    // does not catch it.
                    destinationTree.Root.Expanded = Root.Expanded;
                    CopyOutExistingTreeNodeExpandStates(destinationTree.Root.ChildUIDNodesInternal);
                }
            }
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// The helper recursive method for CopyOutExistingTreeNodeExpandStates
        /// </summary>
        /// <param name="destinationChildUIDNodeCollection"></param>
        public void CopyOutExistingTreeNodeExpandStates(List<BaseUIDNode> destinationChildUIDNodeCollection)
        {
            // Any exception ends the copy silently, leaving some nodes updated and others not.
            try
            {
                using (TreeLock.EnterWrite(33000))
                {
                    foreach (BaseUIDNode childUIDNode in destinationChildUIDNodeCollection)
                    {
                        // Each lookup walks this whole tree from the root, so the cost is the
                        // destination size times the size of this tree. A node with no match here
                        // keeps its own Expanded.
                        BaseUIDNode newNode = FindNodeByTreeUID(childUIDNode.TreeNodeUID);
                        if (newNode != null)
                        {
                            childUIDNode.Expanded = newNode.Expanded;
                        }
                        CopyOutExistingTreeNodeExpandStates(childUIDNode.ChildUIDNodesInternal);
                    }
                }
            }
            catch
            { }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Takes a tree, and merges it with the current one by finding
        /// all nodes with equivalent parents in this tree, and substituting
        /// them out with the new node, in effect, preserving the chil nodes
        /// that are already stored. This method assumes that each UID instance
        /// that holds grandparent to granchild state data are completely 
        /// complete and immutable
        /// </summary>
        /// <param name="subTree"></param>
        public void MergeSubTree(BaseUIDTree subTree)
        {
            // subTree must not be null. With no root here, the sub-tree's root object becomes this
            // Root, shared rather than copied, and its nodes enter the map. With a root here,
            // subTree must also have a root, or the expand-state copy throws.
            using (TreeLock.EnterWrite(33000))
            {
                // Implication: Since a new node is being added at this stage, no grand-children
                // should exist in this tree.
                if (Root == null)
                {
                    // Even if the new tree exists already in some form, we want to
                    // use the new node
                    Root = subTree.Root;
                    if (Root != null)
                    { ForEachInSubTree(Root, null, (n, p) => ChildParentNodeDictionary[n] = p); }
                }
                else
                {
                    // Here we copy out the expanded flags from this tree
                    // into the new tree. We need to do this at the UIDNode level and
                    // by using only the properties contained in their parent (BaseUIDNode)
                    // because if we go any further, this becomes animal specific
                    CopyOutExistingTreeNodeExpandStates(subTree);

                    // We copy the primary entries, because we are going to substitute them out
                    // If we do not do this, the tree will complain that it's being manipulated inside its own loop
                    List<BaseUIDNode> primaryEntries = new List<BaseUIDNode>(subTree.Root.ChildUIDNodesInternal);

                    // for each new node, iterate through each node of the tree,
                    // finding the one that will be substituted out. We need the
                    // parent referenced from there, so that we can insert the new
                    // node cleanly in its place.
                    foreach (BaseUIDNode child in primaryEntries)
                    {
                        // Only the direct children of the sub-tree root are merged; the sub-tree
                        // root itself is never placed. An exception skips only this child.
                        try
                        {
                            // Find if this new node is a severely divergent take on an existing one by associative lookup
                            BaseUIDNode oldNode = ChildParentNodeDictionary.Keys.FirstOrDefault(x => x.TreeNodeUID == child.TreeNodeUID);
                            // For a match, indexing the map with child finds the old node's entry,
                            // because keys compare by TreeNodeUID. The old node and all its
                            // children are replaced by the new node together with the new node's
                            // own children, in the tree and in the map.
                            if (oldNode != null)
                            {
                                // Here we've found a node that is very different but indeed exists
                                // we'll have to remove it and its (hitherto persevered) child nodes
                                // from the system .. the new nodes will only be useful if they give rise
                                // to a different grandchildren naming structure, which they are not at this
                                // stage

                                // Get this node's parent, in && out the old node
                                BaseUIDNode parent = ChildParentNodeDictionary[child];
                                // A null stored parent throws. So does an old node missing from
                                // that parent's list, since IndexOf then returns -1 and Insert
                                // fails. In both cases the catch drops this child and leaves the
                                // tree unchanged.
                                int oldNodeIndex = parent.ChildUIDNodesInternal.IndexOf(oldNode);

                                // assumption: Just because this node is new, it doesn't mean that its child nodes should also be new
                                parent.ChildUIDNodesInternal.Remove(oldNode);
                                // Inserting at the old index keeps the siblings in their order.
                                parent.ChildUIDNodesInternal.Insert(oldNodeIndex, child);

                                // update the substituted in node to know its parentage
                                child.ParentTreeNodeUID = parent.TreeNodeUID;
                                ForEachInSubTree(oldNode, null, (n, p) => ChildParentNodeDictionary.Remove(n));
                                ForEachInSubTree(child, parent, (n, p) => ChildParentNodeDictionary[n] = p);
                            }
                            else
                            {
                                // The Clever Bit. If this new node fails to find a match, it is
                                // on the premise that it is either the first of its per-array type
                                // or that this is a trully new node. Either way, we want to keep it
                                // and append it to the root list

                                // FIX: SONAR-2426 - There seems to be a case in which a node with a tree UID of
                                // All-Zeroes (00 AC) is added to the map, re-arranging the nodes. Unfortunately
                                // this may lead to a crash here, where Root is null, usually means no
                                // connection to the positioning system ... but created an exception
                                // non the less

                                if (Root != null)
                                {
                                    // An unmatched node is appended under the root with its
                                    // ParentTreeNodeUID unchanged. It and its children enter the
                                    // map, so a later merge with the same UID replaces it.
                                    Root.ChildUIDNodesInternal.Add(child);
                                    ForEachInSubTree(child, Root, (n, p) => ChildParentNodeDictionary[n] = p);
                                }
                                else
                                {
                                    Root = subTree.Root;
                                }
                            }
                        }
                        catch
                        { }
                    }
                }
            }
        }
    }
}

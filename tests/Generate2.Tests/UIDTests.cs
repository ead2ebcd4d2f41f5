/*
 * Exercises the UID classes and the BaseUIDTree built from them as xUnit facts. The static UIDs R,
 * A, B, C and A1 are shared by every test, and Tree builds a fresh two-node tree for each test
 * that needs one, so no tree state carries between facts. Each fact adds, finds, sorts, cloaks,
 * merges, removes, copies or rebuilds nodes, then asserts the resulting shape or lookup results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ixmebex.UID;
using Xunit;

namespace Generate2.Tests
{
    public class UIDTests
    {
        /// <summary>
        /// The values 1, 2, 3, 5 and 4 are all different, so every UID in a test tree is a distinct
        /// key. A1 is a HeadingDeviceUID, which lets FindNodesByTreeUIDType pick it out by its
        /// class alone.
        /// </summary>
        private static readonly DeviceUID R = new DeviceUID(1), A = new DeviceUID(2), B = new DeviceUID(3), C = new DeviceUID(5);
        private static readonly HeadingDeviceUID A1 = new HeadingDeviceUID(4);

        /// <summary>
        /// Makes R the root, with a null parent, and A its only child. Callers choose the node
        /// classes, so the same shape serves typed lookups, merges and DeepCopy.
        /// </summary>
        private static BaseUIDTree Tree(Type rootType, Type childType)
        {
            BaseUIDTree tree = new BaseUIDTree();
            tree.AddNode(rootType, R, null, "root");
            tree.AddNode(childType, A, R, "a");
            return tree;
        }

        // UID value, equality by class and value, XML round trip, names, derived types.
        [Fact]
        public void UIDs_ValueEqualityXmlNamesDerivedTypes()
        {
            Assert.Equal(5, new GyroTransceiverDeviceUID(5).Value);
            Assert.True(new HeadingDeviceUID(7) == new HeadingDeviceUID(7));
            // A UID of another class with the same value is unequal, and comparing with null
            // yields false instead of throwing.
            Assert.False(new HeadingDeviceUID(7) == new DepthDeviceUID(7) || new HeadingDeviceUID(7) == null);
            Assert.True(new HeadingDeviceUID(7) != new HeadingDeviceUID(8));
            // as OutputControl does: two new DeviceUIDs are distinct keys; an equal UID finds its entry
            var keys = new Dictionary<DeviceUID, int> { { new DeviceUID(), 1 }, { new DeviceUID(), 2 }, { new HeadingDeviceUID(7), 3 } };
            Assert.Equal(3, keys[new HeadingDeviceUID(7)]);

            XmlDocument doc = new XmlDocument();
            XmlElement e = doc.CreateElement("NSH");
            NavControllerDeviceUID uid = new NavControllerDeviceUID();
            // SaveUIDToXML writes a child element named UID into e, which is read back by that
            // tag. GenerateUIDFromXML must recreate the concrete class, not only the value.
            BaseUID.SaveUIDToXML(ref doc, ref e, "UID", uid);
            BaseUID back = BaseUID.GenerateUIDFromXML(e.GetElementsByTagName("UID")[0] as XmlElement);
            Assert.IsType<NavControllerDeviceUID>(back);
            Assert.Equal(uid, back);

            Assert.Equal("NSH", NavControllerDeviceUID.Name);
            Assert.Equal("Device", HeadingDeviceUID.CategoryName);
            Assert.Equal("GridPositionObs", GridPositionObsUID.Name);
            List<Type> obs = ObservationUID.GetDerivedTypes();
            // 21 entries that are all distinct, so no observation UID class is listed twice.
            Assert.Equal(21, obs.Count);
            Assert.Equal(21, obs.Distinct().Count());
            Assert.Contains(typeof(NoiseObsUID), obs);
            Assert.Contains(typeof(USVReferenceFrameUID), BaseUID.GetDerivedTypes());
        }

        // Every device UID class, subclasses of subclasses too, is in the device category's list.
        [Fact]
        public void DeviceDerivedTypes_ListEveryDeviceUIDClass()
        {
            List<Type> devices = DeviceUID.GetDerivedTypes();
            // IsAssignableFrom also matches DeviceUID itself, so the list must contain the base
            // class as well. Any missing class leaves Except non-empty and fails the test.
            Assert.Empty(typeof(DeviceUID).Assembly.GetTypes().Where(t => typeof(DeviceUID).IsAssignableFrom(t)).Except(devices));
        }

        // The UID tree.
        [Fact]
        public void Tree_AddFindSortCloakMergeRemove()
        {
            BaseUIDTree tree = new BaseUIDTree();
            tree.AddNode(typeof(BaseUIDNode), A1, A, "a1"); // before its parent and the root
            tree.AddNode(typeof(SystemRootUIDNode), R, null, "root");
            tree.AddNode(typeof(BaseUIDNode), B, R, "b");
            tree.AddNode(typeof(ReferenceFrameUIDNode), A, R, "a");
            // No orphans remain, so a1, added before A and R existed, was placed once its parent
            // arrived.
            Assert.Empty(tree.Orphans);
            Assert.Same(tree.FindNodeByTreeUID(A), tree.FindNodesByType(typeof(ReferenceFrameUIDNode)).Single());
            Assert.Equal(A, tree.FindNodesByTreeUIDType(typeof(HeadingDeviceUID)).Single().ParentTreeNodeUID);
            Assert.Equal(B, tree.FindNodesByName("b").Single().TreeNodeUID);

            tree.Sort();
            // Sort orders children by name: b was added before a, yet a comes first.
            Assert.Equal(new[] { "a", "b" }, tree.Root.ChildUIDNodes.Select(n => n.Name));
            tree.SetCloakState(tree.FindNodeByTreeUID(A), true, true);
            // Cloaking A with both flags true also cloaks its child A1, while sibling B stays
            // uncloaked.
            Assert.Equal(new[] { true, true, false }, new BaseUID[] { A, A1, B }.Select(u => tree.FindNodeByTreeUID(u).Cloaked));

            // a is replaced in its place (with its expand state, without its old child), c is appended
            tree.FindNodeByTreeUID(A).Expanded = true;
            BaseUIDTree sub = Tree(typeof(SystemRootUIDNode), typeof(ReferenceFrameUIDNode));
            sub.FindNodeByTreeUID(A).Name = "a2";
            sub.AddNode(typeof(BaseUIDNode), C, R, "c");
            tree.MergeSubTree(sub);
            Assert.Equal(new[] { "a2", "b", "c" }, tree.Root.ChildUIDNodes.Select(n => n.Name));
            Assert.True(tree.FindNodeByTreeUID(A).Expanded);
            Assert.Null(tree.FindNodeByTreeUID(A1));

            // RemoveNode returns true because B was found; the remaining children keep a2 before
            // c.
            Assert.True(tree.RemoveNode(B));
            Assert.Equal(new[] { "a2", "c" }, tree.Root.ChildUIDNodes.Select(n => n.Name));
        }

        [Fact]
        public void FindNodes_ReturnMatchesBelowAMatch()
        {
            BaseUIDTree tree = Tree(typeof(BaseUIDNode), typeof(BaseUIDNode));
            tree.AddNode(typeof(BaseUIDNode), C, A, "a");
            // Results come in tree order and include nodes below a match. C sits under A, yet both
            // are returned, so the search goes on past a hit.
            Assert.Equal(new BaseUID[] { R, A, C }, tree.FindNodesByTreeUIDType(typeof(DeviceUID)).Select(n => n.TreeNodeUID));
            Assert.Equal(new BaseUID[] { A, C }, tree.FindNodesByName("a").Select(n => n.TreeNodeUID));
            // All three nodes, the root included, are BaseUIDNode.
            Assert.Equal(3, tree.FindNodesByType(typeof(BaseUIDNode)).Count);
        }

        // A second merge of the same sub-tree replaces its nodes again, into a tree with or
        // without a root; a child the merge dropped can be added again.
        [Fact]
        public void MergeSubTree_Twice_ReplacesInsteadOfAppending()
        {
            BaseUIDTree sub = Tree(typeof(BaseUIDNode), typeof(BaseUIDNode));
            sub.AddNode(typeof(BaseUIDNode), C, R, "c");
            BaseUIDTree tree = Tree(typeof(BaseUIDNode), typeof(BaseUIDNode));
            tree.AddNode(typeof(BaseUIDNode), A1, A, "a1");
            BaseUIDTree empty = new BaseUIDTree();
            // The empty tree has no root, so the merge must take one from sub. Both trees end with
            // exactly a and c under the root, despite two merges.
            foreach (BaseUIDTree t in new[] { tree, empty })
            {
                t.MergeSubTree(sub);
                t.MergeSubTree(sub);
                Assert.Equal(new[] { "a", "c" }, t.Root.ChildUIDNodes.Select(n => n.Name));
            }
            // The merge dropped A1 together with the old A, so adding it again is accepted.
            Assert.NotNull(tree.AddNode(typeof(BaseUIDNode), A1, A, "a1"));
        }

        [Fact]
        public void BuildTree_PlacesWaitingOrphans_KeepsOneWithoutParent()
        {
            // With building off, every added node, the root included, waits in Orphans until
            // BuildTree runs: hence the count of 4.
            BaseUIDTree tree = new BaseUIDTree() { BuildTreeAsNodesAreAdded = false };
            tree.AddNode(typeof(BaseUIDNode), A1, A, "a1");
            tree.AddNode(typeof(BaseUIDNode), C, new DeviceUID(99), "lost");
            tree.AddNode(typeof(BaseUIDNode), A, R, "a");
            tree.AddNode(typeof(BaseUIDNode), R, null, "root");
            Assert.Equal(4, tree.Orphans.Count);
            tree.BuildTree();
            // C names parent 99, which never exists, so it alone stays an orphan. a1 is placed
            // under A even though it was added first.
            Assert.Equal(C, tree.Orphans.Single().TreeNodeUID);
            Assert.Equal(A, tree.FindNodeByTreeUID(A1).ParentTreeNodeUID);
        }

        [Fact]
        public void AddNode_RefusesDuplicateOrNonNodeType_SecondRootThrows()
        {
            BaseUIDTree tree = Tree(typeof(BaseUIDNode), typeof(BaseUIDNode));
            // A duplicate UID and a type that is not a node each return null. A second node with a
            // null parent counts as a second root and throws.
            Assert.Null(tree.AddNode(typeof(BaseUIDNode), A, R, "again"));
            Assert.Null(tree.AddNode(typeof(string), B, R, "bad"));
            Assert.Throws<Exception>(() => tree.AddNode(typeof(BaseUIDNode), C, null, "root2"));
        }

        [Fact]
        public void RemoveNode_TakesSubTree_WhoseUIDsCanBeAddedAgain()
        {
            BaseUIDTree tree = Tree(typeof(BaseUIDNode), typeof(BaseUIDNode));
            tree.AddNode(typeof(BaseUIDNode), A1, A, "a1");
            // Removing A takes A1 with it, and both UIDs can be used again afterwards.
            Assert.True(tree.RemoveNode(A));
            Assert.Null(tree.FindNodeByTreeUID(A1));
            Assert.NotNull(tree.AddNode(typeof(BaseUIDNode), A, R, "a"));
            Assert.NotNull(tree.AddNode(typeof(BaseUIDNode), A1, A, "a1"));
            Assert.Equal(A, tree.FindNodeByTreeUID(A1).ParentTreeNodeUID);
        }

        [Fact]
        public void DeepCopy_KeepsNodeTypes_AndIsIndependent()
        {
            BaseUIDTree tree = Tree(typeof(SystemRootUIDNode), typeof(ObservationUIDNode));
            // The copy must keep the ObservationUIDNode class and hold new node objects. Adding
            // under the copy's A therefore leaves the original A childless.
            BaseUIDTree copy = tree.DeepCopy();
            Assert.IsType<ObservationUIDNode>(copy.FindNodeByTreeUID(A));
            Assert.NotSame(tree.FindNodeByTreeUID(A), copy.FindNodeByTreeUID(A));
            copy.AddNode(typeof(BaseUIDNode), A1, A, "a1");
            Assert.Single(copy.FindNodeByTreeUID(A).ChildUIDNodes);
            Assert.Empty(tree.FindNodeByTreeUID(A).ChildUIDNodes);
            // Clearing the copy leaves the original intact: A is still there, so a duplicate add
            // is refused.
            copy.Clear();
            Assert.Null(tree.AddNode(typeof(BaseUIDNode), A, R, "dup"));
        }
    }
}

/*
 * Tests how UiNodeMap turns recorded nodes into ui nodes, the labels and descriptions these get,
 * the ui tree kept in step while recording, and AcMrUiUtil's reading and setting of relative
 * points. The nested classes give the cases: a CommandNode subclass with no entry of its own, a
 * node type with no mapping, a command node hidden only through INode, and a bare point node. The
 * relative point tests use no Session, as they work only on nodes built here.
 */
using System.Reflection;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.MacroRecorderUi;
using Xunit;
using LocalResources = Autodesk.AutoCAD.MacroRecorderUi.LocalResources;

namespace AcMrUi.Tests
{
    /// <summary>
    /// The action tree model: the ui nodes of the recorded nodes.
    /// </summary>
    public class TreeTests
    {
        public class CustomCommandNode : CommandNode
        {
        }

        public class UnmappedNode : Node
        {
        }

        /// <summary>
        /// Listing INode again lets the explicit Visible replace the inherited one for every call
        /// made through the interface.
        /// </summary>
        public class HiddenCommandNode : CommandNode, INode
        {
            bool INode.Visible { get { return false; } }
        }

        /// <summary>
        /// A point given at a prompt, as AutoCAD's recorder records one
        /// </summary>
        public class PointNode : Node, IGetPointNode
        {
            /// <summary>
            /// Only CanBeRelative and Relative are set here; the other members stay at their
            /// defaults.
            /// </summary>
            public string Prompt { get; set; }
            public ReturnStatus ReturnStatus { get; set; }
            public InputModes InputMode { get; set; }
            public bool CanBeRelative { get; set; }
            public bool Relative { get; set; }

            public string GetValueAsString(bool forDisplay)
            {
                return null;
            }
        }

        [Fact]
        public void UiNodeMapMapsByNodeIdByBaseTypeAndFallsBackToBaseUiNode()
        {
            Session.Reset();
            UiNodeMap map = new UiNodeMap();

            Assert.IsType<UiCommandNode>(map.CreateUiNode(new CommandNode()));
            // A subclass takes its base type's ui node; a type with none falls back to BaseUiNode,
            // and that choice is then found in the map under the type's full name.
            Assert.IsType<UiCommandNode>(map.CreateUiNode(new CustomCommandNode()));
            Assert.IsType<BaseUiNode>(map.CreateUiNode(new UnmappedNode()));
            Assert.Equal(typeof(BaseUiNode), map[typeof(UnmappedNode).FullName]);
        }

        [Fact]
        public void UiNodeMapSkipsInvisibleNodesUnlessAllNodesAreShown()
        {
            Session.Reset();
            UiNodeMap map = new UiNodeMap();
            CommandNode hidden = new HiddenCommandNode();
            // The static switch is set through reflection and put back in finally, so a failed
            // check can't leave every node shown for later tests.
            FieldInfo showAll = typeof(UiServices).GetField("m_bShowAllNodes", BindingFlags.NonPublic | BindingFlags.Static);

            Assert.Null(map.CreateUiNode(hidden));
            showAll.SetValue(null, true);
            try
            {
                Assert.IsType<UiCommandNode>(map.CreateUiNode(hidden));
            }
            finally
            {
                showAll.SetValue(null, false);
            }
        }

        [Fact]
        public void LabelsAndDescriptions()
        {
            Session.Reset();
            UiNodeMap map = new UiNodeMap();
            UserMessageNode message = new UserMessageNode();
            message.Message = "Look here";
            SysvarNode sysvar = new SysvarNode();
            sysvar.Name = "LUNITS";
            sysvar.Value = 4;

            IUiNode uiMessage = map.CreateUiNode(message);
            Assert.Equal(LocalResources.USER_MESSAGE_NODE_LABEL, uiMessage.Label);
            Assert.Equal("Look here", uiMessage.Description);
            // A system variable reads as name = value, here LUNITS = 4.
            Assert.Equal("LUNITS = 4", map.CreateUiNode(sysvar).Label);

            Session.Run("ACTRECORD");
            string name = ((IMacroNode)Session.Recorder.RootNode).Name;
            UiMacroNode uiMacro = UiServices.Instance().GetCurrentDisplayState().UiMacroNode;
            Assert.Equal("*" + name + "*", uiMacro.Label);
            Session.Run("-ACTSTOP", "*Cancel*");
            // The same ui node drops the asterisks once recording ends, so the display keeps the
            // object and relabels it.
            Assert.Equal(name, uiMacro.Label);
        }

        [Fact]
        public void TheTreeFollowsTheRecordedNodes()
        {
            Session.Reset();
            Session.Run("ACTRECORD", "LINE");
            UiMacroNode uiMacro = UiServices.Instance().GetCurrentDisplayState().UiMacroNode;
            Assert.Single(uiMacro.Children);

            Session.Run("-ACTUSERMESSAGE", "Then a circle", "CIRCLE");
            // LINE, the message and CIRCLE make three children, with the message second.
            Assert.Equal(3, uiMacro.Children.Count);
            Assert.IsType<UiUserMessageNode>(uiMacro.Children[1]);
            Session.Run("-ACTSTOP", "*Cancel*");
        }

        private static PointNode Point(bool canBeRelative, bool relative)
        {
            PointNode point = new PointNode();
            point.CanBeRelative = canBeRelative;
            point.Relative = relative;
            return point;
        }

        private static AcMrUiUtil.RelativeState StateOf(params PointNode[] points)
        {
            CommandNode command = new CommandNode();
            foreach (PointNode point in points)
                command.Children.Add(point);
            // Wraps the points as children of a fresh CommandNode.
            return AcMrUiUtil.GetPointsRelativeState(command);
        }

        [Fact]
        public void PointsRelativeState()
        {
            // Points that can't be relative don't count: two of the two that can gives All, one of
            // two gives Some, none of one gives None, and none that can gives
            // NonePointsCanRelative.
            Assert.Equal(AcMrUiUtil.RelativeState.AllPointsRelative, StateOf(Point(true, true), Point(false, false), Point(true, true)));
            Assert.Equal(AcMrUiUtil.RelativeState.SomePointsRelative, StateOf(Point(true, true), Point(true, false)));
            Assert.Equal(AcMrUiUtil.RelativeState.NonePointsRelative, StateOf(Point(false, false), Point(true, false)));
            Assert.Equal(AcMrUiUtil.RelativeState.NonePointsCanRelative, StateOf(Point(false, false)));
        }

        [Fact]
        public void SetPointsRelativeStateSetsOnlyThePointsThatCanBeRelative()
        {
            PointNode can = Point(true, false);
            PointNode cannot = Point(false, false);
            CommandNode command = new CommandNode();
            command.Children.Add(can);
            command.Children.Add(cannot);

            // Only the point that can be relative is changed, so the state reads All even though
            // one point stays absolute.
            AcMrUiUtil.SetPointsRelativeState(command, true);
            Assert.True(can.Relative);
            Assert.False(cannot.Relative);
            Assert.Equal(AcMrUiUtil.RelativeState.AllPointsRelative, AcMrUiUtil.GetPointsRelativeState(command));
        }
    }
}

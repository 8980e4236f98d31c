using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.MacroRecorder;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// What the ui shows of one macro: its tree and the selected node
    /// </summary>
    public class UIDisplayState : IDisposable
    {
        /// <summary>
        /// The state that shows no macro
        /// </summary>
        public static readonly UIDisplayState NullState = new UIDisplayState(null);

        private UiMacroNode m_uiMacroNode;
        private IUiNode m_selectedNode;
        private bool m_dirty = false;

        /// <summary>
        /// Only a state with a macro subscribes to NodeModified, so NullState never does. Dispose
        /// unsubscribes under the same test. While subscribed, the recorder services event keeps
        /// this state alive until Dispose is called.
        /// </summary>
        public UIDisplayState(UiMacroNode uiMacroNode)
        {
            m_uiMacroNode = uiMacroNode;
            if (null != m_uiMacroNode)
                RecorderServices.Instance().NodeModified += new NodeModifiedEventHandler(recServices_NodeModified);
        }

        public UiMacroNode UiMacroNode
        {
            get { return m_uiMacroNode; }
        }

        public IUiNode SelectedNode
        {
            get { return m_selectedNode; }
            set { m_selectedNode = value; }
        }

        /// <summary>
        /// Set when the nodes of the macro changed since the last Update
        /// </summary>
        public bool Dirty
        {
            get { return m_dirty; }
        }

        /// <summary>
        /// Brings the tree in step with the nodes of the macro
        /// </summary>
        public void Update()
        {
            if (null != m_uiMacroNode)
                m_uiMacroNode.Refresh();
            // Cleared even when there is no macro, so NullState always reports not dirty after an
            // Update.
            m_dirty = false;
        }

        /// <summary>
        /// A state for another tree, keeping the selection of this one
        /// </summary>
        public UIDisplayState Clone(UiMacroNode uiMacroNode)
        {
            UIDisplayState state = new UIDisplayState(uiMacroNode);
            // The selection is matched by its underlying INode, not by the ui node. If that node
            // isn't in the new tree, the new state has no selection.
            if (null != m_selectedNode && null != uiMacroNode)
                state.m_selectedNode = FindUiNode(uiMacroNode, m_selectedNode.INode);
            return state;
        }

        public void Dispose()
        {
            if (null != m_uiMacroNode)
                RecorderServices.Instance().NodeModified -= new NodeModifiedEventHandler(recServices_NodeModified);
        }

        /// <summary>
        /// Depth first, parent before children. The first ui node whose INode is the same reference
        /// wins.
        /// </summary>
        private static IUiNode FindUiNode(IUiNode uiNode, INode node)
        {
            if (uiNode.INode == node)
                return uiNode;
            foreach (IUiNode child in uiNode.Children)
            {
                IUiNode found = FindUiNode(child, node);
                if (null != found)
                    return found;
            }
            return null;
        }

        private void recServices_NodeModified(object senderNode, NodeModifiedEventArgs ea)
        {
            INode node = senderNode as INode;
            // Climbs to the root, so a change anywhere in this macro's tree marks it dirty. A
            // sender that isn't an INode, or a node of another macro, is ignored.
            while (null != node && null != node.Parent)
                node = node.Parent;
            // m_uiMacroNode is non-null here, as the handler is only attached when it is.
            if (null != node && node == m_uiMacroNode.INode)
                m_dirty = true;
        }
    }

    /// <summary>
    /// The display states of the macros by name, the names compared ignoring case
    /// </summary>
    public class UiDisplayStateCollection : Dictionary<string, UIDisplayState>
    {
        /// <summary>
        /// Starts at NullState, so Current is not null unless null is set.
        /// </summary>
        private UIDisplayState m_current = UIDisplayState.NullState;

        /// <summary>
        /// With this comparer "Macro1" and "MACRO1" are one key, and adding both throws.
        /// </summary>
        public UiDisplayStateCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public UIDisplayState Current
        {
            get { return m_current; }
            set { m_current = value; }
        }
    }
}

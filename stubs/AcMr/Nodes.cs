// Stand-in for AutoCAD's Action Recorder engine (AcMr): the nodes of a recorded macro.
// Written from AcMrUi's callers; AutoCAD is the host and its AcMr module can't be had here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Autodesk.AutoCAD.EditorInput;
using AcAp = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.MacroRecorder
{
    #region Node
    /// <summary>
    /// The base of the recorded nodes
    /// </summary>
    public class Node : INode
    {
        private INode m_parent = null;
        private NodeCollection m_children;
        private bool m_pauseForUserInput = false;

        public Node()
        {
            m_children = new NodeCollection(this);
        }

        public INode Parent { get { return m_parent; } }

        /// <summary>The child nodes: adding one sets its Parent and raises NodeModified</summary>
        public IList<INode> Children { get { return m_children; } }

        public string NodeId { get { return GetType().FullName; } }

        /// <summary>Whether the node is shown: the recorder here hides none</summary>
        public bool Visible { get { return true; } }

        public bool PauseForUserInput
        {
            get { return m_pauseForUserInput; }
            set { m_pauseForUserInput = value; }
        }

        /// <summary>The value the node plays back, null when it plays nothing</summary>
        internal virtual string PlaybackValue { get { return null; } }

        /// <summary>Plays the node back with the given value</summary>
        internal virtual void Play(Editor editor, string value)
        {
        }

        /// <summary>
        /// The children of a node: sets and clears their Parent and raises NodeModified
        /// with the parent as sender
        /// </summary>
        private class NodeCollection : Collection<INode>
        {
            private Node m_owner;

            public NodeCollection(Node owner)
            {
                m_owner = owner;
            }

            protected override void InsertItem(int index, INode item)
            {
                base.InsertItem(index, item);
                Attach(item);
            }

            protected override void RemoveItem(int index)
            {
                INode old = this[index];
                base.RemoveItem(index);
                Detach(old);
            }

            private void Attach(INode item)
            {
                Node node = item as Node;
                if (null != node)
                    node.m_parent = m_owner;
                RecorderServices.RaiseNodeModified(m_owner, item, NodeModifiedEventArgs.EventId.NodeAdded);
            }

            private void Detach(INode item)
            {
                Node node = item as Node;
                if (null != node && node.m_parent == m_owner)
                    node.m_parent = null;
                RecorderServices.RaiseNodeModified(m_owner, item, NodeModifiedEventArgs.EventId.NodeRemoved);
            }
        }
    }
    #endregion

    #region Macro, command, message and system variable nodes
    /// <summary>
    /// The root node of a macro
    /// </summary>
    public class MacroNode : Node, IMacroNode
    {
        private string m_name;
        private string m_description;
        private bool m_restoreViewAtInput = true;
        private bool m_restoreViewAfterPlayback = true;
        private bool m_checkInconsistency = true;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string MacroDescription
        {
            get { return m_description; }
            set { m_description = value; }
        }

        public bool RestoreViewAtInput
        {
            get { return m_restoreViewAtInput; }
            set { m_restoreViewAtInput = value; }
        }

        public bool RestoreViewAfterPlayback
        {
            get { return m_restoreViewAfterPlayback; }
            set { m_restoreViewAfterPlayback = value; }
        }

        public bool CheckInconsistency
        {
            get { return m_checkInconsistency; }
            set { m_checkInconsistency = value; }
        }
    }

    /// <summary>
    /// A host command recorded
    /// </summary>
    public class CommandNode : Node, ICommandNode
    {
        private string m_commandName;

        /// <summary>The global name of the command</summary>
        public string CommandName
        {
            get { return m_commandName; }
            set { m_commandName = value; }
        }

        /// <summary>The name shown: the command name</summary>
        public string CommandNameDisplay { get { return m_commandName; } }

        internal override string PlaybackValue { get { return m_commandName; } }

        internal override void Play(Editor editor, string value)
        {
            editor.WriteMessage("\nCommand: " + value);
        }
    }

    /// <summary>
    /// A message shown to the user at playback
    /// </summary>
    public class UserMessageNode : Node, IUserMessageNode
    {
        private string m_message;

        public string Message
        {
            get { return m_message; }
            set { m_message = value; }
        }

        internal override string PlaybackValue { get { return m_message; } }

        internal override void Play(Editor editor, string value)
        {
            editor.WriteMessage("\n" + value);
        }
    }

    /// <summary>
    /// A system variable changed while recording
    /// </summary>
    public class SysvarNode : Node, ISysvarNode
    {
        private string m_name;
        private object m_value;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        internal override string PlaybackValue
        {
            get { return null == m_value ? null : Convert.ToString(m_value, CultureInfo.InvariantCulture); }
        }

        internal override void Play(Editor editor, string value)
        {
            AcAp.Application.SetSystemVariable(m_name, value);
            editor.WriteMessage(string.Format("\n{0} = {1}", m_name, value));
        }
    }
    #endregion
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.MacroRecorder;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// A node of the action tree, over a node of the macro
    /// </summary>
    public interface IUiNode
    {
        INode INode { get; }
        string Label { get; set; }
        string Description { get; }
        object Icon { get; }
        IList<IUiNode> Children { get; }
        void PopulateContextMenu(ref ContextMenu contextMenu);
        bool CanInsertUserMessage { get; }
        bool CanRequestUserInput { get; }
    }

    /// <summary>
    /// The model of a tree node, and of the nodes without a model of their own
    /// </summary>
    public partial class BaseUiNode : IUiNode, INotifyPropertyChanged
    {
        private INode m_node;
        private string m_label;
        private List<IUiNode> m_children;
        private string m_italicExtendedToolTip;
        private string m_extendedToolTip;
        protected bool m_selected;
        protected object m_overlayIcon;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">The node this presents</param>
        public BaseUiNode(INode node)
        {
            m_node = node;
        }

        public INode INode
        {
            get { return m_node; }
        }

        /// <summary>
        /// The text of the node in the tree: its type's name unless one was set
        /// </summary>
        public virtual string Label
        {
            // Falls back to the node's type name when no label was set; the setter notifies
            // bindings.
            get
            {
                if (null != m_label)
                    return m_label;
                return m_node.GetType().Name;
            }
            set
            {
                m_label = value;
                FirePropertyChanged("Label");
            }
        }

        /// <summary>
        /// The tool tip of the node
        /// </summary>
        public virtual string Description
        {
            get { return Label; }
        }

        public virtual object Icon
        {
            get { return null; }
        }

        public string ItalicExtendedToolTip
        {
            get { return m_italicExtendedToolTip; }
            set { m_italicExtendedToolTip = value; }
        }

        public string ExtendedToolTip
        {
            get { return m_extendedToolTip; }
            set { m_extendedToolTip = value; }
        }

        /// <summary>
        /// The tree nodes of the visible children
        /// </summary>
        public IList<IUiNode> Children
        {
            // Built on first read and kept; Refresh rebuilds it only once it exists.
            get
            {
                if (null == m_children)
                    m_children = MakeChildren(null);
                return m_children;
            }
        }

        /// <summary>
        /// The macro this node belongs to
        /// </summary>
        internal IMacroNode Macro
        {
            get
            {
                // Walks up to the root; null when the root is not a macro, so callers must check.
                INode node = m_node;
                while (null != node.Parent)
                    node = node.Parent;
                return node as IMacroNode;
            }
        }

        /// <summary>
        /// Makes the context menu when there is none
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public virtual void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            // Creates the menu only when the caller passes null; an existing menu is kept as it
            // is.
            if (null == contextMenu)
                contextMenu = new ContextMenu();
        }

        public virtual bool CanInsertUserMessage
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the context menu of this node can request the user input
        /// </summary>
        public virtual bool CanRequestUserInput
        {
            // Builds a throwaway menu and looks for the request-input item, so the answer follows
            // whatever PopulateContextMenu adds.
            get
            {
                ContextMenu contextMenu = new ContextMenu();
                PopulateContextMenu(ref contextMenu);
                return null != AcMrUiUtil.FindContextMenuItem(contextMenu,
                    Module.Resources["itemRequestInput"] as MenuItem);
            }
        }

        /// <summary>
        /// A copy of a menu item of the resources that runs its action on this node
        /// </summary>
        protected MenuItem CopyMenuItem(MenuItem menuItem)
        {
            MenuItem copy = new MenuItem();
            copy.Header = menuItem.Header;
            // The Tag is shared with the resource item so FindContextMenuItem matches the copy; a
            // click runs the action keyed by the Tag.
            copy.Tag = menuItem.Tag;
            copy.Click += delegate(object sender, RoutedEventArgs e)
            {
                RunMenuAction(copy.Tag as string);
            };
            return copy;
        }

        internal void FirePropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Saves the macro this node belongs to
        /// </summary>
        internal void SaveMacro()
        {
            IMacroNode macro = Macro;
            if (null != macro)
                RecorderServices.Instance().Macros.SaveMacro(macro, SaveMacroFlag.Final);
        }

        /// <summary>
        /// Brings the children in step with the node's, keeping the tree nodes
        /// of the nodes still there
        /// </summary>
        internal void Refresh()
        {
            if (null != m_children)
                m_children = MakeChildren(m_children);
            FirePropertyChanged("");
        }

        /// <summary>
        /// Given the old list, keeps the tree node of each child still present, matched by the node
        /// it presents, and refreshes it in turn. Children for which CreateUiNode returns null are
        /// left out of the tree.
        /// </summary>
        private List<IUiNode> MakeChildren(List<IUiNode> existing)
        {
            List<IUiNode> children = new List<IUiNode>();
            foreach (INode child in m_node.Children)
            {
                IUiNode uiNode = null;
                if (null != existing)
                    uiNode = existing.Find(delegate(IUiNode n) { return n.INode == child; });
                if (null == uiNode)
                    uiNode = UiServices.Instance().CreateUiNode(child);
                else if (uiNode is BaseUiNode)
                    ((BaseUiNode)uiNode).Refresh();
                if (null != uiNode)
                    children.Add(uiNode);
            }
            return children;
        }
    }
}

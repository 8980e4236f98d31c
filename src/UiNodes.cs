/*
 * Tree-view node wrappers for the macro recorder UI. Each class takes an INode, passes it to
 * BaseUiNode or a more specific base class, and overrides what the tree shows for that node.
 * Labels come either from localized resource strings or from the wrapped node's own data, when the
 * node casts to the matching interface and carries a name. Icons and context-menu items are looked
 * up by key in Module.Resources.
 */
using System;
using Autodesk.AutoCAD.MacroRecorder;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    using WFC = System.Windows.Controls;

    /// <summary>
    /// Node for an in-place-edit step. The getter always returns the fixed localized text, so a
    /// value passed to the Label setter is forwarded to the base but never shows up here.
    /// </summary>
    public class UiInPlaceEditNode : BaseUiNode
    {
        public UiInPlaceEditNode(INode node) : base(node) 
        {}

        public override string Label
        {
            get { return LocalResources.IPE_NODE_LABEL; }
            set { base.Label = value; }
        }

        public override object Icon
        {
            get { return Module.Resources["treeDialogNode"]; }
        }

        /// <summary>
        /// The base populates the menu first, then everything it added is cleared, so the menu ends
        /// up holding only the request-input item; without the Clear the base entries would stay
        /// alongside it.
        /// </summary>
        public override void PopulateContextMenu(ref WFC.ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            contextMenu.Items.Clear();
            contextMenu.Items.Add(CopyMenuItem(
                (WFC.MenuItem)Module.Resources["itemRequestInput"]));
        }

        /// <summary>
        /// Reports that no user message can be inserted at this node.
        /// </summary>
        public override bool CanInsertUserMessage
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Viewport-change node with a fixed label and the view-changes icon; user messages are not
    /// allowed.
    /// </summary>
    public class UiViewportChangeNode : BaseUiNode
    {
        public UiViewportChangeNode(INode node) : base(node)
        {}

        public override string Label
        {
            get { return LocalResources.VIEWPORTCHANGE_NODE_LABEL; }
            set { base.Label = value; }
        }

        public override object Icon
        {
            get { return Module.Resources["treeViewChanges"]; }
        }

        public override bool CanInsertUserMessage
        {
            get { return false; }
        }
    }

    /// <summary>
    /// UCS-change node with a fixed label and its own icon; user messages are not allowed.
    /// </summary>
    public class UiUcsNode : BaseUiNode
    {
        public UiUcsNode(INode node) : base(node)
        {}

        public override string Label
        {
            get { return LocalResources.UCS_NODE_LABEL; }
            set { base.Label = value; }
        }

        public override object Icon
        {
            get { return Module.Resources["treeUCSChange"]; }
        }

        public override bool CanInsertUserMessage
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Tool-palette item node. Unlike most wrappers here, it keeps CanInsertUserMessage from its
    /// base and offers delete and insert-message menu entries.
    /// </summary>
    public class UiToolPaletteItemNode : BaseUiNode
    {
        public UiToolPaletteItemNode(INode node) : base(node) 
        {
            // The overlay icon uses the same command resource that Icon returns.
            m_overlayIcon = Module.Resources["treeCommand"];
        }

        public override string Label
        {
            get
            {
                // Uses the item's own name when the wrapped node is an IToolPaletteItemNode with a
                // non-empty name, e.g. an item named Line shows as Line; otherwise the generic
                // localized label is shown.
                IToolPaletteItemNode subNode = INode as IToolPaletteItemNode;
                if (subNode != null && !String.IsNullOrEmpty(subNode.Name))
                    return subNode.Name;
                return LocalResources.TOOL_PALETTE_NODE_LABEL;
            }
            set { base.Label = value; }
        }

        public override object Icon
        {
            get { return Module.Resources["treeCommand"]; }
        }

        /// <summary>
        /// Replaces whatever the base added with three entries in this order: delete, a separator,
        /// insert message.
        /// </summary>
        public override void PopulateContextMenu(ref WFC.ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            contextMenu.Items.Clear();
            contextMenu.Items.Add(CopyMenuItem(
                (WFC.MenuItem)Module.Resources["itemDelete"]));
            contextMenu.Items.Add(new WFC.Separator());
            contextMenu.Items.Add(CopyMenuItem(
                (WFC.MenuItem)Module.Resources["itemInsertMessage"]));
        }
    }

    public class UiLayoutEventNode : BaseUiNode
    {
        public UiLayoutEventNode(INode node) : base(node) 
        {}

        public override string Label
        {
            get
            {
                // The localized format string receives the layout name and the event type's text
                // as its two arguments. Without a name, the base label is kept rather than a
                // localized default.
                ILayoutEventNode subNode = 
                    INode as ILayoutEventNode;
                if (subNode != null && !String.IsNullOrEmpty(subNode.Name))
                    return String.Format(
                        LocalResources.LAYOUT_EVENT_NODE_LABEL,
                        subNode.Name, subNode.EventType.ToString());
                return base.Label;
            }
            set { base.Label = value; }
        }

        public override object Icon
        {
            get { return Module.Resources["treeScaleFac"]; }
        }

        public override bool CanInsertUserMessage
        {
            get { return false; }
        }
    }

    public class UiSysvarNode : BaseUiNode
    {
        public UiSysvarNode(INode node) : base(node)
        {
        }

        public override string Label
        {
            get
            {
                // Needs both a non-empty name and a non-null value, because the value is formatted
                // with ToString; otherwise the base label is used.
                ISysvarNode subNode = INode as ISysvarNode;
                if (subNode != null && !String.IsNullOrEmpty(subNode.Name)
                    && subNode.Value != null)
                    return String.Format(
                        LocalResources.SYSVAR_NODE_LABEL,
                        subNode.Name, subNode.Value.ToString());
                return base.Label;
            }
            set { base.Label = value; }
        }

        public override object Icon
        {
            get { return Module.Resources["treeCommand"]; }
        }

        public override bool CanInsertUserMessage
        {
            get { return false; }
        }
    }

    public class UiMacroCommandNode : UiCommandNode
    {
        public UiMacroCommandNode(INode node) : base(node)
        {}

        public override string Label
        {
            get
            {
                // A macro node shows its own name, returned as is even when empty; any other node
                // falls back to the label from UiCommandNode.
                IMacroBaseNode macroNode = INode as IMacroBaseNode;
                if (null == macroNode)
                    return base.Label;
                return macroNode.Name;
            }
            set { base.Label = value; }
        }

        public override object Icon
        {
            get { return Module.Resources["treeTopNode"]; }
        }
    }


    /// <summary>
    /// Behaves like UiPropertyInspectorNode except that it shows the dialog icon.
    /// </summary>
    public class UiPropertyInspectorDialogNode : UiPropertyInspectorNode
    {
        public UiPropertyInspectorDialogNode(INode node) : base(node)
        { }

        public override object Icon
        {
            get { return Module.Resources["treeDialogNode"]; }
        }
    }

    public class UiGetColorNode : UiGetInputNode
    {
        public UiGetColorNode(INode node) : base(node) 
        {}

        public override object Icon
        {
            get
            {
                // An icon supplied by UiGetInputNode takes precedence; the color icon is only a
                // fallback when the base returns null.
                object baseIcon = base.Icon;
                if (null != baseIcon)
                    return baseIcon;
                return Module.Resources["treeColor"];
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.PreviousInput;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// A map between macro nodes and their ui node counter parts.
    /// </summary>
    public class UiNodeMap : IDictionary<string, Type>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>The keys are node type names and the values are the UI node types</remarks>
        public UiNodeMap()
        {
            // Field Node.NodeId is used as a key to find the UiNodeModel for a given macro node.
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.MacroNode", typeof(UiMacroNode));
            // Every value must implement IUiNode and have a public constructor taking one INode,
            // as CreateUiNode builds the instance through that constructor. A key added twice
            // throws.
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.CommandNode", typeof(UiCommandNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.GetPointNode", typeof(UiGetPointNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.ModalDialogNode", typeof(UiModalDialogNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.GetInputNode", typeof(UiGetInputNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.ViewNode", typeof(UiViewNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.SelectObjectsPointNode", typeof(UiSelectObjectsPointNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.SelectObjectsNode", typeof(UiSelectObjectsNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.SelectObjectsModeNode", typeof(UiSelectObjectsModeNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.PropertyInspectorNode", typeof(UiPropertyInspectorNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.UserMessageNode", typeof(UiUserMessageNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.InPlaceEditNode", typeof(UiInPlaceEditNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.SysvarNode", typeof(UiSysvarNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.LayoutEventNode", typeof(UiLayoutEventNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.OPMObjectFilterNode", typeof(UiOPMObjectFilterNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.PropertyPaletteNode", typeof(UiPropertyPaletteNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.UcsNode", typeof(UiUcsNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.ViewportChangeNode", typeof(UiViewportChangeNode));
            // PickFirstNode shares UiSelectObjectsNode, whose Label tells the two apart by
            // IPickfirstNode.
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.PickFirstNode", typeof(UiSelectObjectsNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.ToolPaletteItemNode", typeof(UiToolPaletteItemNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.MacroCommandNode", typeof(UiMacroCommandNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.PropertyInspectorDialogNode", typeof(UiPropertyInspectorDialogNode));
            m_nodeTypeMap.Add("Autodesk.AutoCAD.MacroRecorder.GetColorNode", typeof(UiGetColorNode));
        }

        /// <summary>
        /// Use reflection to create the corresponding UiNodeModel.
        /// </summary>
        /// <param name="node">the node the created UiNodeModel presents</param>
        /// <returns> return a UiNodeModel instance </returns>
        public IUiNode CreateUiNode(INode node)
        {
            if (null == node)
            {
                throw new ArgumentNullException("node");
            }

            // The first lookup uses NodeId. Each further lookup uses the FullName of the next base
            // type.
            string key = node.NodeId;
            // Hidden nodes yield null, so callers must handle a null result. Nothing is cached for
            // them.
            if (!node.Visible && !UiServices.Instance().ShowAllNodes)
            {
                // Ignore the un-visible nodes unless all nodes are shown
                return null;
            }
            
            // For a node of type D deriving from C deriving from B, with nothing under NodeId and
            // an entry for C, the first miss moves t to C and C's full name finds the ui type.
            Type t = node.GetType();
            while (true)
            {
                IUiNode uiNode = CreateUiNode(node, key);
                if (null != uiNode)
                {
                    return uiNode;
                }
                else
                {
                    t = t.BaseType;
                    // Climbing stops past object, or once the base type no longer implements an
                    // interface named INode. GetInterface matches the simple name.
                    if (null == t || null == t.GetInterface("INode"))
                    {
                        // We are not going to climb the class hierarchy any further
                        // give up and use the BaseUiNode and keeps the mapping.
                        break;
                    }
                    key = t.FullName;
                }
            }

            // Use the base one if the mapping is missing
            DebugUtil.Assert(false, "Please add the corresponding UiNode for " + node.GetType().Name);
            // Caching BaseUiNode under NodeId makes the next node with the same NodeId resolve on
            // its first lookup, without the climb or the assertion. The map itself is changed
            // here.
            m_nodeTypeMap[node.NodeId] = typeof(BaseUiNode);
            return new BaseUiNode(node);
        }

        /// <summary>
        /// Create a UI node instance in the conventional node construction style
        /// Note: You must keep the constructor.  Reflection requires this
        /// </summary>
        /// <param name="node"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private IUiNode CreateUiNode(INode node, string key)
        {
            if (null == node)
            {
                throw new ArgumentNullException("node");
            }
            Type type;
            // A key not in the map returns null, so the caller tries the next key.
            if (!m_nodeTypeMap.TryGetValue(key, out type))
            {
                return null;
            }

            // GetConstructor finds only a public instance constructor taking exactly one INode.
            ConstructorInfo constructor = type.GetConstructor(new Type[] { typeof(INode) });
            object uiNode = constructor.Invoke(new object[] { node });
            // A type that doesn't implement IUiNode gives null here. The caller treats that as a
            // miss and keeps climbing.
            return uiNode as IUiNode;
        }

        #region IDictionary Implememetation

        public void Add(string key, Type value)
        {
            // A null type would fail later when CreateUiNode asks it for a constructor, so it is
            // refused here.
            if (null == value)
            {
                // The value can't be null
                throw new Exception("The value is empty.");
            }
            // Dictionary.Add throws ArgumentException on a duplicate key. Use the indexer to
            // replace a mapping.
            m_nodeTypeMap.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            return m_nodeTypeMap.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { return m_nodeTypeMap.Keys; }
        }

        public bool Remove(string key)
        {
            return m_nodeTypeMap.Remove(key);
        }

        public bool TryGetValue(string key, out Type value)
        {
            return m_nodeTypeMap.TryGetValue(key, out value);
        }

        public ICollection<Type> Values
        {
            get { return m_nodeTypeMap.Values; }
        }

        public Type this[string key]
        {
            get
            {
                return m_nodeTypeMap[key];
            }
            set
            {
                if (null == value)
                {
                    // The value can't be null
                    throw new Exception("The value is empty.");
                }
                // Replaces an existing mapping or adds a new one.
                m_nodeTypeMap[key] = value;
            }
        }

        public void Add(KeyValuePair<string, Type> item)
        {
            ((ICollection<KeyValuePair<string, Type>>)m_nodeTypeMap).Add(item);
        }

        public void Clear()
        {
            ((ICollection<KeyValuePair<string, Type>>)m_nodeTypeMap).Clear();
        }

        public bool Contains(KeyValuePair<string, Type> item)
        {
            return ((ICollection<KeyValuePair<string, Type>>)m_nodeTypeMap).Contains(item);
        }

        public void CopyTo(KeyValuePair<string, Type>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, Type>>)m_nodeTypeMap).CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return ((ICollection<KeyValuePair<string, Type>>)m_nodeTypeMap).Count; }
        }

        public bool IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<string, Type>>)m_nodeTypeMap).IsReadOnly; }
        }

        public bool Remove(KeyValuePair<string, Type> item)
        {
            return ((ICollection<KeyValuePair<string, Type>>)m_nodeTypeMap).Remove(item);
        }
        
        public IEnumerator<KeyValuePair<string, Type>> GetEnumerator()
        {
            return m_nodeTypeMap.GetEnumerator();
        }
        
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_nodeTypeMap.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Keys use the default comparer, so case matters and full type names must match exactly.
        /// </summary>
        Dictionary<string, Type> m_nodeTypeMap = new Dictionary<string, Type>();
    }

    /// <summary>
    /// The model for UiNodeMacro
    /// </summary>
    public class UiMacroNode : BaseUiNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">The macro node</param>
        public UiMacroNode(INode node)
            : base(node)
        {
            m_selected = false;
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            // The base fills the menu first and is then cleared, so the menu holds exactly the
            // items below, in this order.
            base.PopulateContextMenu(ref contextMenu);
            contextMenu.Items.Clear();

            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemPlay"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemDelete"] as MenuItem));
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemRename"] as MenuItem));
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemCopy"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemInsertMessage"] as MenuItem));
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemAllRelative"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemProperties"] as MenuItem));
        }

        /// <summary>
        /// Figure out if the macro is in recording mode.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                IMacroNode macroNode = INode as IMacroNode;
                // Returns false rather than throwing when the node isn't an IMacroNode.
                if (false == DebugUtil.Verify(null != macroNode))
                {
                    return false;
                }
                UIDocData docData = UiServices.Instance().GetDocData();
                // Names are compared with ==, which is ordinal and case-sensitive, while
                // UiDisplayStateCollection ignores case. A recording "Macro1" doesn't mark a node
                // named "MACRO1" as recording.
                return (null != docData && null != docData.Macro &&
                    RecordingMode.Recording == docData.Mode &&
                    docData.Macro.Name == macroNode.Name);
            }
        }

        /// <summary>
        /// Get the label of this from the macro node
        /// </summary>
        /// <remarks>The label is displayed in the treeview control. If the corresponding
        /// macro node is in recording mode, the label will contain "*" prefix and suffix. </remarks>
        public override string Label
        {
            get
            {
                IMacroNode macroNode = INode as IMacroNode;
                if (null != macroNode && !string.IsNullOrEmpty(macroNode.Name))
                {
                    // A macro named "Draw" shows as "*Draw*" while it records. An empty name falls
                    // back to the base label even while recording.
                    if (this.IsRecording)
                    {
                        // shows the macro is in recording mode
                        return "*" + macroNode.Name + "*";
                    }
                        
                    return macroNode.Name;
                }
                return base.Label;
            }

            set
            {
                // The setter goes to the base only. The getter keeps showing the macro name while
                // that is non-empty.
                base.Label = value;
            }
        }
        
        /// <summary>
        /// Get the description of this from the macro node
        /// </summary>
        /// <remarks>The description is displayed as a tool tip</remarks>
        public override string Description
        {
            get
            {
                IMacroNode macroNode = INode as IMacroNode;
                if (null != macroNode && !string.IsNullOrEmpty(macroNode.MacroDescription))
                {
                    // A null or empty description falls back to the base tooltip.
                    return macroNode.MacroDescription;
                }
                return base.Description;
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                return Module.Resources["treeTopNode"];
            }
        }
    }
    
    /// <summary>
    /// The model for UiCommandNode
    /// </summary>
    public class UiCommandNode : BaseUiNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">The command node</param>
        public UiCommandNode(INode node)
            : base (node)
        {
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            // As in UiMacroNode, only the items added below remain.
            contextMenu.Items.Clear();

            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemDelete"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemInsertMessage"] as MenuItem));
        }

        /// <summary>
        /// Get the command name of the command node
        /// </summary>
        /// <remarks>If CommandNode.CommandNAmeDisplay is empty, use the default value from this</remarks>
        public override string Label
        {
            get
            {
                ICommandNode commandNode = INode as ICommandNode;
                // A null or empty CommandNameDisplay falls back to the base label.
                if (null != commandNode && !string.IsNullOrEmpty(commandNode.CommandNameDisplay))
                {
                    return commandNode.CommandNameDisplay;
                }
                return base.Label;
            }

            set
            {
                base.Label = value;
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                return Module.Resources["treeCommand"];
            }
        }
    }
    
    /// <summary>
    /// The model for UiGetInputNode
    /// </summary>
    public class UiGetInputNode : BaseUiNode
    {
        /// <summary>
        /// Constructor of UiGetInputNode
        /// </summary>
        /// <param name="node">The GetInput node</param>
        public UiGetInputNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            contextMenu.Items.Clear();

            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemInsertMessage"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemRequestInput"] as MenuItem));
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemEditValue"] as MenuItem));
        }

        /// <summary>
        /// Get the label for display from the GetInputNode node
        /// </summary>
        /// <remarks> The macro player will set the value. To show it on the UI tree,
        /// we need to remap some valuses to the corresponding reserved words. For example
        /// -5005 ==> KEYWORD
        /// 0 ==> NONE</remarks>
        public override string Label
        {
            get
            {
                IGetInputNode node = INode as IGetInputNode;
                if (null != node)
                {
                    // The same GetValueAsString(true) feeds the label, the tooltip and the
                    // unchanged check in the setter, so the value compared is the value shown.
                    string label = node.GetValueAsString(true);
                    if (!string.IsNullOrEmpty(label))
                    {
                        return label;
                    }
                }

                return base.Label;
            }

            set
            {
                try
                {
                    // The user has a very limited change to edit the value
                    // AcEdInputPoint toString method can take care of parsing
                    // the user input as long as it is properly formatted.
                    
                    IEditable editable = INode as IEditable;
                    // Nodes that aren't IEditable ignore the new value without notice.
                    if (null != editable)
                    {
                        IGetInputNode existNode = INode as IGetInputNode;
                        // Text equal to the shown value returns before SetValue, so no change is
                        // raised and the macro isn't saved.
                        if (null != existNode && existNode.GetValueAsString(true) == value)
                        {
                            // Don't do anything
                            return;
                        }

                        // The value is set before listeners are told and before the macro is
                        // saved. After a throw in SetValue, nothing is notified or saved.
                        editable.SetValue(value);
                        FirePropertyChanged("");
                        SaveMacro();
                    }
                }
                catch (System.Exception)
                {
                    // Every exception from the block, including ones from FirePropertyChanged or
                    // SaveMacro, is reported as a value type mismatch.
                    RecorderServices.Instance().TaskDialogUtilities.ValueTypeMismatch(true);
                }
            }
        }
        
        /// <summary>
        /// Get the description for tool tip from the GetInputNode node
        /// </summary>
        /// <remarks> Basically, it will call node.GetValueAsString(true)
        /// to get the value. </remarks>
        public override string Description
        {
            get
            {
                IGetInputNode node = INode as IGetInputNode;
                if (false == DebugUtil.Verify(null != node))
                {
                    return null;
                }
                // Prompt and value are joined with no separator. A null Prompt acts as an empty
                // string in the concatenation.
                return node.Prompt + node.GetValueAsString(true);
            }
        }

        /// <summary>
        /// Return the icon based on the input type
        /// </summary>
        /// <remarks> The input modes are defined in the enum type INPUT_MODES
        /// from  AdPointMonitor.h </remarks>
        public override object Icon
        {
            get
            {
                object icon = null;

                IGetInputNode node = INode as IGetInputNode;
                if (false == DebugUtil.Verify(null != node))
                {
                    return null;
                }

                // These statuses are tested before the input mode, so their icon overrides the
                // mode icon.
                if (node.ReturnStatus == ReturnStatus.kKeyword ||
                    node.ReturnStatus == ReturnStatus.kNoAlternatePrompt ||
                    node.ReturnStatus == ReturnStatus.kUnknown)
                {
                    // No input actually returned.  Just a keyword match or no prompt
                    return Module.Resources["treePromptInteractionAndKeyword"];
                }
                
                // Modes not listed leave the icon null. UiGetPointNode relies on that null to
                // choose its relative or absolute icon.
                switch (node.InputMode)
                {
                    case InputModes.kInputAngle:
                        icon = Module.Resources["treeAngle"];
                        break;
                    case InputModes.kInputDistance:
                        icon = Module.Resources["treeDistance"];
                        break;
                    case InputModes.kInputOrientation:
                        // Orientation shares the angle icon.
                        icon = Module.Resources["treeAngle"];
                        break;
                    case InputModes.kInputScaleFactor:
                        icon = Module.Resources["treeScaleFac"];
                        break;
                    case InputModes.kInputString:
                        icon = Module.Resources["treeString"];
                        break;
                    case InputModes.kInputKeyword:
                        icon = Module.Resources["treePromptInteractionAndKeyword"];
                        break;
                    case InputModes.kInputInteger:
                        icon = Module.Resources["treeInteger"];
                        break;
                    case InputModes.kInputReal:
                        icon = Module.Resources["treeReal"];
                        break;
                    case InputModes.kInputLastPoint:
                        icon = Module.Resources["treeSelResult"];
                        break;
                    case InputModes.kInputPlotOffset:
                        // Plot offset shares the scale factor icon.
                        icon = Module.Resources["treeScaleFac"];
                        break;
                }
                return icon;
            }
        }
    }
    
    /// <summary>
    /// The model for UiGetPointtNode
    /// </summary>
    public class UiGetPointNode : UiGetInputNode
    {
        /// <summary>
        /// Constructor of UiGetPointNode
        /// </summary>
        /// <param name="node">The GetInput node</param>
        public UiGetPointNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            // The items of UiGetInputNode are cleared too. This menu adds the relative previous
            // item to the same set.
            contextMenu.Items.Clear();

            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemInsertMessage"] as MenuItem));
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemRelativePrevious"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemRequestInput"] as MenuItem));
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemEditValue"] as MenuItem));
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                IGetPointNode node = INode as IGetPointNode;
                // A node that isn't an IGetPointNode gets no icon at all, not even the base one.
                if (null == node)
                {
                    return null;
                }

                // An icon from the return status or input mode wins. For example, kInputLastPoint
                // shows treeSelResult, not the relative or absolute icon.
                object icon = base.Icon;
                if (icon != null)
                {
                    return icon;
                }
                

                // Reached only when the base gave no icon.
                if (node.Relative)
                {
                    icon = Module.Resources["treeRelative"];
                }
                else
                {
                    icon = Module.Resources["treeAbsolute"];
                }
                return icon;
                
            }
        }
    }
    
    /// <summary>
    /// The model for UiModalDialogNode
    /// </summary>
    public class UiModalDialogNode : BaseUiNode
    {
        /// <summary>
        /// Constructor of UiModalDialog
        /// </summary>
        /// <param name="node">The ModalDialog node</param>
        public UiModalDialogNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            // Cleared even when nothing is added, so a dialog that can't be automated shows an
            // empty menu.
            contextMenu.Items.Clear();
            IModalDialogNode node = INode as IModalDialogNode;
            // Same condition as CanRequestUserInput, so the menu item and the property agree.
            if (null != node && node.CanAutomated)
            {
                contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemRequestInput"] as MenuItem));
            }
        }

        /// <summary>
        /// Get the title of the modal dialog node
        /// </summary>
        /// <remarks>If the title is empty, use the default value from this</remarks>
        public override string Label
        {
            get
            {
                IModalDialogNode node = INode as IModalDialogNode;
                if (null != node && !string.IsNullOrEmpty(node.Title))
                {
                    return node.Title;
                }
                return base.Label;
            }

            set
            {
                base.Label = value;
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get 
            {
                return Module.Resources["treeDialogNode"];
            }
        }

        /// <summary>
        /// If the ModalDialogNode can be automated, and this can be used to ask the player to provide user input
        /// </summary>
        public override bool CanRequestUserInput 
        {
            get 
            {
                IModalDialogNode node = INode as IModalDialogNode;
                return (null != node && node.CanAutomated);
            }
        }

        /// <summary>
        /// This node can not insert any user messages
        /// </summary>
        public override bool CanInsertUserMessage 
        {
            get 
            { 
                return false;
            }
        }
    }
    
    /// <summary>
    /// The model for UiViewNode
    /// </summary>
    public class UiViewNode : BaseUiNode
    {
        /// <summary>
        /// Constructor of UiViewNode
        /// </summary>
        /// <param name="node">The View node</param>
        public UiViewNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Get the label of the view node
        /// </summary>
        public override string Label
        {
            get
            {
                
                // Always the fixed resource text. A value passed to the setter doesn't show here.
                return LocalResources.VIEW_NODE_LABEL;
            }

            set
            {
                base.Label = value;
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                return Module.Resources["treeViewChanges"];
            }
        }

        /// <summary>
        /// This node can not insert any user messages
        /// </summary>
        public override bool CanInsertUserMessage
        {
            get
            {
                return false;
            }
        }
    }
    
    /// <summary>
    /// The model for UiSelectObjectsPointNode
    /// </summary>
    public class UiSelectObjectsPointNode : UiGetPointNode
    {
        /// <summary>
        /// Constructor of UiSelectObjectsPointNode
        /// </summary>
        /// <param name="node">The SelectObjectsPoint node</param>
        public UiSelectObjectsPointNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            // This node should not have and context menu...
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                // A fixed icon replaces the status, mode and relative or absolute choice of
                // UiGetPointNode.
                return Module.Resources["treeSelResult"];
            }
        }

        /// <summary>
        /// This node can not insert any user messages
        /// </summary>
        public override bool CanInsertUserMessage
        {
            get
            {
                return false;
            }
        }
    }
    
    /// <summary>
    /// The model for UiSelectObjectsModeNode
    /// </summary>
    public class UiSelectObjectsModeNode : UiGetInputNode
    {
        /// <summary>
        /// Constructor of UiSelectObjectsModeNode
        /// </summary>
        /// <param name="node">The SelectObjectsModeNode node</param>
        public UiSelectObjectsModeNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Get the label for display from this node
        /// </summary>
        /// <remarks> The macro player will set the value. To show it on the UI tree,
        /// we need to remap some valuses to the corresponding reserved words. For example
        /// -5005 ==> KEYWORD
        /// 0 ==> NONE</remarks>
        public override string Label
        {
            get
            {
                IGetInputNode input = INode as IGetInputNode;
                if (null != input)
                {
                    // Same text as the UiGetInputNode label. This class keeps the UiGetInputNode
                    // context menu.
                    string label = input.GetValueAsString(true);
                    if (!string.IsNullOrEmpty(label))
                    {
                        return label;
                    }
                }
                return base.Label;
            }

            set
            {
                // base.Label is the UiGetInputNode setter, so setting the label edits the node's
                // value, with its unchanged check and error dialog.
                base.Label = value;
            }
        }
        
        /// <summary>
        /// Get the description for tool tip from the GetInputNode node
        /// </summary>
        /// <remarks> Basically, it will call node.GetValueAsString(true)
        /// to get the value. </remarks>
        public override string Description
        {
            get
            {
                IGetInputNode node = INode as IGetInputNode;
                if (false == DebugUtil.Verify(null != node))
                {
                    return null;
                }
                return node.Prompt + node.GetValueAsString(true);
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                // A fixed icon, ignoring the return status and input mode that UiGetInputNode
                // checks.
                return Module.Resources["treeSelResult"];
            }
        }
    }
    
    /// <summary>
    /// The model for UiSelectObjectsNode
    /// </summary>
    public class UiSelectObjectsNode : UiGetInputNode
    {
        /// <summary>
        /// Constructor of UiSelectObjectsNode
        /// </summary>
        /// <param name="node">The SelectObjects node</param>
        public UiSelectObjectsNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            // The base is UiGetInputNode, and its items are cleared as well.
            contextMenu.Items.Clear();

            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemInsertMessage"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemRelativePoint"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemRequestInput"] as MenuItem));
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemFirstPick"] as MenuItem));
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemInferredSelection"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemNewSelection"] as MenuItem));
        }

        /// <summary>
        /// Get the label of the selection node
        /// </summary>
        public override string Label
        {
            get
            {
                // PickFirstNode maps to this class too. Its label is the literal "Pickfirst", not
                // a localized resource.
                if (INode is IPickfirstNode)
                {
                    return "Pickfirst";
                }
                else
                {
                    return LocalResources.SELECT_OBJECTS_NODE_LABEL;
                }
            }

            set
            {
                // This reaches the UiGetInputNode setter and edits the node value, while the shown
                // label stays fixed.
                base.Label = value;
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                ISelectObjectsNode selectNode = INode as ISelectObjectsNode;
                if (DebugUtil.Verify(null != selectNode))
                {
                    // Inferred selection is tested first, so a node using both shows treeInferred.
                    if (selectNode.UseInferredSelection)
                    {
                        return Module.Resources["treeInferred"];
                    }
                    else if (selectNode.UsePlaybackPickfirst)
                    {
                        return Module.Resources["treePickFirst"];
                    }
                }
                // Also reached when the node isn't an ISelectObjectsNode.
                return Module.Resources["treeSelResult"];
            }
        }
    }
   
    /// <summary>
    /// The model for UiPropertyInspectorNode
    /// </summary>
    public class UiPropertyInspectorNode : BaseUiNode
    {
        /// <summary>
        /// Constructor of UiPropertyInspectorNode
        /// </summary>
        /// <param name="node">The UiPropertyInspectorNode node</param>
        public UiPropertyInspectorNode(INode node)
            : base(node)
        {
            // The extended tooltip is set only when both Categories and Name are non-empty.
            IPropertyInspectorNode propertyNode = node as IPropertyInspectorNode;
            if (null != propertyNode
                && !string.IsNullOrEmpty(propertyNode.Categories)
                && !string.IsNullOrEmpty(propertyNode.Name))
            {
                ItalicExtendedToolTip = LocalResources.VALUE_FOR;
                string text = propertyNode.Categories + " : " + propertyNode.Name;
                // Tabs become " : ". Categories "A\tB" with Name "Color" gives "A : B : Color".
                ExtendedToolTip = text.Replace("\t", " : ");
            }
        }

        /// <summary>
        /// This node has no context menu items
        /// </summary>
        /// <param name="contextMenu"> the context menu to be cleared </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            // The base isn't called, so the menu is only emptied.
            contextMenu.Items.Clear();
        }

        /// <summary>
        /// Get the command name of this node
        /// </summary>
        public override string Label
        {
            get
            {
                IPropertyInspectorNode node = INode as IPropertyInspectorNode;
                if (null != node && !string.IsNullOrEmpty(node.Name))
                {
                    // A null or empty Name falls back to the base label.
                    return node.Name;
                }
                return base.Label;
            }

            set
            {
                base.Label = value;
            }
        }
        
        /// <summary>
        /// Get the description of this node
        /// </summary>
        public override string Description
        {
            get
            {
                IPropertyInspectorNode node = INode as IPropertyInspectorNode;
                if (null != node && !string.IsNullOrEmpty(node.ValueAsString))
                {
                    // Three lines: the value, then the italic text, then the extended tooltip. An
                    // empty value falls back to the base tooltip.
                    return string.Format("{0}\n{1}\n{2}", node.ValueAsString, ItalicExtendedToolTip, ExtendedToolTip);
                }
                return base.Description;
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                return Module.Resources["treePropertyNode"];
            }
        }

        /// <summary>
        /// This node can not insert any user messages
        /// </summary>
        public override bool CanInsertUserMessage
        {
            get
            {
                return false;
            }
        }
    }
    
    /// <summary>
    /// The model for UiOPMObjectFilterNode
    /// </summary>
    public class UiOPMObjectFilterNode : BaseUiNode
    {
        /// <summary>
        /// Constructor of UiOPMObjectFilterNode
        /// </summary>
        /// <param name="node">The ObjectPropertiesManagerFilterNode node</param>
        public UiOPMObjectFilterNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            contextMenu.Items.Clear();

            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemDelete"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemInsertMessage"] as MenuItem));
        }

        /// <summary>
        /// Get the label of this node
        /// </summary>
        /// <remarks>Use the default value from the Node if IOPMObjectFilterNode.EntityName is empty</remarks>
        public override string Label
        {
            get
            {
                IOPMObjectFilterNode node = INode as IOPMObjectFilterNode;
                // A null or empty EntityName falls back to the base label.
                if (null != node && !string.IsNullOrEmpty(node.EntityName))
                {
                    return node.EntityName;
                }
                return base.Label;
            }

            set
            {
                base.Label = value;
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                return Module.Resources["treeFilterType"];
            }
        }
    }
    
    /// <summary>
    /// The model for UiPropertyPaletteNode
    /// </summary>
    public class UiPropertyPaletteNode : BaseUiNode
    {
        /// <summary>
        /// Constructor of UiPropertyPaletteNode
        /// </summary>
        /// <param name="node">The ShowPropertyPaletteNode node</param>
        public UiPropertyPaletteNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            contextMenu.Items.Clear();

            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemDelete"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemInsertMessage"] as MenuItem));
        }

        /// <summary>
        /// Get the label of the property palette node
        /// </summary>
        public override string Label
        {
            get
            {
                // Always the fixed resource text. A value passed to the setter doesn't show here.
                return LocalResources.PROPERTY_PALETTE_NODE_LABEL;
            }

            set
            {
                base.Label = value;
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                return Module.Resources["treeProppal"];
            }
        }
    }

    /// <summary>
    /// The model for UiUserMessageNode
    /// </summary>
    public class UiUserMessageNode : BaseUiNode
    {
        /// <summary>
        /// Constructor of UiUserMessageNode
        /// </summary>
        /// <param name="node">The UserMessageNode node</param>
        public UiUserMessageNode(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Clone the commands in the constructed resource dictionary
        /// </summary>
        /// <param name="contextMenu"> the context menu to be populated </param>
        public override void PopulateContextMenu(ref ContextMenu contextMenu)
        {
            base.PopulateContextMenu(ref contextMenu);
            contextMenu.Items.Clear();

            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemDelete"] as MenuItem));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CopyMenuItem(Module.Resources["itemEditMessage"] as MenuItem));
        }

        /// <summary>
        /// Get the label of the user message node
        /// </summary>
        public override string Label
        {
            get
            {
                // Always the fixed resource text. The message itself is shown through Description.
                return LocalResources.USER_MESSAGE_NODE_LABEL;
            }

            set
            {
                base.Label = value;
            }
        }
        
        /// <summary>
        /// Get the description of the Node
        /// </summary>
        public override string Description
        {
            get
            {
                IUserMessageNode node = INode as IUserMessageNode;
                // A null or empty message falls back to the base tooltip.
                if (null != node && !string.IsNullOrEmpty(node.Message))
                {
                    return node.Message;
                }
                return base.Description;
            }
        }

        /// <summary>
        /// Return the icon of this 
        /// </summary>
        public override object Icon
        {
            get
            {
                return Module.Resources["treeUserMessage"];
            }
        }
        
        /// <summary>
        /// This node can not insert any user messages
        /// </summary>
        public override bool CanInsertUserMessage
        {
            get
            {
                return false;
            }
        }
    }
}

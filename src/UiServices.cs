/*
 * Coordinates the macro recorder's services with its UI through a single, lazily created instance.
 * It subscribes to recorder, macro-collection, system-variable, idle and ribbon-tab events and
 * turns them into switches of one current UIDisplayState, announced through StateChanged.
 * Per-document data lives in UIDocData objects cached by document. Display states for macros that
 * are neither recording nor playing sit in an idle collection keyed by macro name. Recording and
 * playback build their own states on the document data: ending a recording stores its state in the
 * idle collection, while ending playback discards the play state and returns to an idle one.
 */
using System;
using ACDB = Autodesk.AutoCAD.DatabaseServices;
using AcAp = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.MacroRecorder;

using System.Collections;
using System.Collections.Generic;


using Autodesk.AutoCAD.Internal;
using System.Windows;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    using BindingFlags = System.Reflection.BindingFlags;
    using RibbonPanel = Autodesk.Windows.RibbonPanel;
    using SysvarEventHandler = AcAp.SystemVariableChangedEventHandler;

    #region U I   S E R V I C E S
    internal class UiServices : IDisposable
    {
        /// <summary>
        /// The single instance handed out by Instance().
        /// </summary>
        static UiServices m_uiServices = null;

        /// <summary>
        /// UI data for each open document; an entry is created on first request and dropped when
        /// the recorder reports the document removed.
        /// </summary>
        private Dictionary<AcAp.Document, UIDocData> m_docDataColl =
            new Dictionary<AcAp.Document, UIDocData>();
        
        /// <summary>
        /// Display states for idle macros, keyed by macro name. Its Current is the state shown
        /// while the active document is idle.
        /// </summary>
        private UiDisplayStateCollection m_idleDisplayStates = 
            new UiDisplayStateCollection();
        /// <summary>
        /// The state last applied by SetDisplayState and announced to listeners; NullState means no
        /// macro is shown.
        /// </summary>
        private UIDisplayState m_currentDisplayState =
            UIDisplayState.NullState;

        RecorderServices m_recServices;
        public event UiStateChangeEventHandler StateChanged;
        public event MacroMRUListEventHandler MacroMRUListChanged;
        public event MacroNameCollectionEventHandler MacroNameCollectionChanged;

        /// <summary>
        /// Shared through NodeMap and used by CreateUiNode to choose the UI wrapper for an INode.
        /// </summary>
        static UiNodeMap m_nodeTypeMap = new UiNodeMap();
        bool m_IsTreePanelExpanded = false;
        /// <summary>
        /// Set once per process by the static constructor.
        /// </summary>
        static bool m_bShowAllNodes = false;
        internal bool ShowAllNodes { get { return m_bShowAllNodes; } }

        #region Constructor(s) / Destructor
        static UiServices()
        {
            // Only the exact value 1 turns it on; an unset variable or any other value leaves it
            // false.
            m_bShowAllNodes = (Environment.GetEnvironmentVariable(
                "SHOWALLNODES") == "1");
        }

        private UiServices()
        {
            // The cast yields null if the instance is not a RecorderServices, and then nothing
            // below gets subscribed.
            m_recServices = RecorderServices.Instance() as RecorderServices;
            if (!DebugUtil.Verify(null != m_recServices))
                return;
            m_recServices.CurrentDocumentChanged += 
                new CurrentDocumentChangedEventHandler(recServices_CurrentDocumentChanged);
            m_recServices.NodeModified +=
                new NodeModifiedEventHandler(recServices_NodeModified);
            m_recServices.RecorderStateChanged +=
                new RecorderStateChangedEventHandler(
                    recServices_RecorderStateChanged);
            m_recServices.Macros.MacroCollectionModified += 
                new MacroNameCollectionEventHandler(
                    recServices_MacroCollectionModified);
            m_recServices.Macros.MacroMRUListModified +=
                new MacroMRUListEventHandler(Macros_MacroMRUListModified);

            // These are application-wide events, not per-document ones; Dispose removes each
            // subscription made in this constructor.
            AcAp.Application.SystemVariableChanged +=
                new SysvarEventHandler(Application_SystemVariableChanged);
            AcAp.Application.Idle +=
                new EventHandler(Application_Idle);
            HookRecorderPanelVisibleChangedEvent();
        }

        public static UiServices Instance()
        {
            // Returns null, and creates nothing, while no recorder services exist. Once created,
            // the same instance is returned on every call.
            if (null == RecorderServices.Instance())
                return null;
            if (null == m_uiServices)
                m_uiServices = new UiServices();
            return m_uiServices;
        }

        public RecorderServices RecorderServices
        {
            get { return m_recServices; }
            set { m_recServices = value; }
        }

        /// <summary>
        /// Unsubscribes using new delegate instances, which still removes the earlier handlers
        /// because delegates to the same method and target compare equal.
        /// </summary>
        public void Dispose()
        {
            m_recServices.CurrentDocumentChanged -= 
                new CurrentDocumentChangedEventHandler(
                    recServices_CurrentDocumentChanged);
            m_recServices.NodeModified -= 
                new NodeModifiedEventHandler(recServices_NodeModified);
            m_recServices.RecorderStateChanged -= 
                new RecorderStateChangedEventHandler(
                    recServices_RecorderStateChanged);
            m_recServices.Macros.MacroCollectionModified -=
                new MacroNameCollectionEventHandler(
                    recServices_MacroCollectionModified);
            m_recServices.Macros.MacroMRUListModified -=
                new MacroMRUListEventHandler(Macros_MacroMRUListModified);

            AcAp.Application.SystemVariableChanged -=
                new SysvarEventHandler(Application_SystemVariableChanged);
            AcAp.Application.Idle -=
                new EventHandler(Application_Idle);
            UnhookRecorderPanelVisibleChangedEvent();
        }
        #endregion

        public UIDocData GetDocData()
        {
            return GetDocData(
                AcAp.Application.DocumentManager.MdiActiveDocument);
        }

        /// <summary>
        /// Lazy per-document cache. A null document gives null; a document seen for the first time
        /// gets a fresh UIDocData that is stored, so repeated calls for one document return the
        /// same object.
        /// </summary>
        public UIDocData GetDocData(AcAp.Document doc)
        {
            if (null == doc)
                return null;

            UIDocData docData = null;
            if (!m_docDataColl.TryGetValue(doc, out docData))
            {
                docData = new UIDocData(doc);
                m_docDataColl[doc] = docData;
            }
            return docData;
        }

        #region Predicates
        public INode CurrentMacro
        {
            get 
            {
                // Gives the INode behind the displayed macro, or null while NullState is current.
                if (m_currentDisplayState != UIDisplayState.NullState)
                    return m_currentDisplayState.UiMacroNode.INode;
                return null;
            }
        }      

        internal UIDisplayState CurrentIdleDisplayState
        {
            get
            {
                return m_idleDisplayStates.Current;
            }
        }

        /// <summary>
        /// A known document supplies its own state. With a null document, such as when no document
        /// is active, the idle collection's current state is used instead.
        /// </summary>
        internal UIDisplayState GetDisplayState(AcAp.Document doc)
        {
            UIDocData docData = GetDocData(doc);
            if (null != docData)
                return docData.DisplayState;
            return CurrentIdleDisplayState;
        }

        public UIDisplayState GetCurrentDisplayState()
        {
            return GetDisplayState(
                AcAp.Application.DocumentManager.MdiActiveDocument);
        }

        public static UiNodeMap NodeMap
        {
            get { return m_nodeTypeMap; }
        }

        public bool IsTreePanelExpanded
        {
            get { return m_IsTreePanelExpanded; }
            set { m_IsTreePanelExpanded = value; }
        }
        #endregion

        #region State Events
        /// <summary>
        /// Old and new state are the same here because nothing is switched; only the event id
        /// carries information.
        /// </summary>
        internal virtual void FireStateChanged(StateChangeEvent eId)
        {
            UiStateChangeEventArgs ea =
                new UiStateChangeEventArgs(
                    eId, m_currentDisplayState, m_currentDisplayState);
            FireStateChanged(ea);
        }

        internal virtual void FireStateChanged(UiStateChangeEventArgs e)
        {
            if (StateChanged != null)
                StateChanged(this, e);
        }

        /// <summary>
        /// A selection change reuses StateChanged with the selected node attached; the display
        /// state itself does not change.
        /// </summary>
        internal void FireSelectedNodeChanged(IUiNode node)
        {
            UiStateChangeEventArgs ea = 
                new UiStateChangeEventArgs( 
                    StateChangeEvent.SelectedNodeChanged,
                    m_currentDisplayState, m_currentDisplayState, node);
            FireStateChanged(ea);
        }
        #endregion
        #region Recorder Services Event Handler

        internal void recServices_CurrentDocumentChanged(
            object services, DocumentEventArgs ea)
        {
            switch (ea.Id)
            {
            // Nothing to do here, because GetDocData creates the document's data on first use.
            case DocumentEventArgs.EventId.DocumentAdded:
                break;
            case DocumentEventArgs.EventId.DocumentActivated:
                // Switches to the activated document's display state and sets the panel animation
                // to that document's recording mode.
                SetDisplayState(GetDisplayState(ea.docData.Doc));
                UIDocData docData = GetDocData(ea.docData.Doc);
                if (null != docData)
                    AcMrUiUtil.StartRecorderPanelAnimation(docData.Mode);
                break;
            case DocumentEventArgs.EventId.DocumentDeactivated:
                // The animation passes through Idle first and is then set to the mode stored for
                // the document.
                SetDisplayState(GetDisplayState(ea.docData.Doc));
                UIDocData assocData = GetDocData(ea.docData.Doc);
                if (null != assocData)
                {
                    AcMrUiUtil.StartRecorderPanelAnimation(
                        RecordingMode.Idle);
                    AcMrUiUtil.StartRecorderPanelAnimation(assocData.Mode);
                }
                break;
            case DocumentEventArgs.EventId.DocumentRemoved:
                // Forgets the document's cached UI data; a later GetDocData for the same document
                // would create a fresh one.
                m_docDataColl.Remove(ea.docData.Doc);
                AcMrUiUtil.StartRecorderPanelAnimation(
                    RecordingMode.Idle);
                break; // Cleanup
            default:
                break;
            }
        }

        internal void recServices_NodeModified(
            object senderNode, NodeModifiedEventArgs ea)
        {
            // Only nodes and the macro manager are expected as senders; anything else is ignored.
            if (!DebugUtil.Verify(senderNode is INode || 
                senderNode is IMacroManager))
                return;

            // Reacts only when a top-level macro node (one with no parent) is added to or removed
            // from a macro node. An addition starts the playback display and a removal ends it;
            // nested nodes and other changes are ignored here.
            if (senderNode is IMacroNode && ea.Node is IMacroNode)
            {
                IMacroNode node = ea.Node as IMacroNode;
                if (null != node && null == node.Parent)
                {
                    if (ea.Id == NodeModifiedEventArgs.EventId.NodeAdded)
                        StartPlayback(node);
                    else if (ea.Id == NodeModifiedEventArgs.EventId.NodeRemoved)
                        EndPlayback(ea.Node as IMacroNode);
                }
            }
        }

        internal void recServices_RecorderStateChanged(
            object senderRecorder, EventArgs ea)
        {
            // Both the root node and the mode come from the active document. Recording starts the
            // recording display, and any other mode ends it.
            IMacroNode rootNode = m_recServices.GetDocumentData().MacroRecorder.RootNode as IMacroNode;
            if (GetDocData().Mode == RecordingMode.Recording)
                StartRecording(rootNode);
            else
                EndRecording(rootNode);
        }

        private void Macros_MacroMRUListModified(
            object macroMgr, MacroMRUListEventArgs ea)
        {
            if (MacroMRUListChanged != null)
                MacroMRUListChanged(macroMgr, ea);
        }

        internal void recServices_MacroCollectionModified(
            object macroMgr, MacroProxyModifiedEventArgs ea)
        {
            // Listeners receive the event before the idle states are adjusted and before the
            // argument is checked.
            if (MacroNameCollectionChanged != null)
                MacroNameCollectionChanged(macroMgr, ea);

            if (!DebugUtil.Verify(null != ea))
                return;

            // Clearing the macro collection drops all idle states at once.
            if (ea.Id == MacroProxyModifiedEventArgs.EventId.MacroCollectionCleared)
            {
                m_idleDisplayStates.Clear();
                return;
            }

            if (!DebugUtil.Verify(null != ea.Proxy))
                return;

            UIDisplayState currentDisplayState = GetCurrentDisplayState();
            MacroProxy proxy = ea.Proxy;
            string newKey = proxy.Name;

            // For an added or deleted macro, any idle state under its name is removed. If that
            // state was the one displayed, the display moves to the stored state of the second
            // name in the MRU list. For example, with an MRU list of A then B, removing A's shown
            // state switches to B's state. With fewer than two names, or no stored state for B,
            // the display falls back to NullState.
            if (ea.Id == MacroProxyModifiedEventArgs.EventId.MacroAdded
                || ea.Id == MacroProxyModifiedEventArgs.EventId.MacroDeleted)
            {
                UIDisplayState removedState = null;
                if (m_idleDisplayStates.TryGetValue(newKey, out removedState))
                    m_idleDisplayStates.Remove(newKey);
                if (removedState == currentDisplayState)
                {
                    if (m_recServices.Macros.MRUList.Count < 2)
                    {
                        SetDisplayState(UIDisplayState.NullState);
                        return;
                    }
                    string key = m_recServices.Macros.MRUList[1];
                    UIDisplayState nextDisplayState = null;
                    if (!m_idleDisplayStates.TryGetValue(key, out nextDisplayState))
                        nextDisplayState = UIDisplayState.NullState;
                    SetDisplayState(nextDisplayState);
                }
            }
            else if (ea.Id ==
                MacroProxyModifiedEventArgs.EventId.MacroNameChanged)
            {
                // For a rename, any state already stored under the new name is removed first. The
                // state whose macro node is the renamed macro is then moved from its old key to
                // the new name and displayed.
                UIDisplayState removedState = null;
                string oldKey = null;
                if (m_idleDisplayStates.TryGetValue(newKey, out removedState))
                    m_idleDisplayStates.Remove(newKey);
                foreach (KeyValuePair<string, UIDisplayState> pair in m_idleDisplayStates)
                {
                    if (pair.Value.UiMacroNode.INode == proxy.Macro)
                    {
                        oldKey = pair.Key;
                        removedState = pair.Value;
                        break;
                    }
                }
                if (null != removedState)
                {
                    m_idleDisplayStates.Remove(oldKey);
                    m_idleDisplayStates[newKey] = removedState;
                    SetDisplayState(removedState);
                }
            }
        }

        internal void Application_SystemVariableChanged(
            object sender, AcAp.SystemVariableChangedEventArgs e)
        {
            // Ignores notifications whose value did not change, and does nothing when there is no
            // active document.
            if (!e.Changed)
                return;

            UIDocData docData = GetDocData();
            if (null == docData)
                return;

            // Each unit-related variable is read as text and compared with the copy cached on the
            // document data. Only a real difference updates the cache and refreshes the current
            // display state; a variable not listed here falls through to default and is ignored.
            switch (e.Name.ToUpper())
            {
            case "ANGBASE":
                {
                    String angBase = AcAp.Application.GetSystemVariable("ANGBASE").ToString();
                    if (angBase != docData.UnitVars.AngBase)
                    {
                        docData.UnitVars.AngBase = angBase;
                        m_currentDisplayState.Update();
                    }
                    break;
                }
            case "LUNITS":
                {
                    String lUnits = AcAp.Application.GetSystemVariable("LUNITS").ToString();
                    if (lUnits != docData.UnitVars.LUnits)
                    {
                        docData.UnitVars.LUnits = lUnits;
                        m_currentDisplayState.Update();
                    }
                    break;
                }
            case "LUPREC":
                {
                    String luPrec = AcAp.Application.GetSystemVariable("LUPREC").ToString();
                    if (luPrec != docData.UnitVars.LuPrec)
                    {
                        docData.UnitVars.LuPrec = luPrec;
                        m_currentDisplayState.Update();
                    }
                    break;
                }
            case "AUNITS":
                {
                    String aUnits = AcAp.Application.GetSystemVariable("AUNITS").ToString();
                    if (aUnits != docData.UnitVars.AUnits)
                    {
                        docData.UnitVars.AUnits = aUnits;
                        m_currentDisplayState.Update();
                    }
                    break;
                }
            case "AUPREC":
                {
                    String auPrec = AcAp.Application.GetSystemVariable("AUPREC").ToString();
                    if (auPrec != docData.UnitVars.AuPrec)
                    {
                        docData.UnitVars.AuPrec = auPrec;
                        m_currentDisplayState.Update();
                    }
                    break;
                }
            case "ANGDIR":
                {
                    String angDir = AcAp.Application.GetSystemVariable("ANGDIR").ToString();
                    if (angDir != docData.UnitVars.AngDir)
                    {
                        docData.UnitVars.AngDir = angDir;
                        m_currentDisplayState.Update();
                    }
                    break;
                }
            case "UNITMODE":
                {
                    String unitMode = AcAp.Application.GetSystemVariable("UNITMODE").ToString();
                    if (unitMode != docData.UnitVars.UnitMode)
                    {
                        docData.UnitVars.UnitMode = unitMode;
                        m_currentDisplayState.Update();
                    }
                    break;
                }
            default:
                break;
            }
        }

        /// <summary>
        /// Runs on each idle tick, so states marked Dirty are refreshed once the application goes
        /// idle instead of at every change.
        /// </summary>
        internal void Application_Idle(
            object sender, EventArgs e)
        {
            SyncToCurrentDisplayState();
        }
        #endregion

        private void panel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Starts the recording animation before the mode is checked. The play state is then
        /// cleared, and a new record state built around a UI node for the root macro is shown.
        /// </summary>
        internal void StartRecording(IMacroNode macroNode)
        {
            AcMrUiUtil.StartRecorderPanelAnimation(RecordingMode.Recording);

            UIDocData docData = GetDocData();
            if (!DebugUtil.Verify(docData.Mode == RecordingMode.Recording))
                return;

            docData.PlayDisplayState = UIDisplayState.NullState;
            docData.RecordDisplayState = 
                new UIDisplayState(CreateUiNode(macroNode) as UiMacroNode);

            SetDisplayState(docData.RecordDisplayState);
        }

        /// <summary>
        /// The finished record state is stored in the idle collection under the macro's name,
        /// replacing any earlier state with that name, and becomes the idle current. Reset is
        /// fired, but m_currentDisplayState itself is not switched here.
        /// </summary>
        internal void EndRecording(IMacroNode macroNode)
        {
            DebugUtil.Assert(null != macroNode);
            AcMrUiUtil.StartRecorderPanelAnimation(RecordingMode.Idle);

            string nodeKey = macroNode.Name;
            UIDocData docData = GetDocData();
            m_idleDisplayStates[nodeKey] = docData.RecordDisplayState;
            m_idleDisplayStates.Current = docData.RecordDisplayState;
            docData.RecordDisplayState = UIDisplayState.NullState;

            FireStateChanged(StateChangeEvent.Reset);
        }

        /// <summary>
        /// Shows the panel in playback mode and sets the playback cursor and animation
        /// unconditionally; the display state changes only when the document is not recording.
        /// </summary>
        internal void StartPlayback(IMacroNode macroNode)
        {
            AcMrUiUtil.ShowRecorderPanel(RecordingMode.Playback);
            Commands.SetCursorBitmapWhilePlayingback(true);
            AcMrUiUtil.StartRecorderPanelAnimation(RecordingMode.Playback);
            string nodeKey = macroNode.Name;

            UIDocData docData = GetDocData();
            if (docData.Mode != RecordingMode.Recording)
            {
                // A play state already in place is kept, so a second start during playback does
                // not replace it.
                if (UIDisplayState.NullState != docData.PlayDisplayState)
                    return;

                docData.RecordDisplayState = UIDisplayState.NullState;

                // A macro with a stored idle state gets a clone of that state bound to a new UI
                // node; otherwise a fresh state is created.
                if (m_idleDisplayStates.ContainsKey(nodeKey))
                    docData.PlayDisplayState = m_idleDisplayStates[nodeKey].Clone(
                        CreateUiNode(macroNode) as UiMacroNode);
                else
                    docData.PlayDisplayState = 
                        new UIDisplayState(
                            CreateUiNode(macroNode) as UiMacroNode);

                SetDisplayState(docData.PlayDisplayState);
            }
        }

        /// <summary>
        /// Restores the cursor and the idle animation first. In playback mode, the idle current
        /// becomes the state stored under the macro's name, or else the first one enumerated, or
        /// else NullState; the play state is then cleared and that idle state shown. In recording
        /// mode, the recording animation is turned back on.
        /// </summary>
        internal void EndPlayback(IMacroNode macroNode)
        {
            DebugUtil.Assert(null != macroNode);
            Commands.SetCursorBitmapWhilePlayingback(false);
            AcMrUiUtil.StartRecorderPanelAnimation(RecordingMode.Idle);

            UIDocData docData = GetDocData();
            if (docData.Mode == RecordingMode.Playback)
            {
                if (UIDisplayState.NullState == docData.PlayDisplayState)
                    return;
                string nodeKey = macroNode.Name;
                if (m_idleDisplayStates.ContainsKey(nodeKey))
                    m_idleDisplayStates.Current =
                        m_idleDisplayStates[nodeKey];
                else if (m_idleDisplayStates.Count > 0)
                {
                    IEnumerator<UIDisplayState> e = m_idleDisplayStates.Values.GetEnumerator();
                    if (e.MoveNext() && DebugUtil.Verify(null != e.Current))
                        m_idleDisplayStates.Current = e.Current;
                }
                else
                    m_idleDisplayStates.Current = UIDisplayState.NullState;

                docData.PlayDisplayState = UIDisplayState.NullState;
                SetDisplayState(m_idleDisplayStates.Current);
            }
            else if (docData.Mode == RecordingMode.Recording)
                AcMrUiUtil.StartRecorderPanelAnimation(RecordingMode.Recording);
        }

        /// <summary>
        /// Delegates to the shared node map, which picks the UI wrapper class for the node.
        /// </summary>
        internal IUiNode CreateUiNode(INode node)
        {
            return m_nodeTypeMap.CreateUiNode(node);
        }

        /// <summary>
        /// While the active document is recording or playing, the node is ignored and the
        /// document's own state is shown. When idle, any stored state for the macro's name is
        /// disposed and replaced with one built from the node.
        /// </summary>
        internal void SetDisplayState(INode node)
        {
            UIDisplayState state = UIDisplayState.NullState;
            UIDocData docData = GetDocData();

            if (null != docData && docData.Mode != RecordingMode.Idle)
                state = docData.DisplayState;
            else
            {
                IMacroNode macroNode = node as IMacroNode;
                if (!DebugUtil.Verify(null != macroNode))
                    return;
                string nodeKey = macroNode.Name;
                if (m_idleDisplayStates.ContainsKey(nodeKey))
                {
                    m_idleDisplayStates[nodeKey].Dispose();
                    m_idleDisplayStates.Remove(nodeKey);
                }
                m_idleDisplayStates[nodeKey] =
                    new UIDisplayState(CreateUiNode(node) as UiMacroNode);
                state = m_idleDisplayStates[nodeKey];
            }
            if (state != UIDisplayState.NullState)
                DebugUtil.Assert(null != state.UiMacroNode);
            SetDisplayState(state);
        }

        internal void SetDisplayState(UIDisplayState state)
        {
            DebugUtil.Assert(null != state);
            UIDocData docData = GetDocData();
            // In idle mode the state is always recorded as the idle current, even when it is
            // already displayed; only the switch and the event are skipped for an unchanged state.
            if (null != docData && docData.Mode == RecordingMode.Idle)
                m_idleDisplayStates.Current = state;

            if (m_currentDisplayState == state)
                return;

            // The arguments are built before the field changes, so they capture the outgoing state
            // alongside the new one; Update runs before listeners are notified.
            UiStateChangeEventArgs stateChangeEvent =
                new UiStateChangeEventArgs(
                    StateChangeEvent.Reset, state, m_currentDisplayState);
            m_currentDisplayState = state;

            state.Update();
            FireStateChanged(stateChangeEvent);
        }

        internal void SyncToCurrentDisplayState()
        {
            UIDisplayState state = GetCurrentDisplayState();
            // Nothing happens when there is no state or when it is not Dirty.
            if (null != state && state.Dirty)
                state.Update();
        }

        /// <summary>
        /// The ribbon panel whose tab events are hooked, kept so the same tab can be unhooked
        /// later.
        /// </summary>
        RibbonPanel panel;

        internal void HookRecorderPanelVisibleChangedEvent()
        {
            // If the panel is not found, no tab events are hooked and the unhook step does
            // nothing.
            panel = AcMrUiUtil.GetActionRecorderPanel();
            if (null != panel)
            {
                panel.Tab.Activated += new System.EventHandler(Tab_Activated);
                panel.Tab.Deactivated += new System.EventHandler(Tab_Deactivated);
            }
        }

        /// <summary>
        /// Leaving the tab sets the panel animation to idle, whatever mode the document is in.
        /// </summary>
        internal void Tab_Deactivated(object sender, System.EventArgs e)
        {
            UIDocData docData = GetDocData();
            if (docData != null)
            {
                AcMrUiUtil.StartRecorderPanelAnimation(RecordingMode.Idle);
            }
        }

        /// <summary>
        /// Returning to the tab shows the panel and animation for the active document's mode.
        /// </summary>
        internal void Tab_Activated(object sender, System.EventArgs e)
        {
            UIDocData docData = GetDocData();
            if (docData != null)
            {
                AcMrUiUtil.ShowRecorderPanel(docData.Mode);
                AcMrUiUtil.StartRecorderPanelAnimation(docData.Mode);
            }
        }

        internal void UnhookRecorderPanelVisibleChangedEvent()
        {
            if (panel != null)
            {
                panel.Tab.Activated -= new System.EventHandler(Tab_Activated);
                panel.Tab.Deactivated -= new System.EventHandler(Tab_Deactivated);
            }
        }
    }
    #endregion
}

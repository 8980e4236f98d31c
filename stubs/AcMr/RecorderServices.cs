// Stand-in for AutoCAD's Action Recorder engine (AcMr): the recorder services, one recorder per
// drawing, and the playback of a macro. Written from AcMrUi's callers; AutoCAD is the host and
// its AcMr module can't be had here.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using AcAp = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.MacroRecorder
{
    /// <summary>
    /// The services of the Action Recorder
    /// </summary>
    public class RecorderServices : IRecorderServices
    {
        private static RecorderServices m_instance = null;

        private Dictionary<AcAp.Document, DocumentData> m_docData =
            new Dictionary<AcAp.Document, DocumentData>();
        private MacroManager m_macros;
        private TaskDialogUtil m_taskDialogs = new TaskDialogUtil();
        private RecorderFlags m_flags = RecorderFlags.None;
        private IMacroNode m_playingMacro = null;
        private bool m_bStopPlayback = false;

        public event CurrentDocumentChangedEventHandler CurrentDocumentChanged;
        public event NodeModifiedEventHandler NodeModified;
        public event RecorderStateChangedEventHandler RecorderStateChanged;
        public event RecorderFlagsChangedEventHandler RecorderFlagsChanged;

        #region Constructor
        private RecorderServices()
        {
            m_macros = new MacroManager();
            AcAp.DocumentCollection docs = AcAp.Application.DocumentManager;
            foreach (AcAp.Document doc in docs)
                GetDocumentData(doc);
            docs.DocumentCreated += new AcAp.DocumentCollectionEventHandler(Docs_DocumentCreated);
            docs.DocumentActivated += new AcAp.DocumentCollectionEventHandler(Docs_DocumentActivated);
            docs.DocumentToBeDeactivated += new AcAp.DocumentCollectionEventHandler(Docs_DocumentToBeDeactivated);
            docs.DocumentDestroyed += new AcAp.DocumentCollectionEventHandler(Docs_DocumentDestroyed);
        }

        /// <summary>
        /// The services, made on the first call
        /// </summary>
        public static RecorderServices Instance()
        {
            if (null == m_instance)
                m_instance = new RecorderServices();
            return m_instance;
        }
        #endregion

        #region Properties
        public IMacroCollection Macros { get { return m_macros; } }

        public TaskDialogUtil TaskDialogUtilities { get { return m_taskDialogs; } }

        /// <summary>
        /// The flags of the recorder; setting them raises RecorderFlagsChanged when they change
        /// </summary>
        public RecorderFlags RecorderFlags
        {
            get { return m_flags; }
            set
            {
                if (m_flags == value)
                    return;
                m_flags = value;
                if (null != RecorderFlagsChanged)
                    RecorderFlagsChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Document data
        /// <summary>
        /// The data of the current drawing, null when there is none
        /// </summary>
        public IDocumentData GetDocumentData()
        {
            return GetDocumentData(AcAp.Application.DocumentManager.MdiActiveDocument);
        }

        /// <summary>
        /// The data of a drawing, null for no drawing
        /// </summary>
        public IDocumentData GetDocumentData(AcAp.Document doc)
        {
            if (null == doc)
                return null;
            DocumentData data = null;
            if (!m_docData.TryGetValue(doc, out data))
            {
                data = new DocumentData(doc);
                m_docData[doc] = data;
            }
            return data;
        }

        /// <summary>The macro recording in any drawing under the given name, but the given macro</summary>
        internal bool IsRecording(string name, IMacroNode except)
        {
            foreach (DocumentData data in m_docData.Values)
            {
                IMacroNode macro = data.Recorder.RootNode as IMacroNode;
                if (data.Recorder.IsRecording && null != macro && macro != except
                    && 0 == string.Compare(macro.Name, name, true))
                    return true;
            }
            return false;
        }

        private void FireCurrentDocumentChanged(AcAp.Document doc, DocumentEventArgs.EventId id)
        {
            IDocumentData data = GetDocumentData(doc);
            if (null != data && null != CurrentDocumentChanged)
                CurrentDocumentChanged(this, new DocumentEventArgs(data, id));
        }

        private void Docs_DocumentCreated(object sender, AcAp.DocumentCollectionEventArgs e)
        {
            FireCurrentDocumentChanged(e.Document, DocumentEventArgs.EventId.DocumentAdded);
        }

        private void Docs_DocumentActivated(object sender, AcAp.DocumentCollectionEventArgs e)
        {
            FireCurrentDocumentChanged(e.Document, DocumentEventArgs.EventId.DocumentActivated);
        }

        private void Docs_DocumentToBeDeactivated(object sender, AcAp.DocumentCollectionEventArgs e)
        {
            FireCurrentDocumentChanged(e.Document, DocumentEventArgs.EventId.DocumentDeactivated);
        }

        private void Docs_DocumentDestroyed(object sender, AcAp.DocumentCollectionEventArgs e)
        {
            FireCurrentDocumentChanged(e.Document, DocumentEventArgs.EventId.DocumentRemoved);
            m_docData.Remove(e.Document);
        }
        #endregion

        #region Events raised for the recorders and nodes
        internal void RaiseRecorderStateChanged(IRecorder recorder)
        {
            if (null != RecorderStateChanged)
                RecorderStateChanged(recorder, EventArgs.Empty);
        }

        /// <summary>Raises NodeModified once the services are made</summary>
        internal static void RaiseNodeModified(object sender, INode node, NodeModifiedEventArgs.EventId id)
        {
            if (null != m_instance && null != m_instance.NodeModified)
                m_instance.NodeModified(sender, new NodeModifiedEventArgs(node, id));
        }
        #endregion

        #region Playback
        /// <summary>The macro playing back, null when none</summary>
        internal IMacroNode PlayingMacro { get { return m_playingMacro; } }

        /// <summary>
        /// Plays a saved macro back in the current drawing: writes each recorded action in order
        /// </summary>
        /// <param name="name">the macro's name</param>
        public void PlayMacro(string name)
        {
            AcAp.Document doc = AcAp.Application.DocumentManager.MdiActiveDocument;
            if (null == doc || null != m_playingMacro || !m_macros.HasMacro(name))
                return;
            IMacroNode macro = m_macros.GetMacro(name, true);
            m_playingMacro = macro;
            m_bStopPlayback = false;
            try
            {
                RaiseNodeModified(macro, macro, NodeModifiedEventArgs.EventId.NodeAdded);
                // Playback here only writes each recorded command name to the command line and
                // sets the recorded system variables, while AutoCAD's Action Recorder runs the
                // recorded commands themselves in the drawing.
                PlayChildren(doc.Editor, macro);
            }
            finally
            {
                m_playingMacro = null;
                RaiseNodeModified(macro, macro, NodeModifiedEventArgs.EventId.NodeRemoved);
            }
        }

        /// <summary>Stops the playback; false when none runs</summary>
        internal bool StopPlayback()
        {
            if (null == m_playingMacro)
                return false;
            m_bStopPlayback = true;
            return true;
        }

        private bool PlayChildren(Editor editor, INode node)
        {
            foreach (INode child in new List<INode>(node.Children))
            {
                if (!PlayNode(editor, child))
                    return false;
            }
            return true;
        }

        private bool PlayNode(Editor editor, INode node)
        {
            if (m_bStopPlayback)
            {
                editor.WriteMessage("\n*Cancel*");
                return false;
            }
            Node played = node as Node;
            string value = (null == played) ? null : played.PlaybackValue;
            if (null != value)
            {
                if (node.PauseForUserInput)
                {
                    PromptStringOptions options = new PromptStringOptions("\n" + LocalResources.PLAYBACK_ENTERVALUE);
                    options.DefaultValue = value;
                    options.AllowSpaces = true;
                    PromptResult result = editor.GetString(options);
                    if (PromptStatus.OK != result.Status)
                        return false;
                    value = result.StringResult;
                }
                played.Play(editor, value);
            }
            return PlayChildren(editor, node);
        }
        #endregion
    }
}

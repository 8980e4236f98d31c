// Stand-in for AutoCAD's Action Recorder engine (AcMr): the recorder of a drawing.
// Written from AcMrUi's callers; AutoCAD is the host and its AcMr module can't be had here.
using AcAp = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.MacroRecorder
{
    #region Document data
    /// <summary>
    /// A drawing and its recorder
    /// </summary>
    internal class DocumentData : IDocumentData
    {
        private AcAp.Document m_doc;
        private Recorder m_recorder;

        internal DocumentData(AcAp.Document doc)
        {
            m_doc = doc;
            m_recorder = new Recorder(doc);
        }

        public AcAp.Document Doc { get { return m_doc; } }

        public IRecorder MacroRecorder { get { return m_recorder; } }

        internal Recorder Recorder { get { return m_recorder; } }
    }
    #endregion

    #region Recorder
    /// <summary>
    /// Records the host commands run in its drawing, and the system variables changed
    /// there, into the macro being recorded
    /// </summary>
    internal class Recorder : IRecorder
    {
        private AcAp.Document m_doc;
        private IMacroNode m_rootNode = null;
        private INode m_commandNode = null;
        private bool m_bRecording = false;
        private bool m_bPauseNext = false;

        internal Recorder(AcAp.Document doc)
        {
            m_doc = doc;
            m_doc.CommandWillStart += new AcAp.CommandEventHandler(Doc_CommandWillStart);
            m_doc.CommandEnded += new AcAp.CommandEventHandler(Doc_CommandEnded);
            AcAp.Application.SystemVariableChanged +=
                new AcAp.SystemVariableChangedEventHandler(Application_SystemVariableChanged);
        }

        #region IRecorder
        public bool IsRecording { get { return m_bRecording; } }

        public void StartRecording(IMacroNode macro)
        {
            m_rootNode = macro;
            m_commandNode = null;
            m_bPauseNext = false;
            m_bRecording = true;
            RecorderServices.Instance().RaiseRecorderStateChanged(this);
        }

        public void StopRecording()
        {
            m_commandNode = null;
            m_bPauseNext = false;
            m_bRecording = false;
            RecorderServices.Instance().RaiseRecorderStateChanged(this);
        }

        public INode RootNode { get { return m_rootNode; } }

        public INode ActiveNode
        {
            get { return (null != m_commandNode) ? m_commandNode : m_rootNode; }
        }

        public bool PauseNextRecordedNode
        {
            get { return m_bPauseNext; }
            set { m_bPauseNext = value; }
        }
        #endregion

        /// <summary>Adds a recorded node under the given parent</summary>
        private void Record(INode parent, Node node)
        {
            if (m_bPauseNext)
            {
                node.PauseForUserInput = true;
                m_bPauseNext = false;
            }
            parent.Children.Add(node);
        }

        #region Host events
        private void Doc_CommandWillStart(object sender, AcAp.CommandEventArgs e)
        {
            if (!m_bRecording || null == m_rootNode)
                return;
            CommandNode node = new CommandNode();
            node.CommandName = e.GlobalCommandName;
            Record(m_rootNode, node);
            m_commandNode = node;
        }

        private void Doc_CommandEnded(object sender, AcAp.CommandEventArgs e)
        {
            m_commandNode = null;
        }

        private void Application_SystemVariableChanged(object sender, AcAp.SystemVariableChangedEventArgs e)
        {
            if (!e.Changed || !m_bRecording || null == m_rootNode
                || m_doc != AcAp.Application.DocumentManager.MdiActiveDocument)
                return;
            SysvarNode node = new SysvarNode();
            node.Name = e.Name.ToUpperInvariant();
            node.Value = AcAp.Application.GetSystemVariable(e.Name);
            Record(ActiveNode, node);
        }
        #endregion
    }
    #endregion
}

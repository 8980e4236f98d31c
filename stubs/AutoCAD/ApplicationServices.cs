// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.ApplicationServices), written from
// AcMrUi's callers and the host's: the application, its system variables and events, the drawings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    #region Application
    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public class SystemVariableChangedEventArgs : EventArgs
    {
        internal SystemVariableChangedEventArgs(string name, bool changed)
        {
            Name = name;
            Changed = changed;
        }

        public string Name { get; private set; }
        public bool Changed { get; private set; }
    }

    /// <summary>
    /// AutoCAD's main window; only its handle is asked for
    /// </summary>
    public class MainWindow
    {
        internal MainWindow(IntPtr handle) { Handle = handle; }

        public IntPtr Handle { get; private set; }
    }

    /// <summary>
    /// The AutoCAD application: drawings, system variables, idle time
    /// </summary>
    public static class Application
    {
        private static DocumentCollection m_documentManager = new DocumentCollection();
        private static MainWindow m_mainWindow = new MainWindow(new IntPtr(1));
        private static Dictionary<string, object> m_sysvars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "ACTUI", 6 }, { "ANGBASE", 0.0 }, { "ANGDIR", 0 }, { "AUNITS", 0 },
            { "AUPREC", 0 }, { "LUNITS", 2 }, { "LUPREC", 4 }, { "UNITMODE", 0 }
        };

        public static event SystemVariableChangedEventHandler SystemVariableChanged;
        public static event EventHandler Idle;

        public static DocumentCollection DocumentManager { get { return m_documentManager; } }

        public static MainWindow MainWindow { get { return m_mainWindow; } }

        /// <summary>
        /// The value of a system variable (name in any case); ArgumentException for an unknown one
        /// </summary>
        public static object GetSystemVariable(string name)
        {
            object value;
            if (m_sysvars.TryGetValue(name, out value))
                return value;
            if (0 != string.Compare(name, "ACTRECPATH", true))
                throw new ArgumentException(string.Format("Unknown system variable {0}", name), "name");
            value = Path.Combine(Environment.CurrentDirectory, "Actions");
            m_sysvars["ACTRECPATH"] = value;
            return value;
        }

        /// <summary>
        /// Sets a system variable, converting the value to the type of its current one,
        /// and raises SystemVariableChanged when the value changes
        /// </summary>
        public static void SetSystemVariable(string name, object value)
        {
            object oldValue = GetSystemVariable(name);
            object newValue = Convert.ChangeType(value, oldValue.GetType(), CultureInfo.InvariantCulture);
            if (oldValue.Equals(newValue))
                return;
            m_sysvars[name] = newValue;
            SystemVariableChangedEventHandler handler = SystemVariableChanged;
            if (null != handler)
                handler(null, new SystemVariableChangedEventArgs(name, true));
        }

        /// <summary>
        /// Raised by the host when it waits for the next command
        /// </summary>
        public static void RaiseIdle()
        {
            EventHandler handler = Idle;
            if (null != handler)
                handler(null, EventArgs.Empty);
        }

        public static void ShowModalWindow(IntPtr owner, System.Windows.Window window, bool persistSizeAndPosition)
        {
            window.ShowDialog();
        }
    }
    #endregion

    #region Documents
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }

        public Document Document { get; private set; }
    }

    /// <summary>
    /// The open drawings and the current one
    /// </summary>
    public class DocumentCollection : IEnumerable<Document>
    {
        private List<Document> m_documents = new List<Document>();
        private Document m_activeDocument = null;

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentToBeDeactivated;
        public event DocumentCollectionEventHandler DocumentDestroyed;

        internal DocumentCollection() { }

        public int Count { get { return m_documents.Count; } }

        /// <summary>
        /// The current drawing; setting it deactivates the old one and activates the new one
        /// </summary>
        public Document MdiActiveDocument
        {
            get { return m_activeDocument; }
            set
            {
                if (value == m_activeDocument)
                    return;
                if (null != m_activeDocument)
                    Raise(DocumentToBeDeactivated, m_activeDocument);
                m_activeDocument = value;
                if (null != value)
                    Raise(DocumentActivated, value);
            }
        }

        /// <summary>
        /// Host: creates a drawing; the first one becomes current
        /// </summary>
        public Document Add()
        {
            Document doc = new Document();
            m_documents.Add(doc);
            Raise(DocumentCreated, doc);
            if (null == m_activeDocument)
                MdiActiveDocument = doc;
            return doc;
        }

        /// <summary>
        /// Host: closes a drawing; when it was current, the last other one becomes current
        /// </summary>
        public void Close(Document doc)
        {
            if (!m_documents.Contains(doc))
                return;
            if (doc == m_activeDocument)
            {
                m_activeDocument = null;
                for (int i = m_documents.Count - 1; i >= 0 && null == m_activeDocument; i--)
                {
                    if (m_documents[i] != doc)
                        m_activeDocument = m_documents[i];
                }
                if (null != m_activeDocument)
                    Raise(DocumentActivated, m_activeDocument);
            }
            m_documents.Remove(doc);
            Raise(DocumentDestroyed, doc);
        }

        public IEnumerator<Document> GetEnumerator() { return m_documents.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private void Raise(DocumentCollectionEventHandler handler, Document doc)
        {
            if (null != handler)
                handler(this, new DocumentCollectionEventArgs(doc));
        }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }

        public string GlobalCommandName { get; private set; }
    }

    /// <summary>
    /// A drawing: its command line and the input handed to it
    /// </summary>
    public class Document
    {
        private Editor m_editor = new Editor();
        private StringBuilder m_pendingInput = new StringBuilder();

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;

        internal Document() { }

        public Editor Editor { get { return m_editor; } }

        /// <summary>
        /// Queues the string as input of this drawing's command line
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            m_pendingInput.Append(command);
        }

        /// <summary>
        /// Host: returns and clears the queued input
        /// </summary>
        public string TakePendingInput()
        {
            string input = m_pendingInput.ToString();
            m_pendingInput.Clear();
            return input;
        }

        public void RaiseCommandWillStart(string globalName) { Raise(CommandWillStart, globalName); }

        public void RaiseCommandEnded(string globalName) { Raise(CommandEnded, globalName); }

        private void Raise(CommandEventHandler handler, string globalName)
        {
            if (null != handler)
                handler(this, new CommandEventArgs(globalName));
        }
    }
    #endregion
}

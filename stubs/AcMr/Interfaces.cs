// Stand-in for AutoCAD's Action Recorder engine (AcMr): the interfaces, enums, delegates and
// event arguments that AcMrUi calls. Written from AcMrUi's callers; AutoCAD is the host and
// its AcMr module can't be had here.
using System;
using System.Collections.Generic;
using AcAp = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.MacroRecorder
{
    #region Nodes
    /// <summary>
    /// A node of a recorded macro
    /// </summary>
    public interface INode
    {
        INode Parent { get; }
        IList<INode> Children { get; }
        /// <summary>The full name of the node's type</summary>
        string NodeId { get; }
        bool Visible { get; }
        /// <summary>Whether playback asks the user for this node's input</summary>
        bool PauseForUserInput { get; set; }
    }

    public interface IMacroBaseNode : INode
    {
        string Name { get; }
    }

    public interface IMacroNode : IMacroBaseNode
    {
        string MacroDescription { get; set; }
        bool RestoreViewAtInput { get; set; }
        bool RestoreViewAfterPlayback { get; set; }
        bool CheckInconsistency { get; set; }
    }

    public interface ICommandNode : INode
    {
        string CommandNameDisplay { get; }
    }

    public interface IUserMessageNode : INode
    {
        string Message { get; set; }
    }

    public interface IEditable
    {
        void SetValue(string value);
    }

    public interface IGetInputNode : INode
    {
        string Prompt { get; }
        ReturnStatus ReturnStatus { get; }
        InputModes InputMode { get; }
        string GetValueAsString(bool forDisplay);
    }

    public interface IGetPointNode : IGetInputNode
    {
        bool CanBeRelative { get; }
        bool Relative { get; set; }
    }

    public interface ISelectObjectsNode : IGetInputNode
    {
        bool UseInferredSelection { get; set; }
        bool UsePlaybackPickfirst { get; set; }
    }

    public interface IPickfirstNode : INode
    {
    }

    public interface IModalDialogNode : INode
    {
        string Title { get; }
        bool CanAutomated { get; }
    }

    public interface IPropertyInspectorNode : INode
    {
        string Categories { get; }
        string Name { get; }
        string ValueAsString { get; }
    }

    public interface IOPMObjectFilterNode : INode
    {
        string EntityName { get; }
    }

    public interface IToolPaletteItemNode : INode
    {
        string Name { get; }
    }

    public interface ILayoutEventNode : INode
    {
        string Name { get; }
        LayoutEventType EventType { get; }
    }

    public interface ISysvarNode : INode
    {
        string Name { get; }
        object Value { get; }
    }

    public enum ReturnStatus
    {
        kKeyword = -5005,
        kNoAlternatePrompt = -5006,
        kUnknown = -5007
    }

    public enum InputModes
    {
        kInputAngle,
        kInputDistance,
        kInputOrientation,
        kInputScaleFactor,
        kInputString,
        kInputKeyword,
        kInputInteger,
        kInputReal,
        kInputLastPoint,
        kInputPlotOffset
    }

    public enum LayoutEventType
    {
    }
    #endregion

    #region Recorder and services
    public interface IRecorder
    {
        bool IsRecording { get; }
        void StartRecording(IMacroNode macro);
        void StopRecording();
        /// <summary>The macro recorded, kept after the recording stopped</summary>
        INode RootNode { get; }
        /// <summary>Where the new actions go</summary>
        INode ActiveNode { get; }
        bool PauseNextRecordedNode { get; set; }
    }

    public interface IDocumentData
    {
        AcAp.Document Doc { get; }
        IRecorder MacroRecorder { get; }
    }

    public interface IRecorderServices
    {
        IDocumentData GetDocumentData();
        IMacroCollection Macros { get; }
        TaskDialogUtil TaskDialogUtilities { get; }
    }

    public interface IMacroManager
    {
    }

    public interface IMacroCollection
    {
        event MacroNameCollectionEventHandler MacroCollectionModified;
        event MacroMRUListEventHandler MacroMRUListModified;

        IMacroNode CreateNewMacro();
        bool SaveMacro(IMacroNode macro, SaveMacroFlag flag);
        void RemoveMacro(string name, bool deleteFile);
        bool HasMacro(string name);
        MacroProxy GetProxy(IMacroNode macro);
        MacroProxy GetProxy(string name);
        IMacroNode GetMacro(string name, bool load);
        IEnumerable<string> MacroNames { get; }
        MacroNameStatus ValidateMacroName(string name);

        /// <summary>The most recently used macro names, the newest first</summary>
        IList<string> MRUList { get; }
        void AddToMRUList(string name);

        void FireMacroCollectionModified(object sender, MacroProxyModifiedEventArgs ea);
    }

    [Flags]
    public enum RecorderFlags
    {
        None = 0,
        Paused = 1,
        Disabled = 2
    }

    /// <summary>
    /// The flags of the recorder, as RecorderServices.RecorderFlags has them
    /// </summary>
    public static class RecorderFlag
    {
        public const RecorderFlags IsRecorderDisabled = RecorderFlags.Disabled;
    }

    public enum SaveMacroFlag
    {
        None = 0,
        Replace,
        Overwrite,
        Rename,
        Final
    }

    public enum MacroNameStatus
    {
        Valid = 0,
        Empty,
        InvalidCharacter,
        InvalidNameChar = InvalidCharacter,
        FileNameDisallowed,
        Invalid = FileNameDisallowed,
        FileNameOSReserved,
        ExistsOnDisk,
        NameAlreadyExists = ExistsOnDisk,
        MacroExistNotInMru,
        FileReadOnly,
        ConflictWithCommandName,
        MacroInPlayback,
        InPlayback = MacroInPlayback,
        MacroInRecording,
        NameInUse = MacroInRecording
    }
    #endregion

    #region Events
    public delegate void CurrentDocumentChangedEventHandler(object services, DocumentEventArgs ea);
    public delegate void NodeModifiedEventHandler(object senderNode, NodeModifiedEventArgs ea);
    public delegate void RecorderStateChangedEventHandler(object senderRecorder, EventArgs ea);
    public delegate void RecorderFlagsChangedEventHandler(object services, EventArgs ea);
    public delegate void MacroNameCollectionEventHandler(object macroMgr, MacroProxyModifiedEventArgs ea);
    public delegate void MacroMRUListEventHandler(object macroMgr, MacroMRUListEventArgs ea);

    public class DocumentEventArgs : EventArgs
    {
        public enum EventId
        {
            DocumentAdded,
            DocumentActivated,
            DocumentDeactivated,
            DocumentRemoved
        }

        public readonly IDocumentData docData;
        private EventId m_id;

        public DocumentEventArgs(IDocumentData data, EventId id)
        {
            docData = data;
            m_id = id;
        }

        public EventId Id { get { return m_id; } }
    }

    public class NodeModifiedEventArgs : EventArgs
    {
        public enum EventId
        {
            NodeAdded,
            NodeRemoved
        }

        private INode m_node;
        private EventId m_id;

        public NodeModifiedEventArgs(INode node, EventId id)
        {
            m_node = node;
            m_id = id;
        }

        public INode Node { get { return m_node; } }
        public EventId Id { get { return m_id; } }
    }

    public class MacroProxyModifiedEventArgs : EventArgs
    {
        public enum EventId
        {
            Added,
            MacroAdded = Added,
            Removed,
            MacroDeleted = Removed,
            RemoveMacro = Removed,
            Renamed,
            MacroNameChanged = Renamed,
            Refresh,
            MacroCollectionCleared = Refresh,
            Modified
        }

        private MacroProxy m_proxy;
        private EventId m_id;
        private string m_originalName;

        public MacroProxyModifiedEventArgs(MacroProxy proxy, EventId id)
            : this(proxy, id, null)
        {
        }

        public MacroProxyModifiedEventArgs(MacroProxy proxy, EventId id, string originalMacroName)
        {
            m_proxy = proxy;
            m_id = id;
            m_originalName = originalMacroName;
        }

        public MacroProxy Proxy { get { return m_proxy; } }
        public EventId Id { get { return m_id; } }
        /// <summary>The name before a rename</summary>
        public string OriginalMacroName { get { return m_originalName; } }
    }

    public class MacroMRUListEventArgs : EventArgs
    {
        public enum EventId
        {
            Added,
            Touched,
            Removed
        }

        private string m_name;
        private EventId m_id;

        public MacroMRUListEventArgs(string macroName, EventId id)
        {
            m_name = macroName;
            m_id = id;
        }

        public string MacroName { get { return m_name; } }
        public EventId Id { get { return m_id; } }
    }
    #endregion
}

using System;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// The mode of the recorder in a document
    /// </summary>
    public enum RecordingMode
    {
        Idle,
        Recording,
        Playback,
        /// <summary>
        /// Stopped has the same value as Idle, so the two compare equal and a switch cannot list
        /// both as case labels.
        /// </summary>
        Stopped = Idle
    }

    /// <summary>
    /// The changes of the ui state that UiServices.StateChanged tells
    /// </summary>
    public enum StateChangeEvent
    {
        Reset,
        Switch,
        SelectedNodeChanged,
        ComboBoxSelectionChanged,
        UserInputButtonChanged
    }

    public delegate void UiStateChangeEventHandler(object sender, UiStateChangeEventArgs ea);

    /// <summary>
    /// The arguments of UiServices.StateChanged
    /// </summary>
    public class UiStateChangeEventArgs : EventArgs
    {
        private StateChangeEvent m_id;
        private UIDisplayState m_newState;
        private UIDisplayState m_oldState;
        private IUiNode m_node;
        /// <summary>
        /// No constructor sets this; it stays null unless a sender assigns it through the MoreInfo
        /// setter.
        /// </summary>
        private object m_moreInfo;

        /// <summary>
        /// Node is null for events raised through this overload.
        /// </summary>
        public UiStateChangeEventArgs(StateChangeEvent id, UIDisplayState newState, UIDisplayState oldState)
            : this(id, newState, oldState, null)
        {
        }

        public UiStateChangeEventArgs(StateChangeEvent id, UIDisplayState newState, UIDisplayState oldState, IUiNode node)
        {
            m_id = id;
            m_newState = newState;
            m_oldState = oldState;
            m_node = node;
        }

        public StateChangeEvent Id { get { return m_id; } }
        public UIDisplayState NewState { get { return m_newState; } }
        public UIDisplayState OldState { get { return m_oldState; } }

        /// <summary>
        /// The node selected, with SelectedNodeChanged
        /// </summary>
        public IUiNode Node { get { return m_node; } }

        /// <summary>
        /// What else the event carries: the macro name, with ComboBoxSelectionChanged
        /// </summary>
        public object MoreInfo
        {
            get { return m_moreInfo; }
            set { m_moreInfo = value; }
        }
    }
}

/*
 * Keeps the macro recorder's UI state for one AutoCAD document. When constructed, it reads the
 * unit system variables once and stores them as strings. It also holds the playback and record
 * display states and the dialog-expanded flag. Mode and Macro are not stored; each access asks
 * RecorderServices for this document's recorder. Mode checks recording first, then whether a
 * playback display state is set. DisplayState then returns the stored state for that mode, or
 * UiServices' idle state. Playback mode therefore lasts until PlayDisplayState is set back to
 * NullState.
 */
using System;
using Autodesk.AutoCAD.MacroRecorder;
using AcAp = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// The unit system variables of a document, as strings
    /// </summary>
    public class UnitVars
    {
        /// <summary>
        /// UIDocData fills each field once, in its constructor, with the ToString of the system
        /// variable of the same name. Nothing in UIDocData refreshes them afterwards.
        /// </summary>
        public string AngBase;
        public string LUnits;
        public string LuPrec;
        public string AUnits;
        public string AuPrec;
        public string AngDir;
        public string UnitMode;
    }

    /// <summary>
    /// The ui data of one document
    /// </summary>
    public class UIDocData
    {
        private AcAp.Document m_doc;
        /// <summary>
        /// NullState means no playback. Mode reports Playback for any other value, so whoever sets
        /// this must restore NullState when playback ends, or the document stays in Playback.
        /// </summary>
        private UIDisplayState m_playDisplayState = UIDisplayState.NullState;
        /// <summary>
        /// DisplayState reads this only while the recorder is recording; in other modes its value
        /// is ignored.
        /// </summary>
        private UIDisplayState m_recordDisplayState = UIDisplayState.NullState;
        private UnitVars m_unitVars = new UnitVars();
        private bool m_isDialogExpanded = false;

        public UIDocData(AcAp.Document doc)
        {
            m_doc = doc;
            m_unitVars.AngBase = GetSysvar("ANGBASE");
            m_unitVars.LUnits = GetSysvar("LUNITS");
            m_unitVars.LuPrec = GetSysvar("LUPREC");
            m_unitVars.AUnits = GetSysvar("AUNITS");
            m_unitVars.AuPrec = GetSysvar("AUPREC");
            m_unitVars.AngDir = GetSysvar("ANGDIR");
            m_unitVars.UnitMode = GetSysvar("UNITMODE");
        }

        private static string GetSysvar(string name)
        {
            // Any value type is kept as its ToString; for example, an integer LUNITS of 2 is
            // stored as "2".
            return AcAp.Application.GetSystemVariable(name).ToString();
        }

        private IRecorder Recorder
        {
            get
            {
                // No recorder is cached: each access asks RecorderServices for this document's
                // data. A missing entry gives a null recorder, which Mode and Macro both check
                // for.
                IDocumentData docData = RecorderServices.Instance().GetDocumentData(m_doc);
                if (null == docData)
                    return null;
                return docData.MacroRecorder;
            }
        }

        /// <summary>
        /// Recording while the document's recorder records, Playback while a macro
        /// plays back, else Idle
        /// </summary>
        public RecordingMode Mode
        {
            get
            {
                // Recording takes precedence: if the recorder is recording while a play display
                // state is set, Mode still reports Recording.
                IRecorder recorder = Recorder;
                if (null != recorder && recorder.IsRecording)
                    return RecordingMode.Recording;
                if (UIDisplayState.NullState != m_playDisplayState)
                    return RecordingMode.Playback;
                return RecordingMode.Idle;
            }
        }

        /// <summary>
        /// The display state of the current mode
        /// </summary>
        public UIDisplayState DisplayState
        {
            get
            {
                switch (Mode)
                {
                    case RecordingMode.Recording:
                        return m_recordDisplayState;
                    case RecordingMode.Playback:
                        return m_playDisplayState;
                    default:
                        // Idle keeps no state in this object; the idle display state comes from
                        // UiServices.
                        return UiServices.Instance().CurrentIdleDisplayState;
                }
            }
        }

        public UIDisplayState PlayDisplayState
        {
            get { return m_playDisplayState; }
            set { m_playDisplayState = value; }
        }

        public UIDisplayState RecordDisplayState
        {
            get { return m_recordDisplayState; }
            set { m_recordDisplayState = value; }
        }

        /// <summary>
        /// The macro being recorded
        /// </summary>
        public IMacroNode Macro
        {
            get
            {
                IRecorder recorder = Recorder;
                // Gives null once recording stops, even if the recorder still holds a root node. A
                // root that is not an IMacroNode also gives null, through the as cast.
                if (null == recorder || !recorder.IsRecording)
                    return null;
                return recorder.RootNode as IMacroNode;
            }
        }

        public UnitVars UnitVars
        {
            // Returns the stored instance itself, so a caller that changes its fields changes this
            // document's saved unit values.
            get { return m_unitVars; }
        }

        /// <summary>
        /// Whether the options of the Action Macro dialog are shown
        /// </summary>
        public bool IsDialogExpanded
        {
            get { return m_isDialogExpanded; }
            set { m_isDialogExpanded = value; }
        }
    }
}

/*
 * Holds the Action Recorder ui's fixed text and its two cursor images. The strings fall into three
 * groups: command-line prompts and messages, ribbon captions, and labels for nodes in the action
 * tree. Strings containing {0} or {1} are format patterns that callers fill through string.Format.
 * Strings opening with "\n" begin a fresh line when written after earlier command-line output.
 */
using System.Drawing;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// The localizable strings and the cursor bitmaps of the Action Recorder ui
    /// </summary>
    internal static class LocalResources
    {
        #region command line
        internal const string ACTRECORD_DISABLED = "The Action Recorder is disabled.";
        internal const string ACTRECORD_NOTPERMITTED = "** An action macro is already being recorded **";
        internal const string ACTRECORD_NOTPERMITTED_PLAYBACK = "** An action macro can't be recorded during playback **";
        /// <summary>
        /// Format pattern with one slot, {0}, which callers fill before writing the message.
        /// </summary>
        internal const string COMMAND_NOTPERMITTED = "** {0} is only allowed while an action macro is being recorded **";
        internal const string ACTSTOP_SPECIFYNAME = "\nEnter action macro name";
        internal const string ACTSTOP_OPTION = "\nEnter an option [Description/Setting/Exit] <Exit>: ";
        internal const string ACTSTOP_OPTION_DESCRIPTION = "\nEnter a description: ";
        /// <summary>
        /// The three Setting prompts are asked one after another and ask only for Yes or No.
        /// </summary>
        internal const string ACTSTOP_SETTING_S1 = "\nRestore the view at user input? [Yes/No]: ";
        internal const string ACTSTOP_SETTING_S2 = "\nRestore the view after playback? [Yes/No]: ";
        internal const string ACTSTOP_SETTING_S3 = "\nCheck for inconsistencies at playback? [Yes/No]: ";
        /// <summary>
        /// Both "in use" messages take the clashing macro name as {0}.
        /// </summary>
        internal const string ACTMACRO_INPLAYBACK = "The action macro {0} is being played back. Enter another name.";
        internal const string ACTMACRO_INRECORDING = "The action macro {0} is being recorded. Enter another name.";
        internal const string ACTMESSAGE_INVALIDNAME = "\nInvalid action macro name.";
        internal const string ACTUSERMESSAGE_INSERTMESSAGEOPT = "\nEnter a message to display during playback: ";
        internal const string ACTUSERINPUT_INVALID_SUBPROMPT = "** ACTUSERINPUT must be entered transparently, at a prompt **";
        internal const string ACTUSERINPUT_PAUSEATPLAYBACK = "The next input will pause for user input at playback.";
        #endregion

        #region ribbon
        internal const string RIBBONBUTTON_DISPLAYNAME_RECORD = "Record";
        internal const string RIBBONBUTTON_DISPLAYNAME_STOP = "Stop";
        internal const string RIBBONBUTTON_DISPLAYNAME_PLAY = "Play";
        internal const string TOOL_COMBOBOX_CONTENT = "Available Action Macros";
        #endregion

        #region action tree
        internal const string IPE_NODE_LABEL = "In-place Text Edit";
        internal const string VIEWPORTCHANGE_NODE_LABEL = "Viewport Change";
        internal const string UCS_NODE_LABEL = "UCS Change";
        internal const string TOOL_PALETTE_NODE_LABEL = "Tool Palette Item";
        /// <summary>
        /// Two slots, {0} and {1}, so callers must pass two arguments or string.Format throws a
        /// FormatException.
        /// </summary>
        internal const string LAYOUT_EVENT_NODE_LABEL = "Layout {0}: {1}";
        /// <summary>
        /// Example: string.Format(SYSVAR_NODE_LABEL, "LUPREC", 4) gives "LUPREC = 4".
        /// </summary>
        internal const string SYSVAR_NODE_LABEL = "{0} = {1}";
        internal const string VIEW_NODE_LABEL = "View Changes";
        internal const string SELECT_OBJECTS_NODE_LABEL = "Select Objects";
        internal const string PROPERTY_PALETTE_NODE_LABEL = "Properties Palette";
        internal const string USER_MESSAGE_NODE_LABEL = "User Message";
        internal const string VALUE_FOR = "Value for:";
        #endregion

        #region cursors
        /// <summary>
        /// The supplemental cursor while recording (a blank placeholder)
        /// </summary>
        internal static Bitmap RecordingCursorIcon
        {
            // Each read builds a new, empty 32 by 32 Bitmap rather than a shared one, so the
            // caller owns it and should dispose it.
            get { return new Bitmap(32, 32); }
        }

        /// <summary>
        /// The supplemental cursor while playing back (a blank placeholder)
        /// </summary>
        internal static Bitmap PlayingbackCursorIcon
        {
            // Like RecordingCursorIcon, every get returns a separate, empty bitmap.
            get { return new Bitmap(32, 32); }
        }
        #endregion
    }
}

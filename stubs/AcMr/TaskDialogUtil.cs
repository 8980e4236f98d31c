// Stand-in for AutoCAD's Action Recorder engine (AcMr): its task dialogs, as command-line
// messages and Yes/No prompts through the current Editor, its helpers and its messages.
// Written from AcMrUi's callers; AutoCAD is the host and its AcMr module can't be had here.
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcAp = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.MacroRecorder
{
    #region Task dialogs
    /// <summary>
    /// The task dialogs of the Action Recorder. AutoCAD shows a dialog where bShowDialog is
    /// true; the stand-in writes to the command line either way. An owner is the calling window.
    /// </summary>
    public class TaskDialogUtil
    {
        public enum NameAlreadyExistsChoice
        {
            Choose = 0,
            Replace = 1001,
            DifferentName = 1002
        }

        public enum InsertUserInputRequestChoice
        {
            Yes = 1001,
            No = 1002
        }

        public void UnableToAccessDefaultFolder(bool bShowDialog)
        {
            Write(string.Format(LocalResources.TASK_UNABLE_TO_ACCESS_FOLDER,
                AcAp.Application.GetSystemVariable("ACTRECPATH")));
        }

        public void InvalidName(bool bShowDialog, object owner, MacroNameStatus status)
        {
            Write(MacroNameStatus.FileNameOSReserved == status ?
                LocalResources.TASK_NAME_OSRESERVED : LocalResources.TASK_INVALID_NAME);
        }

        /// <summary>Asks whether to replace the macro of that name: Yes replaces</summary>
        public NameAlreadyExistsChoice NameAlreadyExists(bool bShowDialog, object owner, string name)
        {
            string question = string.Format(LocalResources.TASK_NAME_EXISTS,
                string.IsNullOrEmpty(name) ? "" : ": " + name);
            return AskYesNo(question, false) ?
                NameAlreadyExistsChoice.Replace : NameAlreadyExistsChoice.DifferentName;
        }

        public void ConflictWithCommandName(bool bShowDialog, object owner)
        {
            Write(LocalResources.TASK_COMMAND_NAME);
        }

        public void Error(bool bShowDialog, string message)
        {
            Write(message);
        }

        public void Error(bool bShowDialog, object owner, string message)
        {
            Write(message);
        }

        public void FileNameAlreadyExists(bool bShowDialog, object owner, string fileName, string fullName)
        {
            Write(string.Format(LocalResources.TASK_FILE_NAME_EXISTS, fileName, fullName));
        }

        /// <summary>Asks whether to request user input at playback: Yes by default</summary>
        public InsertUserInputRequestChoice InsertUserInputRequest(bool bShowDialog)
        {
            return AskYesNo(LocalResources.TASK_INSERT_USER_INPUT, true) ?
                InsertUserInputRequestChoice.Yes : InsertUserInputRequestChoice.No;
        }

        public void ValueTypeMismatch(bool bShowDialog)
        {
            Write(LocalResources.TASK_VALUE_TYPE_MISMATCH);
        }

        private static void Write(string message)
        {
            AcAp.Document doc = AcAp.Application.DocumentManager.MdiActiveDocument;
            if (null != doc)
                doc.Editor.WriteMessage("\n" + message);
        }

        /// <summary>Yes or No at the command line; a cancel is No</summary>
        private static bool AskYesNo(string question, bool bDefaultYes)
        {
            AcAp.Document doc = AcAp.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return bDefaultYes;
            string def = bDefaultYes ? "Yes" : "No";
            PromptKeywordOptions options = new PromptKeywordOptions("");
            options.SetMessageAndKeywords("\n" + question + " [Yes/No] <" + def + ">: ", "Yes No");
            options.Keywords.Default = def;
            PromptResult result = doc.Editor.GetKeywords(options);
            return PromptStatus.OK == result.Status && "Yes" == result.StringResult;
        }
    }
    #endregion

    #region Util
    public static class Util
    {
        /// <summary>
        /// Hands a string to the drawing's command line; a Ctrl+C (char 3) stops the playback running
        /// </summary>
        public static ErrorStatus SendStringToExecuteHelper(AcAp.Document doc, string command,
            bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (null == doc)
                return ErrorStatus.InvalidInput;
            if ("\x03" == command && RecorderServices.Instance().StopPlayback())
                return ErrorStatus.OK;
            doc.SendStringToExecute(command, activate, wrapUpInactiveDoc, echoCommand);
            return ErrorStatus.OK;
        }
    }
    #endregion

    #region Messages
    /// <summary>
    /// The messages of the Action Recorder
    /// </summary>
    public static class LocalResources
    {
        public const string ERROR_FILE_READONLY =
            "The file {0} is read-only. Enter a different name for the action macro.";
        public const string ERROR_FILE_OSRESERVED =
            "{0} is reserved by the operating system. Enter a different name for the action macro.";

        public const string TASK_UNABLE_TO_ACCESS_FOLDER =
            "Unable to access the action macro folder {0}. Check the ACTRECPATH system variable.";
        public const string TASK_INVALID_NAME =
            "Invalid action macro name. A name can contain only letters, digits, hyphens (-) and underscores (_).";
        public const string TASK_NAME_OSRESERVED =
            "The action macro name is reserved by the operating system. Enter a different name.";
        public const string TASK_NAME_EXISTS =
            "An action macro with the same name already exists{0}. Replace it?";
        public const string TASK_COMMAND_NAME =
            "The action macro name is the name of a command. Enter a different name.";
        public const string TASK_FILE_NAME_EXISTS =
            "The file {0} already exists ({1}). Enter a different name for the action macro.";
        public const string TASK_INSERT_USER_INPUT =
            "Request user input for the next action during playback?";
        public const string TASK_VALUE_TYPE_MISMATCH =
            "The value entered does not match the type of the action's value.";
        public const string PLAYBACK_ENTERVALUE = "Enter a value";
    }
    #endregion
}

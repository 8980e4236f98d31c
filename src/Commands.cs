/*
 * Defines the AutoCAD commands that drive action macro recording: starting a recording, stopping
 * and saving it, inserting a message or a user-input pause while recording, and toggling the
 * viewer window. Each recording command reads the active document's recorder through
 * RecorderServices. Every command except the start and viewer commands refuses with a localized
 * message unless that recorder is recording, so ACTRECORD has to run first. Starting creates a new
 * root macro node, which the stop commands read back from the recorder to name and save. A static
 * cursor utility and two cached bitmaps are shared by the start, stop and playback-cursor code to
 * overlay a recording or playback indicator on the cursor.
 */
using System;
using System.Text;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// Commands class
    /// </summary>
    public class Commands
    {
        #region the definitions for the command class
        /// <summary>
        /// The command group name
        /// </summary>
        private const string kGroupName = "ACMR";

        /// <summary>
        /// The id of the accepting button of the task dialogs
        /// </summary>
        private const int kYesButtonId = 1001;
        #endregion

        #region cursor Operation
        /// <summary>
        /// Both the recording and the playback overlays go through this one utility, so setting
        /// either bitmap replaces the other. The code passes null to remove whichever overlay is
        /// showing.
        /// </summary>
        private static Autodesk.AutoCAD.Internal.AcadCursorBitmapUtil m_cursorSetUtil = new Autodesk.AutoCAD.Internal.AcadCursorBitmapUtil();
        /// <summary>
        /// Loaded from LocalResources on the first successful ACTRECORD and reused by every later
        /// recording.
        /// </summary>
        private static System.Drawing.Bitmap m_recordingCursor = null;
        /// <summary>
        /// Loaded from LocalResources the first time the playback overlay is switched on, then
        /// reused.
        /// </summary>
        private static System.Drawing.Bitmap m_playingbackCursor = null;
        /// <summary>
        /// Becomes true after the playback overlay is applied and false only when it is switched
        /// off, so repeated "on" requests do nothing in between.
        /// </summary>
        private static bool m_bHasSetPlayingbackCursor = false;
        #endregion

        /// <summary>
        /// Switches the playback overlay on or off. Turning it off clears the utility's
        /// supplemental bitmap whichever overlay set it, the recording cursor included, because
        /// both share m_cursorSetUtil.
        /// </summary>
        public static void SetCursorBitmapWhilePlayingback(bool bSet)
        {
            if (bSet)
            {
                // Without this guard, each "on" call would push the bitmap and offset to the
                // cursor again.
                if (m_bHasSetPlayingbackCursor)
                    return;
                m_bHasSetPlayingbackCursor = true;

                if (null == m_playingbackCursor)
                {
                    m_playingbackCursor = LocalResources.PlayingbackCursorIcon;
                }
                m_cursorSetUtil.SetSupplementalCursorBitmap(m_playingbackCursor);
                // The same offset as the recording overlay in ACTRECORD, so both indicators sit at
                // the same spot beside the cursor.
                m_cursorSetUtil.SetSupplementalCursorOffset(8, -29);
            }
            else
            {
                m_cursorSetUtil.SetSupplementalCursorBitmap(null);
                // Resetting the flag lets the next "on" call apply the overlay again.
                m_bHasSetPlayingbackCursor = false;
            }
        }

        #region ACTRECORD command

        /// <summary>
        /// NoActionRecording keeps the command out of the recorded macro. Unlike the other commands
        /// here, it is not Transparent, so it cannot be started while another command is active.
        /// </summary>
        [CommandMethod(kGroupName, "ACTRECORD", "ACTRECORD", CommandFlags.NoActionRecording)]
        public static void ACTRECORD()
        {
            // A disabled recorder ends the command at once, before the folder check, the cursor
            // change and the focus handling at the end.
            if (Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().RecorderFlags.HasFlag(Autodesk.AutoCAD.MacroRecorder.RecorderFlag.IsRecorderDisabled))
            {
                WriteMessage("\n" + LocalResources.ACTRECORD_DISABLED);
                return;
            }

            // Recordings need the folder named by the ACTRECPATH system variable. If the folder
            // does not exist, a task dialog is shown and nothing is started.
            string ACTRECPATH = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("ACTRECPATH").ToString();
            if (!Directory.Exists(ACTRECPATH))
            {
                Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().TaskDialogUtilities.UnableToAccessDefaultFolder(true);	
                return;
            }

            Autodesk.AutoCAD.MacroRecorder.IRecorderServices recSrv = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance();


#pragma warning disable 219

            Autodesk.AutoCAD.MacroRecorder.IDocumentData docData = 
                Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().GetDocumentData();
            Autodesk.AutoCAD.MacroRecorder.IRecorder macRec = docData.MacroRecorder;
            // Null UI document data returns silently, skipping even the cursor refresh and focus
            // change at the end of the method.
            UIDocData uiDocData = UiServices.Instance().GetDocData();
            if (null == uiDocData)
            {

                return;
            }
            // Only the Stopped mode starts a recording. Playback gets its own refusal message, and
            // any other mode (such as an ongoing recording) gets the general one.
            if (uiDocData.Mode == RecordingMode.Stopped)
            {
                if (null == m_recordingCursor)
                {
                    m_recordingCursor = LocalResources.RecordingCursorIcon;
                }
                m_cursorSetUtil.SetSupplementalCursorBitmap(m_recordingCursor);
                m_cursorSetUtil.SetSupplementalCursorOffset(8, -29);

                AcMrUiUtil.ShowRecorderPanel(RecordingMode.Recording);

                // The new root node is handed to the recorder. ACTSTOP and -ACTSTOP later read it
                // back through macRec.RootNode to save it.
                Autodesk.AutoCAD.MacroRecorder.IMacroNode rootNode = recSrv.Macros.CreateNewMacro();
                macRec.StartRecording(rootNode);
                
            }
            else if (RecordingMode.Playback == uiDocData.Mode)
            {
                WriteMessage("\n"+LocalResources.ACTRECORD_NOTPERMITTED_PLAYBACK);
            }
            else
            {
                WriteMessage("\n"+ LocalResources.ACTRECORD_NOTPERMITTED);
            }

            // This runs after all three mode branches, so the cursor is refreshed and focus goes
            // back to the main frame even when recording was refused.
            AcMrUiUtil.RefreshCursor();
            AcMrUiUtil.SetFocusToAcadMainFrame();
#pragma warning restore 219
        }
        #endregion

        #region ACTSTOP command

        /// <summary>
        /// The dialog-based stop. It is Transparent so it can end a recording while another command
        /// is still prompting.
        /// </summary>
        [CommandMethod(kGroupName, "ACTSTOP", "ACTSTOP", CommandFlags.Transparent | CommandFlags.NoActionRecording)]
        public static void ACTSTOP()
        {
            Autodesk.AutoCAD.MacroRecorder.IRecorderServices recSrv = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance();
            Autodesk.AutoCAD.MacroRecorder.IDocumentData docData = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().GetDocumentData();
            Autodesk.AutoCAD.MacroRecorder.IRecorder macRec = docData.MacroRecorder;
            if (false == macRec.IsRecording)
            {
                // The message uses the localized command name, so the user sees the name they
                // would type rather than the global one.
                string cmdName = Autodesk.AutoCAD.PreviousInput.CommandLineMonitorServices.Instance().GetLocalCommandName("ACTSTOP");
                WriteMessage("\n"+String.Format(LocalResources.COMMAND_NOTPERMITTED, cmdName));

                return;
            }

            // The recording overlay is removed before the recorder stops, so it is gone even if a
            // dialog follows.
            m_cursorSetUtil.SetSupplementalCursorBitmap(null);

            macRec.StopRecording();

            Autodesk.AutoCAD.MacroRecorder.IMacroNode saveNode = macRec.RootNode as Autodesk.AutoCAD.MacroRecorder.IMacroNode;

            // Short-circuit order matters: when prompt-for-name is on, SaveMacro is never called
            // and the dialog opens directly. Otherwise the dialog appears only if the default save
            // fails. Example: prompt off and save succeeds, so the command ends with the macro
            // under its current name.
            if (AcMrUiUtil.IsPromptForName() ||  !recSrv.Macros.SaveMacro(saveNode, Autodesk.AutoCAD.MacroRecorder.SaveMacroFlag.None))
            {
                ActionMacroDialog amDlg = new ActionMacroDialog(saveNode);
                ActionMacroDialogResult amRes = amDlg.ShowModalDialog();
                if (ActionMacroDialogResult.CancelMacro == amRes)
                {
                    // The proxy is fetched before removal so the event arguments can still carry
                    // it. Listeners are then told through FireMacroCollectionModified with the
                    // RemoveMacro event id.
                    Autodesk.AutoCAD.MacroRecorder.MacroProxy oldMp = recSrv.Macros.GetProxy(saveNode);
                    Autodesk.AutoCAD.MacroRecorder.MacroProxyModifiedEventArgs argTemp = new Autodesk.AutoCAD.MacroRecorder.MacroProxyModifiedEventArgs(oldMp, Autodesk.AutoCAD.MacroRecorder.MacroProxyModifiedEventArgs.EventId.RemoveMacro);
                    recSrv.Macros.RemoveMacro(oldMp.Name, true);
                    recSrv.Macros.FireMacroCollectionModified(recSrv.Macros, argTemp);
                }
            }
        }

        /// <summary>
        /// The command-line counterpart of ACTSTOP. It gets the name, description and playback
        /// settings through Editor prompts instead of a dialog.
        /// </summary>
        [CommandMethod(kGroupName, "-ACTSTOP", "-ACTSTOP", CommandFlags.Transparent | CommandFlags.NoActionRecording)]
        public static void DASHACTSTOP()
        {
            Autodesk.AutoCAD.MacroRecorder.IRecorderServices recSrv = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance();
            Autodesk.AutoCAD.MacroRecorder.IDocumentData docData = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().GetDocumentData();
            Autodesk.AutoCAD.MacroRecorder.IRecorder macRec = docData.MacroRecorder;
            if (false == macRec.IsRecording)
            {
                string cmdName = Autodesk.AutoCAD.PreviousInput.CommandLineMonitorServices.Instance().GetLocalCommandName("-ACTSTOP");
                WriteMessage("\n"+String.Format(LocalResources.COMMAND_NOTPERMITTED, cmdName));

                return;
            }

            m_cursorSetUtil.SetSupplementalCursorBitmap(null);
            macRec.StopRecording();

            Autodesk.AutoCAD.MacroRecorder.IMacroNode saveNode = macRec.RootNode as Autodesk.AutoCAD.MacroRecorder.IMacroNode;

            Autodesk.AutoCAD.MacroRecorder.MacroProxy mp = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().Macros.GetProxy(saveNode);
            // Without a proxy for the recorded node there is nothing to rename, so the command
            // returns without saving.
            if (!Autodesk.AutoCAD.Internal.DebugUtil.Verify(null != mp))
                return;

            // Same save-or-prompt rule as ACTSTOP: the prompts are skipped only when
            // prompt-for-name is off and the default save succeeds.
            if (!AcMrUiUtil.IsPromptForName() && recSrv.Macros.SaveMacro(saveNode, Autodesk.AutoCAD.MacroRecorder.SaveMacroFlag.None))
                return;

            // Stays None unless the user agrees to overwrite an existing macro. It is then passed
            // to SaveMacro.
            Autodesk.AutoCAD.MacroRecorder.SaveMacroFlag decision = Autodesk.AutoCAD.MacroRecorder.SaveMacroFlag.None;
            bool bDone = false;
            Autodesk.AutoCAD.MacroRecorder.MacroProxy existentProxy = null;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // Captured once, so every prompt in the loops offers the recording's original name as
            // the default, even after a rejected entry.
            string defName = mp.Name;

            // The outer loop repeats until SaveMacro succeeds. The inner loop repeats until a
            // typed name is accepted.
            while (false == bDone)
            {
                bool bNameSet = false;
                string newName = mp.Name;
                while (false == bNameSet)
                {
                    PromptStringOptions pPrompt = new PromptStringOptions(LocalResources.ACTSTOP_SPECIFYNAME);
                    pPrompt.DefaultValue = defName;
                    PromptResult rRes = editor.GetString(pPrompt);
                    // Any non-OK status, cancel included, discards the recording with the same
                    // removal and notification the dialog's cancel uses.
                    if (PromptStatus.OK != rRes.Status)
                    {
                        Autodesk.AutoCAD.MacroRecorder.MacroProxyModifiedEventArgs argTemp = new Autodesk.AutoCAD.MacroRecorder.MacroProxyModifiedEventArgs(mp, Autodesk.AutoCAD.MacroRecorder.MacroProxyModifiedEventArgs.EventId.RemoveMacro);
                        recSrv.Macros.RemoveMacro(mp.Name, true);
                        recSrv.Macros.FireMacroCollectionModified(recSrv.Macros, argTemp);
                        return;
                    }
                    newName = rRes.StringResult;

                    // Looked up by the typed name before validation. The NameAlreadyExists,
                    // NameInUse and InPlayback branches use it, and so does the replace step after
                    // the loop.
                    existentProxy = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().Macros.GetProxy(rRes.StringResult);
                    Autodesk.AutoCAD.MacroRecorder.MacroNameStatus nRes = recSrv.Macros.ValidateMacroName(rRes.StringResult);
                    switch (nRes)
                    {
                        case Autodesk.AutoCAD.MacroRecorder.MacroNameStatus.MacroExistNotInMru:
                            bNameSet = true; // the same name is ok
                            break;
                        case Autodesk.AutoCAD.MacroRecorder.MacroNameStatus.Valid:
                            bNameSet = true;
                            break;
                        // The dialog reports the problem and bNameSet stays false, so the name
                        // prompt repeats.
                        case Autodesk.AutoCAD.MacroRecorder.MacroNameStatus.Invalid:
                        case Autodesk.AutoCAD.MacroRecorder.MacroNameStatus.InvalidNameChar:
                            {
                                Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().TaskDialogUtilities.InvalidName(false, null, nRes);
                            }
                            break;
                        case Autodesk.AutoCAD.MacroRecorder.MacroNameStatus.NameAlreadyExists:
                            {
                                // Reference comparison: typing the recording's own current name
                                // counts as no conflict and is accepted without a dialog.
                                if (existentProxy == mp)
                                {
                                    bNameSet = true;
                                    break;
                                }
                                Autodesk.AutoCAD.MacroRecorder.TaskDialogUtil.NameAlreadyExistsChoice userChoice =
                                    Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().TaskDialogUtilities.NameAlreadyExists(false, null, null);
                                // All four conditions must hold for a replace: the choice is not
                                // Choose, it equals kYesButtonId, the macro really exists, and it
                                // is not read-only. Example: the user answers yes for a read-only
                                // macro, so nothing is set and the name prompt repeats.
                                if ( Autodesk.AutoCAD.MacroRecorder.TaskDialogUtil.NameAlreadyExistsChoice.Choose != userChoice
                                    && kYesButtonId == (int)userChoice
                                    && Autodesk.AutoCAD.Internal.DebugUtil.Verify(recSrv.Macros.HasMacro(rRes.StringResult))
                                    && !existentProxy.ReadOnly)
                                {
                                    // user choose to replace the existent one
                                    decision = Autodesk.AutoCAD.MacroRecorder.SaveMacroFlag.Replace;
                                    bNameSet = true;
                                }
                            }
                            break;
                        case Autodesk.AutoCAD.MacroRecorder.MacroNameStatus.ConflictWithCommandName:
                            {
                                // Names that clash with a command are rejected and the prompt
                                // repeats.
                                Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().TaskDialogUtilities.ConflictWithCommandName(false,null);
                            }
                            break;
                        case Autodesk.AutoCAD.MacroRecorder.MacroNameStatus.NameInUse:
                            {
                                // A name used by a recording in progress is refused with an error
                                // dialog, and the prompt repeats.
                                if (Autodesk.AutoCAD.Internal.DebugUtil.Verify(null != existentProxy))
                                {
                                    Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().TaskDialogUtilities.Error(false,
                                            string.Format(LocalResources.ACTMACRO_INRECORDING, rRes.StringResult));
                                }
                            }
                            break;
                        case Autodesk.AutoCAD.MacroRecorder.MacroNameStatus.InPlayback:
                            // Case-insensitive, so "Macro1" typed for a macro currently named
                            // "MACRO1" is accepted. Any other macro in playback is refused with an
                            // error.
                            if (0 == string.Compare(mp.Name, rRes.StringResult, true))
                            {
                                bNameSet = true;
                                break;
                            }
                            if (Autodesk.AutoCAD.Internal.DebugUtil.Verify(null != existentProxy))
                            {
                                Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().TaskDialogUtilities.Error(false,
                                        string.Format(LocalResources.ACTMACRO_INPLAYBACK, rRes.StringResult));
                            }
                            break;
                        default:
                            // For an unrecognized status, the macro is saved with default flags
                            // and a message is written. bNameSet stays false, so the user is
                            // prompted again.
                            recSrv.Macros.SaveMacro(saveNode, Autodesk.AutoCAD.MacroRecorder.SaveMacroFlag.None); // save the defalut in the failure situation
                            Autodesk.AutoCAD.Internal.DebugUtil.Assert(false, "New MacroNameStatus added?");
                            WriteMessage(LocalResources.ACTMESSAGE_INVALIDNAME + "\n");
                            break;
                    }
                }

                // Removal happens only for a confirmed replace of a different proxy. Typing the
                // macro's own name never removes anything.
                if (null != existentProxy && existentProxy != mp
                    && Autodesk.AutoCAD.MacroRecorder.SaveMacroFlag.Replace == decision)
                {
                    // remove the exist that has the same name when replacing
                    if (existentProxy.ReadOnly)
                        return;
                    recSrv.Macros.RemoveMacro(existentProxy.Name, false);
                }

                // The proxy is renamed before saving. If SaveMacro fails, the outer loop prompts
                // for a name again.
                mp.Name = newName;
                if (!recSrv.Macros.SaveMacro(mp.Macro, decision))
                {
                    Autodesk.AutoCAD.Internal.DebugUtil.Assert(!mp.ReadOnly);
                    continue;
                }

                bDone = true;
            }

            // the macro save done
            Autodesk.AutoCAD.MacroRecorder.IMacroNode macroNode = mp.Macro;
            // After naming, the user can edit the description and playback settings until choosing
            // Exit or cancelling.
            string result = "";

            do
            {
                // PromptForKeywords returns "Cancel" on cancel and "Exit" for other non-OK
                // statuses, and both end the loop.
                result = PromptForKeywords(LocalResources.ACTSTOP_OPTION, "Description Setting Exit", "Exit");
                switch (result)
                {
                    case "Description":
                        {
                            PromptStringOptions pPrompt = new PromptStringOptions(LocalResources.ACTSTOP_OPTION_DESCRIPTION);
                            pPrompt.AllowSpaces = true;
                            PromptResult rRes = editor.GetString(pPrompt);
                            if (PromptStatus.OK != rRes.Status)
                            {
                                // In a do-while, continue jumps to the condition. result is still
                                // "Description", so the options are offered again with the
                                // description unchanged.
                                continue;
                            }
                            macroNode.MacroDescription = rRes.StringResult;
                        }
                        break;
                    case "Setting":
                        {
                            // Three chained yes/no prompts, each defaulting to the current value.
                            // Cancelling at any step skips the rest but keeps earlier answers.
                            // Example: Yes to the first, then cancel, sets RestoreViewAtInput
                            // only.
                            YesNoCancelResult bRes = PromptForYesNo(LocalResources.ACTSTOP_SETTING_S1,
                                macroNode.RestoreViewAtInput ? YesNoCancelResult.Yes : YesNoCancelResult.No);
                            if (YesNoCancelResult.Cancel != bRes)
                            {
                                macroNode.RestoreViewAtInput = (YesNoCancelResult.Yes == bRes);
                                bRes = PromptForYesNo(LocalResources.ACTSTOP_SETTING_S2,
                                    macroNode.RestoreViewAfterPlayback ? YesNoCancelResult.Yes : YesNoCancelResult.No);
                                if (YesNoCancelResult.Cancel != bRes)
                                {
                                    macroNode.RestoreViewAfterPlayback = (YesNoCancelResult.Yes == bRes);
                                    bRes = PromptForYesNo(LocalResources.ACTSTOP_SETTING_S3,
                                        macroNode.CheckInconsistency ? YesNoCancelResult.Yes : YesNoCancelResult.No);
                                    if (YesNoCancelResult.Cancel != bRes)
                                    {
                                        macroNode.CheckInconsistency = (YesNoCancelResult.Yes == bRes);
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            while (("Exit" != result) && ("Cancel" != result));

            // The description and settings were changed after the macro was saved. This Final save
            // records them before the macro goes into the MRU list and its display state is
            // updated.
            recSrv.Macros.SaveMacro(macroNode, Autodesk.AutoCAD.MacroRecorder.SaveMacroFlag.Final);

            recSrv.Macros.AddToMRUList(mp.Name);
            UiServices.Instance().SetDisplayState(macroNode);

        }
        #endregion

        #region ACTUSERMESSAGE command


        /// <summary>
        /// The dialog-based message insert. The modal window is parented to the main AutoCAD
        /// window, and its text becomes a message node only when the window reports valid content.
        /// </summary>
        [CommandMethod(kGroupName, "ACTUSERMESSAGE", "ACTUSERMESSAGE", CommandFlags.Transparent | CommandFlags.NoActionRecording)]
        public static void ACTUSERMESSAGE()
        {
            Autodesk.AutoCAD.MacroRecorder.IRecorderServices recSrv = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance();
            Autodesk.AutoCAD.MacroRecorder.IDocumentData docData = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().GetDocumentData();
            Autodesk.AutoCAD.MacroRecorder.IRecorder macRec = docData.MacroRecorder;
            if (true == macRec.IsRecording)
            {
                MessageWindow messageBox = new MessageWindow();

                IntPtr hwnd = Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle;
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(hwnd, messageBox, true);
                
                if (messageBox.IsValidContent)
                {
                    AcMrUiUtil.AddMessageNode(messageBox.contentText.Text, null);
                }
            }
            else
            {
                string cmdName = Autodesk.AutoCAD.PreviousInput.CommandLineMonitorServices.Instance().GetLocalCommandName("ACTUSERMESSAGE");
                WriteMessage("\n"+String.Format(LocalResources.COMMAND_NOTPERMITTED, cmdName));
            }
        }

        /// <summary>
        /// The command-line message insert. It accepts text with spaces.
        /// </summary>
        [CommandMethod(kGroupName, "-ACTUSERMESSAGE", "-ACTUSERMESSAGE", CommandFlags.Transparent | CommandFlags.NoActionRecording)]
        public static void DASHACTUSERMESSAGE()
        {
            Autodesk.AutoCAD.MacroRecorder.IRecorderServices recSrv = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance();
            Autodesk.AutoCAD.MacroRecorder.IDocumentData docData = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().GetDocumentData();
            Autodesk.AutoCAD.MacroRecorder.IRecorder macRec = docData.MacroRecorder;
            if (true == macRec.IsRecording)
            {
                Editor editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                PromptStringOptions pPrompt = new PromptStringOptions(LocalResources.ACTUSERMESSAGE_INSERTMESSAGEOPT);
                pPrompt.AllowSpaces = true;
                PromptResult rRes = editor.GetString(pPrompt);
                // Only OK with non-empty text adds a node. Cancel, empty input and every other
                // status leave the macro unchanged.
                switch (rRes.Status)
                {
                    case PromptStatus.Cancel:
                        return;
                    case PromptStatus.OK:
                        if (string.IsNullOrEmpty(rRes.StringResult))
                        {
                            return;
                        }
                        AcMrUiUtil.AddMessageNode(rRes.StringResult, null);
                        break;
                    default:
                        return;
                }
            }
            else
            {
                string cmdName = Autodesk.AutoCAD.PreviousInput.CommandLineMonitorServices.Instance().GetLocalCommandName("-ACTUSERMESSAGE");
                WriteMessage("\n"+String.Format(LocalResources.COMMAND_NOTPERMITTED, cmdName));
            }
        }

        #endregion

        #region ACTUSERINPUT command


        /// <summary>
        /// Marks the next recorded step to pause for user input during playback, after the user
        /// confirms.
        /// </summary>
        [CommandMethod(kGroupName, "ACTUSERINPUT", "ACTUSERINPUT", CommandFlags.Transparent | CommandFlags.NoActionRecording)]
        public static void ACTUSERINPUT()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Returns silently when no document is active, before any message could be written.
            if (null == doc)
                return;
            Autodesk.AutoCAD.MacroRecorder.IDocumentData docData = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().GetDocumentData();
            Autodesk.AutoCAD.MacroRecorder.IRecorder macRec = docData.MacroRecorder;
            if (false == macRec.IsRecording)
            {
                string cmdName = Autodesk.AutoCAD.PreviousInput.CommandLineMonitorServices.Instance().GetLocalCommandName("ACTUSERINPUT");
                WriteMessage("\n"+String.Format(LocalResources.COMMAND_NOTPERMITTED, cmdName));
                return;
            }
            // A pause already pending makes a second request a no-op, without showing the dialog
            // again.
            if (macRec.PauseNextRecordedNode)
            {
                // if there is already a pause status, return.
                return;
            }
            Autodesk.AutoCAD.PreviousInput.CommandLineMonitorServices monSrv = Autodesk.AutoCAD.PreviousInput.CommandLineMonitorServices.Instance();
            // The pause is recorded only when IsCurrentCommandTransparent returns true. Otherwise
            // the user is told why.
            if (false == monSrv.IsCurrentCommandTransparent())
            {
                // not allow to record the pause in such situation
                WriteMessage("\n"+LocalResources.ACTUSERINPUT_INVALID_SUBPROMPT);
                return;
            }

            Autodesk.AutoCAD.PreviousInput.CommandLineMonitor cmdLineMon = monSrv.GetCommandLineMonitor(doc);
            // A missing command-line monitor for the document stops the command before the pause
            // flag is touched.
            if (!Autodesk.AutoCAD.Internal.DebugUtil.Verify(null != cmdLineMon))
            {
                return;
            }

            // The flag and state event fire before the dialog, so the UI shows the pending pause
            // while the user decides. Any answer other than yes clears the flag and fires the
            // event again.
            macRec.PauseNextRecordedNode = true;
            UiServices.Instance().FireStateChanged(StateChangeEvent.UserInputButtonChanged);

            Autodesk.AutoCAD.MacroRecorder.TaskDialogUtil.InsertUserInputRequestChoice bRes = Autodesk.AutoCAD.MacroRecorder.RecorderServices.Instance().TaskDialogUtilities.InsertUserInputRequest(true);

            if (kYesButtonId == (int)bRes)
            {
                WriteMessage("\n"+LocalResources.ACTUSERINPUT_PAUSEATPLAYBACK);
            }
            else
            {
                 macRec.PauseNextRecordedNode = false; // undo the action
                 UiServices.Instance().FireStateChanged(StateChangeEvent.UserInputButtonChanged);
            }
        }

        #endregion

        #region helper functions
        /// <summary>
        /// Asks a Yes/No keyword question. def must be Yes or No, since Cancel throws. Returns the
        /// chosen keyword on OK and Cancel on cancel. Any other status or unmatched result falls
        /// back to def.
        /// </summary>
        private static YesNoCancelResult PromptForYesNo(string question, YesNoCancelResult def)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
            {
                // Thrown before any prompt, so callers never see a partial answer when no document
                // is open.
                throw new System.InvalidOperationException("No Document");
            }

            Editor editor = doc.Editor;
            PromptKeywordOptions pKeys = new PromptKeywordOptions("");
            // The question is passed as the message, and "Yes No" is the keyword list whose
            // entries are matched below.
            pKeys.SetMessageAndKeywords(question,"Yes No");
            if (YesNoCancelResult.No == def)
            {
                pKeys.Keywords.Default = "No";
            }
            else if (YesNoCancelResult.Yes == def)
            {
                pKeys.Keywords.Default = "Yes";
            }
            else
            {
                throw new System.InvalidOperationException("Invalid Parameter");
            }

            PromptResult pRes = editor.GetKeywords(pKeys);
            if (PromptStatus.OK == pRes.Status)
            {
                if(0 == pRes.StringResult.CompareTo("Yes"))
                {
                    return YesNoCancelResult.Yes;
                }
                else if(0 == pRes.StringResult.CompareTo("No"))
                {
                    return YesNoCancelResult.No;
                }
            }
            else if (PromptStatus.Cancel == pRes.Status)
                return YesNoCancelResult.Cancel;

            return def;
        }

        /// <summary>
        /// Prompts with a space-separated keyword list. Any exception while setting the keywords,
        /// the default or prompting is replaced by InvalidOperationException.
        /// </summary>
        private static string PromptForKeywords(string question, string keywords, string defKeyword)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
            {
                throw new System.InvalidOperationException("No Document");
            }

            Editor editor = doc.Editor;
            PromptKeywordOptions pKeys = new PromptKeywordOptions("");
            PromptResult pRes;
            try
            {
                pKeys.SetMessageAndKeywords(question, keywords);
                pKeys.Keywords.Default = defKeyword;
                pRes = editor.GetKeywords(pKeys);
            }
            catch
            {
                throw new System.InvalidOperationException("Invalid keywords Parameter");
            }

            if (PromptStatus.OK == pRes.Status)
            {
                return pRes.StringResult;
                
            }
            else if (PromptStatus.Cancel == pRes.Status)
                return "Cancel";

            // Statuses other than OK and Cancel yield the default keyword, so they behave as if
            // the default was chosen.
            return defKeyword;
        }

        /// <summary>
        /// Forwards to the active editor's WriteMessage with items as format arguments. The message
        /// is dropped silently when no document is active. Callers here pass already-built strings
        /// and no items.
        /// </summary>
        private static void WriteMessage(string message, params object[] items)
        {
            if (null == Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument)
                return;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            editor.WriteMessage(message, items);
        }
        #endregion

        /// <summary>
        /// Toggle whether Action Viewer opened
        /// </summary>
        [CommandMethod(kGroupName, "ACTVIEWER", "ACTVIEWER", CommandFlags.Transparent | CommandFlags.NoActionRecording)]
        public static void ACTVIEWER()
        {
            // Delegates entirely to the singleton window. The command is Transparent, so the
            // viewer can be toggled while another command is running.
            RecorderModalessWindow.Instance().ToggleWindow();
        }
    }
}

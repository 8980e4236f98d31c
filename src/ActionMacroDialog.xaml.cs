/*
 * Modal dialog that names a recorded macro and edits its description and playback options. The
 * constructor fills the fields from the macro and its proxy, and OnNameChanged keeps the file name
 * and the OK button in step with the name box. OnOK checks the typed name with ValidateMacroName
 * and, by status, either reports the problem and refocuses the name box or hands over to
 * SaveAndClose. SaveAndClose writes the fields back, saves with the Rename or Overwrite flag as
 * chosen, updates the MRU list and closes. ShowModalDialog runs the dialog over the main window
 * and returns m_optResult.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Forms;

using acad = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    public partial class ActionMacroDialog : Window
    {
        private Autodesk.AutoCAD.MacroRecorder.IMacroNode m_macro;
        /// <summary>
        /// Stays CancelMacro unless OnOK reaches a save; OnCancel and Escape set it back to cancel.
        /// </summary>
        private ActionMacroDialogResult m_optResult = ActionMacroDialogResult.CancelMacro;
        private HelpProvider m_helpProvider;
        /// <summary>
        /// When true, a name change is saved with the Rename flag, and a name already used on disk
        /// by another macro is refused instead of offering to overwrite it.
        /// </summary>
        private bool m_bForProperties = false;

        /// <summary>
        /// Maximum number of lines the description may keep.
        /// </summary>
        private const int m_limitedLineCount = 10;

        public ActionMacroDialog(Autodesk.AutoCAD.MacroRecorder.IMacroNode macro)
        {
            InitializeComponent();
            m_macro = macro;

            // The proxy's PathName is split into the folder and file name shown.
            MacroProxy mpMacro = RecorderServices.Instance().Macros.GetProxy(m_macro);
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(mpMacro.PathName);
            m_tbFilePath.Text = fileInfo.DirectoryName;
            m_tbFileName.Text = fileInfo.Name;

            m_tbName.Text = mpMacro.Name;
            m_tbDesc.Text = macro.MacroDescription;
            m_cbRestoreViewAtInput.IsChecked = macro.RestoreViewAtInput;
            m_cbRestoreViewAfterPlayback.IsChecked = macro.RestoreViewAfterPlayback;
            m_cbCheckInconsistency.IsChecked = macro.CheckInconsistency;
            m_helpProvider = new HelpProvider();
            m_helpProvider.HelpTopic = "ActionMacroDialog";
        }

        public ActionMacroDialog(Autodesk.AutoCAD.MacroRecorder.IMacroNode macro, bool bForProperties)
            : this(macro)
        {
            m_bForProperties = bForProperties;
        }

        private void FocusName()
        {
            m_tbName.Focus();
            m_tbName.SelectAll();
        }

        private void TrimContentText(int caretIndex)
        {
            int charIndex = m_tbDesc.GetCharacterIndexFromLineIndex(m_limitedLineCount);
            if (m_tbDesc.Text.Substring(charIndex - 2, 2) == "\r\n")
            {
                charIndex -= 2;
            }
            m_tbDesc.Text = m_tbDesc.Text.Substring(0, charIndex);
            m_tbDesc.CaretIndex = caretIndex;
        }

        #region EventHandler

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            FocusName();
        }

        private void OnNameChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(m_tbName.Text))
            {
                m_btOk.IsEnabled = false;
                m_tbFileName.Text = "";
            }
            else
            {
                m_btOk.IsEnabled = true;
                // The file name follows the macro name plus the macro file extension; an empty
                // name disables OK and clears the file name.
                m_tbFileName.Text = m_tbName.Text + MacroManager.MacroFileExt;
            }
        }

        public void OnDescriptionChanged(object sender, System.Windows.Controls.TextChangedEventArgs args)
        {
            // Setting Text in TrimContentText raises this handler again, and the line count check
            // decides whether more is cut.
            if (m_tbDesc.Text != "" && m_tbDesc.LineCount > m_limitedLineCount)
            {
                TrimContentText(m_tbDesc.CaretIndex);
            }
        }

        private void OnOK(object sender, EventArgs e)
        {
            IRecorderServices ras = RecorderServices.Instance();
            SaveMacroFlag flags = SaveMacroFlag.None;
            // newProxy is the macro being edited; oldProxy is whatever macro already has the typed
            // name, and may be null or the same proxy.
            MacroProxy newProxy = ras.Macros.GetProxy(m_macro);
            if (!DebugUtil.Verify(newProxy != null))
                return;

            MacroProxy oldProxy = ras.Macros.GetProxy(m_tbName.Text);
            MacroNameStatus status = newProxy.ValidateMacroName(m_tbName.Text);

            // Only in properties mode is a name change saved as a rename.
            if (m_bForProperties == true)
            {
                flags = SaveMacroFlag.Rename;
            }

            switch (status)
            {
                case MacroNameStatus.Valid:
                    SaveAndClose(ras, newProxy, oldProxy, flags);
                    return;

                case MacroNameStatus.Empty:
                    DebugUtil.Assert(false, "Macro Name can not be empty!");
                    FocusName(); 
                    return;

                case MacroNameStatus.InvalidCharacter:
                case MacroNameStatus.FileNameDisallowed:
                    // name contains illegal character
                    ras.TaskDialogUtilities.InvalidName(true, this, status);
                    FocusName(); 
                    return;

                case MacroNameStatus.ExistsOnDisk:
                    {
                        // Check if it is itself
                        if (oldProxy == newProxy)
                        {
                            m_optResult = ActionMacroDialogResult.RecordMacro;
                            SaveAndClose(ras, newProxy, oldProxy, flags);
                            return;
                        }

                        if (m_bForProperties == true)
                        {
                            // rename case

                            FileInfo fi = new FileInfo(null != oldProxy ? oldProxy.PathName : MacroManager.GetDefaultSavePath(m_tbName.Text));
                            ras.TaskDialogUtilities.FileNameAlreadyExists(true, this, fi.Name, fi.FullName);
                            FocusName();
                            return;
                        }
                        else
                        {
                            // save case

                            if (TaskDialogUtil.NameAlreadyExistsChoice.DifferentName == ras.TaskDialogUtilities.NameAlreadyExists(true, this, m_tbName.Text))
                            {
                                FocusName();
                                return;
                            }

                            // check if the file to overwrite is read-only
                            if (oldProxy != null)
                            {
                                FileInfo file = new FileInfo(MacroManager.GetDefaultSavePath(m_tbName.Text));
                                if (file.Exists && file.IsReadOnly)
                                {
                                    ras.TaskDialogUtilities.Error(
                                        true, this,
                                        string.Format(Autodesk.AutoCAD.MacroRecorder.LocalResources.ERROR_FILE_READONLY, 
                                            m_tbFileName.Text));
                                    FocusName();
                                    return;
                                }
                            }

                            // Overwrite makes SaveAndClose remove the other macro before saving.
                            flags = SaveMacroFlag.Overwrite;
                            SaveAndClose(ras, newProxy, oldProxy, flags);
                            return;
                        }
                    }

                case MacroNameStatus.ConflictWithCommandName:
                    ras.TaskDialogUtilities.ConflictWithCommandName(true, this);
                    FocusName();
                    return;

                case MacroNameStatus.MacroInPlayback:
                    if (DebugUtil.Verify(oldProxy != null))
                    {
                        ras.TaskDialogUtilities.Error(
                            true, 
                            this, 
                            string.Format(LocalResources.ACTMACRO_INPLAYBACK, m_tbName.Text));
                    }
                    FocusName();
                    return;

                case MacroNameStatus.MacroInRecording:
                    // Keeping the name of the macro being recorded, compared case-insensitively,
                    // is allowed and saves it.
                    if (string.Compare(m_macro.Name, m_tbName.Text, true) == 0)
                    {
                        // user may press ESC key to cancel the stop recording operation
                        m_optResult = ActionMacroDialogResult.RecordMacro;
                        SaveAndClose(ras, newProxy, oldProxy, flags);
                        return;
                    }

                    if (DebugUtil.Verify(oldProxy != null))
                    {
                        ras.TaskDialogUtilities.Error(
                            true,
                            this,
                            string.Format(LocalResources.ACTMACRO_INRECORDING,
                                m_tbName.Text));
                    }
                    FocusName();
                    return;

                case MacroNameStatus.FileNameOSReserved:
                    ras.TaskDialogUtilities.Error(
                        true, 
                        this,
                        string.Format(Autodesk.AutoCAD.MacroRecorder.LocalResources.ERROR_FILE_OSRESERVED, 
                            m_tbFileName.Text));
                    FocusName();
                    return;

                case MacroNameStatus.FileReadOnly:
                    ras.TaskDialogUtilities.Error(
                        true,
                        this,
                        string.Format(Autodesk.AutoCAD.MacroRecorder.LocalResources.ERROR_FILE_READONLY,
                          m_tbFileName.Text));
                    FocusName();
                    return;
            }

            // Reached only for a status that no case handles; the dialog stays open.
            DebugUtil.Assert(false, "New MacroNameStatus added?");
            FocusName();
            return;
        }

        /// <summary>
        /// Order matters: another macro being overwritten is removed before this proxy takes its
        /// name, then the fields are copied to the macro and it is saved. A failed save keeps the
        /// dialog open for a new name, unless the proxy is read-only, in which case it goes on as
        /// on success. On success the result becomes RecordMacro, the name goes to the MRU list and
        /// the display state switches to this macro before closing.
        /// </summary>
        private void SaveAndClose(IRecorderServices ras, MacroProxy newProxy, MacroProxy oldProxy, SaveMacroFlag flags)
        {
            // the macro being overwritten is removed first
            if (oldProxy != null && oldProxy != newProxy && flags == SaveMacroFlag.Overwrite)
            {
                ras.Macros.RemoveMacro(oldProxy.Name, false);
            }

            newProxy.Name = m_tbName.Text;
            m_macro.MacroDescription = m_tbDesc.Text;
            m_macro.RestoreViewAtInput = m_cbRestoreViewAtInput.IsChecked.Value;
            m_macro.RestoreViewAfterPlayback = m_cbRestoreViewAfterPlayback.IsChecked.Value;
            m_macro.CheckInconsistency = m_cbCheckInconsistency.IsChecked.Value;

            if (!ras.Macros.SaveMacro(m_macro, flags) && !newProxy.ReadOnly)
            {
                FocusName();
                return;
            }

            m_optResult = ActionMacroDialogResult.RecordMacro;
            ras.Macros.AddToMRUList(newProxy.Name);
            UiServices.Instance().SetDisplayState(m_macro);
            Close();
        }

        private void OnCancel(object sender, EventArgs e)
        {
            m_optResult = ActionMacroDialogResult.CancelMacro;
            Close();
        }
        #endregion

        #region methods

        /// <summary>
        /// F1 opens the help topic set in the constructor; Escape closes with CancelMacro, the same
        /// as OnCancel.
        /// </summary>
        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs args)
        {
            if (Key.F1 == args.Key)
            {
                args.Handled = true;
                m_helpProvider.InvokeHelp();
            }

            if (Key.Escape == args.Key)
            {
                args.Handled = true;
                m_optResult = ActionMacroDialogResult.CancelMacro;
                this.Close();
            }
        }

        private void OnHelp(object sender, System.EventArgs e)
        {
            m_helpProvider.InvokeHelp();
        }
        #endregion

        #region Public Method

        /// <summary>
        /// The expander state is restored from the document's UI data before the modal call and
        /// saved back after it; without document data the dialog is not shown and CancelMacro is
        /// returned.
        /// </summary>
        public ActionMacroDialogResult ShowModalDialog()
        {
            UIDocData docData = UiServices.Instance().GetDocData();
            if (!DebugUtil.Verify(docData != null))
                return ActionMacroDialogResult.CancelMacro;
            m_expander.IsExpanded = docData.IsDialogExpanded;

            IntPtr hwndAcadMainWin = acad.MainWindow.Handle;
            // ShowModalWindow blocks until the dialog closes, so m_optResult then holds what OnOK
            // or a cancel set.
            acad.ShowModalWindow(hwndAcadMainWin, this, false);

            docData.IsDialogExpanded = m_expander.IsExpanded;

            return m_optResult;
        }

        #endregion
    }
}

/*
 * Ribbon button that starts recording when the document is idle and stops recording or playback
 * otherwise. The mode-change handler swaps its icon, text and tooltip between record and stop. A
 * second subscription, to RecorderServices flag changes, disables the button whenever the Paused
 * flag is set. A click picks the command to send from the document's current mode.
 */
using System;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    class RecorderButtonItem : MrRibbonButton
    {
        public RecorderButtonItem()
        {
            this.Image = Module.Resources["recordIcon"] as ImageSource;
            this.LargeImage = Module.Resources["recordLargeIcon"] as ImageSource;
            this.Click += new RoutedEventHandler(RecorderButton_Click);
            this.Text = LocalResources.RIBBONBUTTON_DISPLAYNAME_RECORD;
            this.ToolTip = AcMrUiUtil.GetToolTip("createToolTip");
        }

        /// <summary>
        /// The base constructor calls this override too, so the flags subscription is made whenever
        /// IsAcMrLoaded is true at construction. Each further call adds another pair of handlers
        /// through +=.
        /// </summary>
        public override void SetupEventListener()
        {
            base.SetupEventListener();
            RecorderServices.Instance().RecorderFlagsChanged += new RecorderFlagsChangedEventHandler(RecorderButtonItem_RecorderFlagsChanged);
        }

        void RecorderButtonItem_RecorderFlagsChanged(object services, EventArgs ea)
        {
            // Enabled exactly when the Paused bit is clear in the recorder flags.
            this.IsEnabled = (RecorderServices.Instance().RecorderFlags & RecorderFlags.Paused) == 0;
        }

        protected override void m_uiServices_StateChanged(object sender, UiStateChangeEventArgs ea)
        {
            if (ea.Id == StateChangeEvent.SelectedNodeChanged ||
                ea.Id == StateChangeEvent.ComboBoxSelectionChanged ||
                ea.Id == StateChangeEvent.UserInputButtonChanged)
                return;

            RecordingMode CM = RecordingMode.Idle;
            UIDocData doc = UiServices.Instance().GetDocData();
            if (null != doc)
                CM = doc.Mode;
            // Skips the visual refresh when the mode has not changed since the last applied one.
            // m_mode is set only after the switch.
            if (m_mode == CM)
                return;
            switch (CM)
            {
                case RecordingMode.Idle:
                    this.Image = Module.Resources["recordIcon"] as ImageSource;
                    this.LargeImage = Module.Resources["recordLargeIcon"] as ImageSource;
                    this.Text = LocalResources.RIBBONBUTTON_DISPLAYNAME_RECORD;
                    this.ToolTip = AcMrUiUtil.GetToolTip("createToolTip");
                    break;
                // Playback and Recording show the same stop visuals; only Idle shows the record
                // visuals.
                case RecordingMode.Playback:
                    this.Image = Module.Resources["stopIcon"] as ImageSource;
                    this.LargeImage = Module.Resources["stopLargeIcon"] as ImageSource;
                    this.Text = LocalResources.RIBBONBUTTON_DISPLAYNAME_STOP;
                    this.ToolTip = AcMrUiUtil.GetToolTip("stopToolTip");
                    break;
                case RecordingMode.Recording:
                    this.Image = Module.Resources["stopIcon"] as ImageSource;
                    this.LargeImage = Module.Resources["stopLargeIcon"] as ImageSource;
                    this.Text = LocalResources.RIBBONBUTTON_DISPLAYNAME_STOP;
                    this.ToolTip = AcMrUiUtil.GetToolTip("stopToolTip");
                    break;
            }
            m_mode = CM;
        }

        //monitors click for record button(Ribbon).
        internal void RecorderButton_Click(Object sender, EventArgs e)
        {
            UIDocData doc = UiServices.Instance().GetDocData();
            if (null == doc)
                return;
            RecordingMode CM = doc.Mode;
            if (CM == RecordingMode.Idle)
            {
                Document activeDoc = AcAp.DocumentManager.MdiActiveDocument;
                if (null != activeDoc)
                {
                    // The underscore prefix requests the command by its non-localized name.
                    RibbonItemCmdHelper.RibbonItemSendStringToExecute(activeDoc, "_ACTRECORD\n", true, false, true);
                }
            }
            else if (CM == RecordingMode.Recording)
            {
                Document activeDoc = AcAp.DocumentManager.MdiActiveDocument;
                if (null != activeDoc)
                {
                    // The leading apostrophe runs ACTSTOP as a transparent command, so it can run
                    // while the recording is in progress.
                    RibbonItemCmdHelper.RibbonItemSendStringToExecute(activeDoc, "'_ACTSTOP\n", true, false, true);
                }
            }
            else if (CM == RecordingMode.Playback)
            {
                Document activeDoc = AcAp.DocumentManager.MdiActiveDocument;
                if (null != activeDoc)
                {
                    // In playback the button reads Stop, and the click sends the Ctrl+C character
                    // (code 3) instead of a command name, through a different helper whose last
                    // flag is false.
                    MacroRecorder.Util.SendStringToExecuteHelper(activeDoc, ((char)3).ToString(),true, false, false);
                }
            }
            // Repeats the Paused-flag rule from the flags handler right after the click.
            this.IsEnabled = ((RecorderServices.Instance().RecorderFlags & RecorderFlags.Paused) == 0);
        }
    }
}

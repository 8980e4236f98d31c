/*
 * Ribbon button that plays back one macro by sending its name to the command line. The name starts
 * as the most recent entry from the MRU list and is replaced whenever a ComboBoxSelectionChanged
 * event carries a new string. Enablement follows two conditions: a non-empty name, and a document
 * that is not in playback.
 */
using System;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using DM = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    class PlaybackButtonItem : MrRibbonButton
    {
        string m_macroname;
        public PlaybackButtonItem()
        {
            this.Image = Module.Resources["playBackIcon"] as ImageSource;
            this.LargeImage = Module.Resources["playBackLargeIcon"] as ImageSource;
            this.Click += new System.Windows.RoutedEventHandler(PlaybackButton_Click);
            this.Text = LocalResources.RIBBONBUTTON_DISPLAYNAME_PLAY;
            this.ToolTip = AcMrUiUtil.GetToolTip("playbackToolTip");
            // If there is no MRU entry, IsEnabled is left at whatever the ribbon default is.
            m_macroname = AcMrUiUtil.FindLatestActionInMRU();
            if (null != m_macroname)
                this.IsEnabled = true;
        }

        protected override void m_uiServices_StateChanged(object sender, UiStateChangeEventArgs ea)
        {
            if (ea.Id == StateChangeEvent.SelectedNodeChanged ||
            ea.Id == StateChangeEvent.UserInputButtonChanged)
                return;

            // MoreInfo that is not a string becomes null here, which disables the button on the
            // next line.
            if (ea.Id == StateChangeEvent.ComboBoxSelectionChanged)
                m_macroname = ea.MoreInfo as string;
            this.IsEnabled = !(String.IsNullOrEmpty(m_macroname));

            // A null document keeps the mode at Idle, so the Idle case below also covers the
            // no-document case.
            RecordingMode CM = RecordingMode.Idle;
            UIDocData doc = UiServices.Instance().GetDocData();
            if (null != doc)
                CM = doc.Mode;

            switch (CM)
            {
                case RecordingMode.Idle:
                    // Keeps the button enabled only if the name check passed and a document
                    // exists; for example, a name with no document gives true AND false, so the
                    // button is disabled.
                    this.IsEnabled &= !(null == doc);
                    break;
                case RecordingMode.Playback:
                    this.IsEnabled = false;
                    break;
                case RecordingMode.Recording:
                    // In recording mode, the result of the name check stands unchanged.
                    this.IsEnabled = this.IsEnabled;
                    break;
            }
        }

        //monitors click for playback button(Ribbon).
        internal void PlaybackButton_Click(Object sender, EventArgs e)
        {
            UIDocData doc = UiServices.Instance().GetDocData();
            if (null == doc)
                return;
            // Verify returns the condition, so a click during playback stops here.
            if (!DebugUtil.Verify(doc.Mode != RecordingMode.Playback))
                return;
            if (String.IsNullOrEmpty(m_macroname))
                return;

            Document activeDoc = AcAp.DocumentManager.MdiActiveDocument;
            if (null != activeDoc)
            {
                if (RibbonServices.RibbonPaletteSet != null)
                    RibbonServices.RibbonPaletteSet.KeepFocus = false;
                // The macro name is typed as a command and followed by a newline, so that
                // "MyMacro" is sent as "MyMacro\n".
                RibbonItemCmdHelper.RibbonItemSendStringToExecute(activeDoc, m_macroname + "\n", true, false, true);
            }
        }
    }
}

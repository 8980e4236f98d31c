/*
 * Ribbon button that opens the recorder's preference window. It listens for state changes and
 * enables itself only while the document is idle, or while there is no document at all. It ignores
 * selection, combo-box and user-input events.
 */
using System;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    class PreferenceButtonItem : MrRibbonButton
    {
        public PreferenceButtonItem()
        {
            this.Image = Module.Resources["preferenceIcon"] as ImageSource;
            this.LargeImage = Module.Resources["preferenceLargeIcon"] as ImageSource;
            this.Click += new System.Windows.RoutedEventHandler(PreferenceButton_Click);
            this.ToolTip = AcMrUiUtil.GetToolTip("preferenceToolTip");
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
            // m_mode caches the last mode that was applied, starting from the enum's default
            // value. A repeated mode therefore skips the update, and IsEnabled is only written
            // when the mode actually changes.
            if (m_mode == CM)
                return;
            m_mode = CM;
            if (CM == RecordingMode.Idle)
                this.IsEnabled = true;
            else
                this.IsEnabled = false;
        }

        //monitors click for preference button(Ribbon).
        internal void PreferenceButton_Click(Object sender, EventArgs e)
        {
            PreferenceWindow window = new PreferenceWindow();
            IntPtr hWnd = AcAp.MainWindow.Handle;
            // The window is shown modally, with AutoCAD's main window handle as its owner.
            AcAp.ShowModalWindow(hWnd, window, true);
        }
    }
}

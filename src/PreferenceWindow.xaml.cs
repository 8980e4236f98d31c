/*
 * Shows three bits of the ACTUI system variable as check boxes and writes them back. The
 * constructor reads ACTUI once to set each box. OK reads ACTUI again, clears the three bits, sets
 * those whose boxes are checked and stores the result, so bits outside these three are kept.
 */
using System;
using System.Windows;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// The preferences of the Action Recorder: the bits of ACTUI
    /// </summary>
    public partial class PreferenceWindow : Window
    {
        public PreferenceWindow()
        {
            InitializeComponent();
            int actui = Convert.ToInt32(AcAp.GetSystemVariable("ACTUI"));
            m_cbExpandOnPlayback.IsChecked = HasBit(actui, AcMrUiUtil.Preference.ExpandOnPlayback);
            m_cbExpandOnRecording.IsChecked = HasBit(actui, AcMrUiUtil.Preference.ExpandOnRecording);
            m_cbPromptForName.IsChecked = HasBit(actui, AcMrUiUtil.Preference.PromptForName);
        }

        private static bool HasBit(int actui, AcMrUiUtil.Preference bit)
        {
            return 0 != (actui & (int)bit);
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            int actui = Convert.ToInt32(AcAp.GetSystemVariable("ACTUI"));
            // Clearing all three first means an unchecked box turns its bit off.
            actui &= ~(int)(AcMrUiUtil.Preference.ExpandOnPlayback
                | AcMrUiUtil.Preference.ExpandOnRecording | AcMrUiUtil.Preference.PromptForName);
            // IsChecked is nullable; comparing with true counts an undetermined box as unchecked.
            if (true == m_cbExpandOnPlayback.IsChecked)
                actui |= (int)AcMrUiUtil.Preference.ExpandOnPlayback;
            if (true == m_cbExpandOnRecording.IsChecked)
                actui |= (int)AcMrUiUtil.Preference.ExpandOnRecording;
            if (true == m_cbPromptForName.IsChecked)
                actui |= (int)AcMrUiUtil.Preference.PromptForName;
            AcAp.SetSystemVariable("ACTUI", (short)actui);
            Close();
        }
    }
}

using System;
using System.Windows;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// Asks for a message (or a value) in a multi-line text box
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Stays false unless OK is pressed with some text, so closing the window any other way
        /// reads as no message.
        /// </summary>
        private bool m_validContent = false;

        public MessageWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True when the window was closed with OK and a message was typed
        /// </summary>
        public bool IsValidContent
        {
            get { return m_validContent; }
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Text of only spaces or line breaks counts as empty.
            m_validContent = 0 != contentText.Text.Trim().Length;
            Close();
        }
    }
}

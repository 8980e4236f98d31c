// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.PreviousInput), written from AcMrUi's
// callers and the host's: command names and the command line monitors of the drawings.
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.PreviousInput
{
    /// <summary>
    /// Watches a drawing's command line
    /// </summary>
    public class CommandLineMonitor
    {
        internal CommandLineMonitor() { }
    }

    public class CommandLineMonitorServices
    {
        private static CommandLineMonitorServices m_instance = new CommandLineMonitorServices();
        private bool m_currentCommandTransparent = false;

        private CommandLineMonitorServices() { }

        public static CommandLineMonitorServices Instance() { return m_instance; }

        /// <summary>
        /// Host: whether the command it runs now was started transparently
        /// </summary>
        public bool CurrentCommandTransparent
        {
            set { m_currentCommandTransparent = value; }
        }

        public bool IsCurrentCommandTransparent() { return m_currentCommandTransparent; }

        /// <summary>
        /// The local name of a command: here the global one
        /// </summary>
        public string GetLocalCommandName(string globalName) { return globalName; }

        /// <summary>
        /// The monitor of a drawing's command line, null for no drawing
        /// </summary>
        public CommandLineMonitor GetCommandLineMonitor(Document doc)
        {
            return (null == doc) ? null : new CommandLineMonitor();
        }
    }
}

// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Internal and Internal.Forms), written from
// AcMrUi's callers: the cursor badge, debug checks, CIP logging, the command table and help.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.Internal
{
    /// <summary>
    /// The bitmap shown beside AutoCAD's one cursor
    /// </summary>
    public class AcadCursorBitmapUtil
    {
        private static Bitmap m_bitmap = null;

        public static Bitmap SupplementalCursorBitmap { get { return m_bitmap; } }

        public void SetSupplementalCursorBitmap(Bitmap bitmap)
        {
            m_bitmap = bitmap;
        }

        /// <summary>
        /// Where the bitmap stands beside the cursor: not kept, nothing draws the cursor here
        /// </summary>
        public void SetSupplementalCursorOffset(int x, int y)
        {
        }
    }

    /// <summary>
    /// Debug checks: a failure is traced, the program goes on
    /// </summary>
    public static class DebugUtil
    {
        public static bool Verify(bool condition)
        {
            return Verify(condition, "Verify failed");
        }

        public static bool Verify(bool condition, string message)
        {
            if (!condition)
                Trace.WriteLine(message);
            return condition;
        }

        public static void Assert(bool condition)
        {
            Verify(condition, "Assert failed");
        }

        public static void Assert(bool condition, string message)
        {
            Verify(condition, message);
        }
    }

    /// <summary>
    /// Customer involvement program logging: not operational here
    /// </summary>
    public class CipUtils
    {
        private static CipUtils m_instance = new CipUtils();

        private CipUtils() { }

        public static CipUtils Instance() { return m_instance; }

        public bool IsOperational() { return false; }

        public void LogRibbonItemCommandExecute(string command, string tab, string panel, bool b, int mode) { }
    }

    /// <summary>
    /// The command table
    /// </summary>
    public static class Utils
    {
        private static HashSet<string> m_commands = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void AddCommand(string globalName)
        {
            m_commands.Add(globalName);
        }

        public static bool IsCommandDefined(string globalName)
        {
            return m_commands.Contains(globalName);
        }
    }
}

namespace Autodesk.AutoCAD.Internal.Forms
{
    public class HelpProvider
    {
        public string HelpTopic { get; set; }

        /// <summary>
        /// Shows the help topic: here it is written to the command line
        /// </summary>
        public void InvokeHelp()
        {
            Editor.Output.WriteLine(HelpTopic);
        }
    }
}

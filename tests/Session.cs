using System;
using System.IO;
using AcMrHost;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.MacroRecorderUi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AcMrUi.Tests
{
    /// <summary>
    /// Runs command scripts through the example host, one host for the process.
    /// </summary>
    internal static class Session
    {
        /// <summary>
        /// One host serves the whole process. Its recorder and ui services are process-wide, which
        /// is why parallel test runs are turned off for the assembly.
        /// </summary>
        private static readonly Host s_host;
        private static readonly string s_folders = Path.Combine(Path.GetTempPath(), "acmrui-tests");

        static Session()
        {
            // Folders left by an earlier run are deleted once, before the host loads.
            if (Directory.Exists(s_folders))
                Directory.Delete(s_folders, true);
            s_host = new Host();
            // Read by reflection before any call here to UiServices.Instance(), so it shows
            // whether loading alone set the field. If the field is renamed, GetField gives null
            // and the static constructor throws, which fails every test.
            UiStartedAtLoad = null != typeof(UiServices).GetField("m_uiServices",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Whether loading the plug-in, AcMr loaded first, started its ui services
        /// </summary>
        internal static readonly bool UiStartedAtLoad;

        /// <summary>
        /// Runs the lines as typed at the command line; returns what was written.
        /// </summary>
        internal static string Run(params string[] lines)
        {
            StringWriter output = new StringWriter();
            // Lines are joined with "\n" and the last one is ended too. An empty string in the
            // array becomes an empty line, which answers a prompt with nothing.
            s_host.Run(new StringReader(string.Join("\n", lines) + "\n"), output);
            return output.ToString();
        }

        /// <summary>
        /// A new drawing, not recording, the default ACTUI and an empty ACTRECPATH folder of its own.
        /// </summary>
        internal static string Reset()
        {
            // A recording left on by a failed test is cancelled, not saved, so it adds no macro.
            if (Recorder.IsRecording)
                Run("-ACTSTOP", "*Cancel*");
            // A test may leave Disabled set, which would make every later ACTRECORD refuse.
            RecorderServices.Instance().RecorderFlags = RecorderFlags.None;
            // A fresh folder per reset keeps earlier tests' macros out of sight. "N" gives 32 hex
            // digits with no hyphens.
            string folder = Path.Combine(s_folders, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Run("NEW", "SETVAR ACTUI 6", "SETVAR ACTRECPATH " + folder);
            return folder;
        }

        internal static IRecorder Recorder
        {
            // The recorder of the active drawing's data, so it changes after NEW or a switch of
            // drawing.
            get { return RecorderServices.Instance().GetDocumentData().MacroRecorder; }
        }

        internal static IMacroCollection Macros
        {
            get { return RecorderServices.Instance().Macros; }
        }

        internal static UIDocData DocData
        {
            get { return UiServices.Instance().GetDocData(); }
        }

        /// <summary>
        /// The label of the macro the ui displays, or null
        /// </summary>
        internal static string DisplayedMacro
        {
            get
            {
                UIDisplayState state = UiServices.Instance().GetCurrentDisplayState();
                return null == state.UiMacroNode ? null : state.UiMacroNode.Label;
            }
        }

        /// <summary>
        /// Records the host commands and saves them under the name at the command line.
        /// </summary>
        internal static string Record(string name, params string[] commands)
        {
            // For example, Record("MyMacro", "LINE") gives ACTRECORD, LINE, -ACTSTOP, MyMacro,
            // Exit: the commands plus 4 lines. Exit closes the options prompt that follows the
            // name under ACTUI 6.
            string[] lines = new string[commands.Length + 4];
            lines[0] = "ACTRECORD";
            commands.CopyTo(lines, 1);
            lines[commands.Length + 1] = "-ACTSTOP";
            lines[commands.Length + 2] = name;
            lines[commands.Length + 3] = "Exit";
            return Run(lines);
        }
    }
}

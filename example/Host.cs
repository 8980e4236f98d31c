// The host's part: a console standing where AutoCAD's command line is. It loads AcMr and the
// plug-in as AutoCAD loads them, and runs typed commands as the README describes its command line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.PreviousInput;
using Autodesk.AutoCAD.Runtime;

namespace AcMrHost
{
    /// <summary>
    /// The console AutoCAD command line
    /// </summary>
    public class Host
    {
        #region start-up
        private static readonly object m_lock = new object();
        private static readonly char[] kPendingTrimChars = { ' ', '\t', '\r', (char)3 };

        /// <summary>
        /// The plug-in's commands by their global names, in any case
        /// </summary>
        private static Dictionary<string, MethodInfo> m_commands = null;

        private TextWriter m_output = null;

        /// <summary>
        /// Starts AutoCAD: a drawing, the ACTRECPATH folder, then AcMr and the plug-in (once per process)
        /// </summary>
        public Host()
        {
            lock (m_lock)
            {
                if (0 == Application.DocumentManager.Count)
                    Application.DocumentManager.Add();
                Directory.CreateDirectory(Application.GetSystemVariable("ACTRECPATH").ToString());
                if (null == m_commands)
                    LoadModules();
            }
        }

        private static void LoadModules()
        {
            // AcMr first, as AutoCAD loads its own modules
            Assembly.Load("AcMr");
            RecorderServices.Instance();
            foreach (string name in new string[] { "SETVAR", "NEW", "CLOSE", "QUIT" })
                Autodesk.AutoCAD.Internal.Utils.AddCommand(name);

            Assembly plugIn = Assembly.Load("AcMrUi");
            Type[] types;
            try
            {
                types = plugIn.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types; // the types that load here
            }

            Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            List<IExtensionApplication> applications = new List<IExtensionApplication>();
            foreach (Type type in types)
            {
                if (null == type)
                    continue;
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    CommandMethodAttribute attr = (CommandMethodAttribute)Attribute.GetCustomAttribute(method, typeof(CommandMethodAttribute));
                    if (null == attr)
                        continue;
                    Autodesk.AutoCAD.Internal.Utils.AddCommand(attr.GlobalName);
                    commands[attr.GlobalName] = method;
                }
                if (typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                    applications.Add((IExtensionApplication)Activator.CreateInstance(type));
            }
            m_commands = commands;
            foreach (IExtensionApplication application in applications)
                application.Initialize();
        }
        #endregion

        #region the command line
        /// <summary>
        /// Reads command lines from input until QUIT or its end, writing prompts and messages to output
        /// </summary>
        public void Run(TextReader input, TextWriter output)
        {
            m_output = output;
            Editor.Input = input;
            Editor.Output = output;
            output.Write("Command: ");
            while (RunPendingInput())
            {
                string line = input.ReadLine();
                if (null == line)
                    break;
                line = line.Trim();
                if (0 != line.Length && !Execute(line))
                    break;
            }
            output.Flush();
        }

        /// <summary>
        /// Runs the lines SendStringToExecute handed to the current drawing; false after QUIT
        /// </summary>
        private bool RunPendingInput()
        {
            Document doc;
            string pending;
            while (null != (doc = Application.DocumentManager.MdiActiveDocument)
                && 0 != (pending = doc.TakePendingInput()).Length)
            {
                foreach (string piece in pending.Split('\n'))
                {
                    string line = piece.Trim(kPendingTrimChars);
                    if (0 == line.Length)
                        continue;
                    m_output.Write(line);
                    if (!Execute(line))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs one command line, then idles and prompts again; false for QUIT
        /// </summary>
        private bool Execute(string line)
        {
            bool transparent = line.StartsWith("'");
            CommandLineMonitorServices.Instance().CurrentCommandTransparent = transparent;
            string[] words = line.TrimStart('\'', '_').Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (0 == words.Length)
                return true;
            string name = words[0].ToUpperInvariant();
            if ("QUIT" == name)
                return false;

            try
            {
                RunCommand(name, words, transparent);
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && null != e.InnerException)
                    e = e.InnerException;
                m_output.Write(string.Format("\n{0}: {1}", e.GetType().FullName, e.Message.TrimEnd()));
            }
            Application.RaiseIdle();
            m_output.Write("\nCommand: ");
            return true;
        }

        private void RunCommand(string name, string[] words, bool transparent)
        {
            DocumentCollection docs = Application.DocumentManager;
            MethodInfo method;
            if (m_commands.TryGetValue(name, out method))
            {
                CommandMethodAttribute attr = (CommandMethodAttribute)Attribute.GetCustomAttribute(method, typeof(CommandMethodAttribute));
                if (transparent && CommandFlags.Transparent != (attr.Flags & CommandFlags.Transparent))
                    m_output.Write("\n** That command may not be invoked transparently **");
                else
                    method.Invoke(null, null);
            }
            else if ("SETVAR" == name)
            {
                if (words.Length < 3)
                    m_output.Write("\nSETVAR needs a name and a value.");
                else
                    Application.SetSystemVariable(words[1], words[2]);
            }
            else if ("NEW" == name)
                docs.MdiActiveDocument = docs.Add();
            else if ("CLOSE" == name)
            {
                if (null != docs.MdiActiveDocument)
                    docs.Close(docs.MdiActiveDocument);
            }
            else if (!PlayMacro(name) && null != docs.MdiActiveDocument)
            {
                // a host command: the drawing is not changed, the recorder hears of it
                docs.MdiActiveDocument.RaiseCommandWillStart(name);
                docs.MdiActiveDocument.RaiseCommandEnded(name);
            }
        }

        /// <summary>
        /// Plays back the saved macro of that name, if there is one
        /// </summary>
        private static bool PlayMacro(string name)
        {
            RecorderServices recSrv = RecorderServices.Instance();
            foreach (string macroName in recSrv.Macros.MacroNames)
            {
                if (0 == string.Compare(macroName, name, true))
                {
                    recSrv.PlayMacro(macroName);
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}

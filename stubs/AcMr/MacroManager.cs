// Stand-in for AutoCAD's Action Recorder engine (AcMr): the macros, kept as <name>.actm files in
// the ACTRECPATH folder, and their proxies. Written from AcMrUi's callers; AutoCAD is the host
// and its AcMr module can't be had here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using AcAp = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.MacroRecorder
{
    #region Macro manager
    /// <summary>
    /// The macros of the ACTRECPATH folder, the ones not saved yet, and the MRU list
    /// </summary>
    public class MacroManager : IMacroManager, IMacroCollection
    {
        /// <summary>The extension of a macro file</summary>
        public const string MacroFileExt = ".actm";
        private const int kMaxMRU = 4;

        private List<MacroProxy> m_proxies = new List<MacroProxy>();
        private List<string> m_mruList = new List<string>();

        public event MacroNameCollectionEventHandler MacroCollectionModified;
        public event MacroMRUListEventHandler MacroMRUListModified;

        public MacroManager()
        {
            Load();
            AcAp.Application.SystemVariableChanged +=
                new AcAp.SystemVariableChangedEventHandler(Application_SystemVariableChanged);
        }

        /// <summary>
        /// The file a macro of the given name is saved to: ACTRECPATH\name.actm
        /// </summary>
        public static string GetDefaultSavePath(string name)
        {
            string folder = AcAp.Application.GetSystemVariable("ACTRECPATH").ToString();
            return Path.Combine(folder, name + MacroFileExt);
        }

        #region Loading
        /// <summary>Loads the saved macros again from ACTRECPATH; keeps the unsaved ones</summary>
        private void Load()
        {
            m_proxies.RemoveAll(delegate(MacroProxy p) { return p.IsSaved; });
            string folder = AcAp.Application.GetSystemVariable("ACTRECPATH").ToString();
            if (!Directory.Exists(folder))
                return;
            string[] files = Directory.GetFiles(folder, "*" + MacroFileExt);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                MacroNode macro = MacroFile.Read(file);
                macro.Name = Path.GetFileNameWithoutExtension(file);
                m_proxies.Add(new MacroProxy(this, macro, macro.Name));
            }
        }

        private void Application_SystemVariableChanged(object sender, AcAp.SystemVariableChangedEventArgs e)
        {
            if (!e.Changed || 0 != string.Compare(e.Name, "ACTRECPATH", true))
                return;
            Load();
            FireMacroCollectionModified(this,
                new MacroProxyModifiedEventArgs(null, MacroProxyModifiedEventArgs.EventId.Refresh));
        }
        #endregion

        #region IMacroCollection
        /// <summary>
        /// A new macro, not saved, with the first free default name (ActMacro001, ActMacro002, ...)
        /// </summary>
        public IMacroNode CreateNewMacro()
        {
            MacroNode macro = new MacroNode();
            for (int i = 1; ; i++)
            {
                macro.Name = string.Format("ActMacro{0:000}", i);
                if (null == GetProxy(macro.Name) && MacroNameStatus.Valid == ValidateFileName(macro.Name)
                    && !File.Exists(GetDefaultSavePath(macro.Name)))
                    break;
            }
            m_proxies.Add(new MacroProxy(this, macro, null));
            return macro;
        }

        /// <summary>
        /// Saves a macro under its proxy's name
        /// </summary>
        /// <returns>false where the name is taken (None, Rename), not a file name, or the file can't be written</returns>
        public bool SaveMacro(IMacroNode macro, SaveMacroFlag flag)
        {
            MacroProxy proxy = GetProxy(macro);
            if (null == proxy)
            {
                MacroNode node = macro as MacroNode;
                if (null == node)
                    return false;
                proxy = new MacroProxy(this, node, null);
                m_proxies.Add(proxy);
            }
            string name = proxy.Name;
            if (MacroNameStatus.Valid != ValidateFileName(name))
                return false;

            string path = GetDefaultSavePath(name);
            MacroProxy other = FindSaved(name, proxy);
            bool bOwnFile = proxy.IsSaved && 0 == string.Compare(proxy.SavedName, name, true);
            if ((null != other || (File.Exists(path) && !bOwnFile))
                && (SaveMacroFlag.None == flag || SaveMacroFlag.Rename == flag))
                return false;
            if (IsReadOnlyFile(path))
                return false;

            try
            {
                MacroFile.Write(proxy.Macro, path);
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }

            if (null != other)
                RemoveMacro(other, false);
            string savedName = proxy.SavedName;
            proxy.SavedName = name;
            if (null == savedName)
            {
                FireMacroCollectionModified(this,
                    new MacroProxyModifiedEventArgs(proxy, MacroProxyModifiedEventArgs.EventId.Added));
            }
            else if (!bOwnFile)
            {
                File.Delete(GetDefaultSavePath(savedName));
                FireMacroCollectionModified(this,
                    new MacroProxyModifiedEventArgs(proxy, MacroProxyModifiedEventArgs.EventId.Renamed, savedName));
                RemoveFromMRUList(savedName);
            }
            return true;
        }

        /// <summary>
        /// Removes a macro, deleting its file when asked
        /// </summary>
        public void RemoveMacro(string name, bool deleteFile)
        {
            MacroProxy proxy = GetProxy(name);
            if (null != proxy)
                RemoveMacro(proxy, deleteFile);
        }

        /// <summary>Whether a saved macro has the name</summary>
        public bool HasMacro(string name)
        {
            return null != FindSaved(name, null);
        }

        public MacroProxy GetProxy(IMacroNode macro)
        {
            foreach (MacroProxy proxy in m_proxies)
            {
                if (proxy.Macro == macro)
                    return proxy;
            }
            return null;
        }

        public MacroProxy GetProxy(string name)
        {
            foreach (MacroProxy proxy in m_proxies)
            {
                if (0 == string.Compare(proxy.Name, name, true))
                    return proxy;
            }
            return null;
        }

        public IMacroNode GetMacro(string name, bool load)
        {
            MacroProxy proxy = GetProxy(name);
            return (null == proxy) ? null : proxy.Macro;
        }

        /// <summary>The names of the saved macros</summary>
        public IEnumerable<string> MacroNames
        {
            get
            {
                List<string> names = new List<string>();
                foreach (MacroProxy proxy in m_proxies)
                {
                    if (proxy.IsSaved)
                        names.Add(proxy.Name);
                }
                return names;
            }
        }

        public MacroNameStatus ValidateMacroName(string name)
        {
            return ValidateMacroName(name, null);
        }

        public IList<string> MRUList { get { return m_mruList; } }

        /// <summary>
        /// Puts the name first in the MRU list: Added for a new name, Touched for one in it
        /// already, Removed for one that drops off the end
        /// </summary>
        public void AddToMRUList(string name)
        {
            int index = IndexInMRUList(name);
            if (-1 != index)
            {
                m_mruList.RemoveAt(index);
                m_mruList.Insert(0, name);
                FireMRUListModified(name, MacroMRUListEventArgs.EventId.Touched);
                return;
            }
            m_mruList.Insert(0, name);
            string dropped = null;
            if (m_mruList.Count > kMaxMRU)
            {
                dropped = m_mruList[kMaxMRU];
                m_mruList.RemoveAt(kMaxMRU);
            }
            FireMRUListModified(name, MacroMRUListEventArgs.EventId.Added);
            if (null != dropped)
                FireMRUListModified(dropped, MacroMRUListEventArgs.EventId.Removed);
        }

        public void FireMacroCollectionModified(object sender, MacroProxyModifiedEventArgs ea)
        {
            if (null != MacroCollectionModified)
                MacroCollectionModified(sender, ea);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The status of a name, the given proxy's own macro not being another macro
        /// </summary>
        internal MacroNameStatus ValidateMacroName(string name, MacroProxy self)
        {
            MacroNameStatus status = ValidateFileName(name);
            if (MacroNameStatus.Valid != status)
                return status;
            IMacroNode selfMacro = (null == self) ? null : self.Macro;
            RecorderServices services = RecorderServices.Instance();
            if (services.IsRecording(name, selfMacro))
                return MacroNameStatus.MacroInRecording;
            IMacroNode playing = services.PlayingMacro;
            if (null != playing && playing != selfMacro && 0 == string.Compare(playing.Name, name, true))
                return MacroNameStatus.MacroInPlayback;
            MacroProxy other = FindSaved(name, self);
            if (null != other)
                return other.ReadOnly ? MacroNameStatus.FileReadOnly : MacroNameStatus.ExistsOnDisk;
            return MacroNameStatus.Valid;
        }

        /// <summary>
        /// Empty, InvalidCharacter, FileNameOSReserved, ConflictWithCommandName or Valid
        /// </summary>
        private static MacroNameStatus ValidateFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return MacroNameStatus.Empty;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && '-' != c && '_' != c)
                    return MacroNameStatus.InvalidCharacter;
            }
            string upper = name.ToUpperInvariant();
            if ("CON" == upper || "PRN" == upper || "AUX" == upper || "NUL" == upper
                || (4 == upper.Length && (upper.StartsWith("COM") || upper.StartsWith("LPT"))
                    && upper[3] >= '1' && upper[3] <= '9'))
                return MacroNameStatus.FileNameOSReserved;
            if (Autodesk.AutoCAD.Internal.Utils.IsCommandDefined(name))
                return MacroNameStatus.ConflictWithCommandName;
            return MacroNameStatus.Valid;
        }

        internal static bool IsReadOnlyFile(string path)
        {
            FileInfo file = new FileInfo(path);
            return file.Exists && file.IsReadOnly;
        }

        /// <summary>The saved macro of the given name but the given proxy</summary>
        private MacroProxy FindSaved(string name, MacroProxy except)
        {
            foreach (MacroProxy proxy in m_proxies)
            {
                if (proxy != except && proxy.IsSaved && 0 == string.Compare(proxy.Name, name, true))
                    return proxy;
            }
            return null;
        }

        private void RemoveMacro(MacroProxy proxy, bool deleteFile)
        {
            m_proxies.Remove(proxy);
            if (!proxy.IsSaved)
                return;
            if (deleteFile)
                File.Delete(GetDefaultSavePath(proxy.SavedName));
            FireMacroCollectionModified(this,
                new MacroProxyModifiedEventArgs(proxy, MacroProxyModifiedEventArgs.EventId.Removed));
            RemoveFromMRUList(proxy.SavedName);
        }

        private int IndexInMRUList(string name)
        {
            for (int i = 0; i < m_mruList.Count; i++)
            {
                if (0 == string.Compare(m_mruList[i], name, true))
                    return i;
            }
            return -1;
        }

        private void RemoveFromMRUList(string name)
        {
            int index = IndexInMRUList(name);
            if (-1 == index)
                return;
            string removed = m_mruList[index];
            m_mruList.RemoveAt(index);
            FireMRUListModified(removed, MacroMRUListEventArgs.EventId.Removed);
        }

        private void FireMRUListModified(string name, MacroMRUListEventArgs.EventId id)
        {
            if (null != MacroMRUListModified)
                MacroMRUListModified(this, new MacroMRUListEventArgs(name, id));
        }
        #endregion
    }
    #endregion

    #region Macro proxy
    /// <summary>
    /// A macro of the collection: its name, file and node
    /// </summary>
    public class MacroProxy
    {
        private MacroManager m_manager;
        private MacroNode m_macro;
        private string m_savedName;

        internal MacroProxy(MacroManager manager, MacroNode macro, string savedName)
        {
            m_manager = manager;
            m_macro = macro;
            m_savedName = savedName;
        }

        /// <summary>The macro's name; setting it renames the macro, its file at the next save</summary>
        public string Name
        {
            get { return m_macro.Name; }
            set { m_macro.Name = value; }
        }

        /// <summary>The file the macro is saved to</summary>
        public string PathName { get { return MacroManager.GetDefaultSavePath(Name); } }

        /// <summary>Whether the macro's file is read-only</summary>
        public bool ReadOnly
        {
            get { return IsSaved && MacroManager.IsReadOnlyFile(MacroManager.GetDefaultSavePath(m_savedName)); }
        }

        public IMacroNode Macro { get { return m_macro; } }

        /// <summary>
        /// The status of a name for this macro, its own name being no other macro's
        /// </summary>
        public MacroNameStatus ValidateMacroName(string name)
        {
            return m_manager.ValidateMacroName(name, this);
        }

        /// <summary>The name the file was saved under, null when not saved</summary>
        internal string SavedName
        {
            get { return m_savedName; }
            set { m_savedName = value; }
        }

        internal bool IsSaved { get { return null != m_savedName; } }
    }
    #endregion

    #region Macro file
    /// <summary>
    /// The text of a macro file: one node a line, its depth, its type and its settable
    /// values (Name=value, tab separated; '%', tabs and line breaks escaped as %xx)
    /// </summary>
    internal static class MacroFile
    {
        internal static void Write(IMacroNode macro, string path)
        {
            StringBuilder text = new StringBuilder();
            WriteNode(text, macro, 0);
            File.WriteAllText(path, text.ToString());
        }

        private static void WriteNode(StringBuilder text, INode node, int depth)
        {
            text.Append(depth).Append('\t').Append(node.GetType().Name);
            foreach (PropertyInfo property in node.GetType().GetProperties())
            {
                if (!property.CanWrite || 0 != property.GetIndexParameters().Length)
                    continue;
                object value = property.GetValue(node, null);
                if (null == value)
                    continue;
                string s = Convert.ToString(value, CultureInfo.InvariantCulture);
                text.Append('\t').Append(property.Name).Append('=').Append(
                    s.Replace("%", "%25").Replace("\t", "%09").Replace("\r", "%0D").Replace("\n", "%0A"));
            }
            text.AppendLine();
            foreach (INode child in node.Children)
                WriteNode(text, child, depth + 1);
        }

        /// <summary>The macro of a file</summary>
        internal static MacroNode Read(string path)
        {
            List<INode> stack = new List<INode>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split('\t');
                int depth = int.Parse(fields[0], CultureInfo.InvariantCulture);
                Type type = typeof(Node).Assembly.GetType(typeof(Node).Namespace + "." + fields[1]);
                Node node = (Node)Activator.CreateInstance(type);
                for (int i = 2; i < fields.Length; i++)
                {
                    int eq = fields[i].IndexOf('=');
                    PropertyInfo property = type.GetProperty(fields[i].Substring(0, eq));
                    string s = Uri.UnescapeDataString(fields[i].Substring(eq + 1));
                    Type valueType = property.PropertyType;
                    object value = valueType.IsEnum ? Enum.Parse(valueType, s)
                        : (typeof(object) == valueType ? s : Convert.ChangeType(s, valueType, CultureInfo.InvariantCulture));
                    property.SetValue(node, value, null);
                }
                if (depth > 0)
                    stack[depth - 1].Children.Add(node);
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(node);
            }
            return (MacroNode)stack[0];
        }
    }
    #endregion
}

// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Runtime), written from AcMrUi's callers:
// command registration, the plug-in entry point and error codes.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Transparent = 1,
        NoActionRecording = 0x400000
    }

    /// <summary>
    /// Marks a static method as an AutoCAD command
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; private set; }
        public CommandFlags Flags { get; private set; }
    }

    /// <summary>
    /// The entry point AutoCAD calls when it loads and unloads a plug-in
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput
    }
}

/*
 * Tracks whether the AcMr assembly is loaded and sends ribbon command strings on to be executed.
 * At initialization the extension scans the assemblies already in the application domain. If none
 * is named AcMr, it waits on AssemblyLoad instead, and either path sets
 * RibbonItemFactory.IsAcMrLoaded. RibbonItemSendStringToExecute first logs the command with the
 * active tab title, a panel title and the ribbon dock state when CipUtils reports it is
 * operational. It then hands the command to SendStringToExecuteHelper and returns that status.
 */
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using System;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    // This IExtensionApplication implementation tells the
    // ribbon item factory when AcMr has been loaded.
    public class ThisApplication : IExtensionApplication
    {
        void IExtensionApplication.Initialize()
        {
            var domain = AppDomain.CurrentDomain;

            foreach (var assem in domain.GetAssemblies())
            {
                var assemName = assem.GetName();

                // The name match ignores case, so acmr or ACMR also count. Returning early here
                // means the AssemblyLoad handler is never subscribed.
                if (assemName != null
                    && string.Compare(assemName.Name, "AcMr", true) == 0)
                {
                    RibbonItemFactory.IsAcMrLoaded = true;
                    UiServices.Instance();
                    return;
                }
            }

            // Subscribe to the AssemblyLoad event so we can 
            // detect when AcMr.dll is loaded later during 
            // startup.

            domain.AssemblyLoad += domain_AssemblyLoad;
        }

        private void domain_AssemblyLoad(object sender,
            AssemblyLoadEventArgs args)
        {
            var assem = args.LoadedAssembly;

            if (assem == null)
                return;
            var assemName = assem.GetName();

            if (assemName == null)
                return;
            // The handler detaches itself after the first match, so later assembly loads are no
            // longer inspected.
            if (string.Compare(assemName.Name, "AcMr", true) == 0)
            {
                RibbonItemFactory.IsAcMrLoaded = true;
                RibbonItemFactory.SetupEventListener();
                AppDomain.CurrentDomain.AssemblyLoad -= 
                    domain_AssemblyLoad;
            }
        }

        void IExtensionApplication.Terminate()
        {
            // Removing a handler that is not attached has no effect, which covers the early return
            // in Initialize and the handler having already detached itself.
            AppDomain.CurrentDomain.AssemblyLoad -= domain_AssemblyLoad;
        }
    }

    public class RibbonItemCmdHelper
    {

        public static ErrorStatus RibbonItemSendStringToExecute(
            Document doc, string command,
            bool activate, bool wrapUpInactiveDoc,
            bool echoCommand)
        {
            // CIP reporting - will only do anything if CIP is running
            if (CipUtils.Instance().IsOperational()
                && RibbonServices.RibbonPaletteSet != null
                && RibbonServices.RibbonPaletteSet.RibbonControl != null)
            {
                RibbonControl ribbonControl =
                    RibbonServices.RibbonPaletteSet.RibbonControl;
                // Empty titles are logged when no tab is active, or when no recorder panel with a
                // source is found.
                var activeTabName = "";
                var activePanelName = "";
                if (ribbonControl.ActiveTab != null)
                {
                    activeTabName = ribbonControl.ActiveTab.Title;
                    var panel = 
                        AcMrUiUtil.GetActionRecorderPanel();

                    if (panel != null && panel.Source != null)
                    {
                        activePanelName = panel.Source.Title;
                    }
                }
                
                // The dock state is sent as a number: Top is 1, Bottom 2, Left 3 and Right 4, and
                // any other state stays 0.
                var mode = 0;
                RibbonDockState state = RibbonServices
                    .RibbonPaletteSet.DockState;
                switch (state)
                {
                    case RibbonDockState.Top:
                        mode = 1;
                        break;
                    case RibbonDockState.Bottom:
                        mode = 2; 
                        break;
                    case RibbonDockState.Left:
                        mode = 3;
                        break;
                    case RibbonDockState.Right:
                        mode = 4;
                        break;
                }

                CipUtils.Instance().LogRibbonItemCommandExecute(
                    command,
                    activeTabName,
                    activePanelName, false, mode);
            }
            // This runs whether or not the logging branch ran, so logging never changes the
            // returned ErrorStatus.
            return Autodesk.AutoCAD.MacroRecorder.Util.SendStringToExecuteHelper(doc, command, activate,
                wrapUpInactiveDoc, echoCommand);
        }
    }
}

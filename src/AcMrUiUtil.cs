/*
 * Static helpers for the action recorder UI. Some work on the recorded node tree: AddMessageNode
 * places a user message node, and GetPointsRelativeState and SetPointsRelativeState read and write
 * the relative flag of point-input nodes across a whole subtree. Others read the ACTUI system
 * variable as Preference bit flags to decide whether to prompt for a name and whether the ribbon
 * panel expands, and drive the panel that GetActionRecorderPanel finds. The rest read the most
 * recent macro from the registry and wrap user32 calls for the cursor and keyboard focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.Internal;
using System.Runtime.InteropServices;
using System.Drawing;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    class AcMrUiUtil
    {
        //
        // helper functions to get cursor pos
        //
        [DllImport("user32.dll")]
        internal static extern int GetCursorPos(ref System.Drawing.Point lpPoint);

        [DllImport("user32.dll")]
        internal static extern int SetCursorPos(int x, int y);

        [DllImport("User32.dll")]
        static extern IntPtr SetFocus(IntPtr hWnd);

        internal static void AddMessageNode(string message, IUiNode uiNode)
        {
            // Nothing is added when the document has no active recorder or that recorder has no
            // root node.
            IRecorderServices ras = RecorderServices.Instance();
            IDocumentData dd = ras.GetDocumentData();
            IRecorder actRec = dd.MacroRecorder;
            if (!DebugUtil.Verify(actRec != null && actRec.RootNode != null))
                return;

            UserMessageNode msgNode = new UserMessageNode();
            msgNode.Message = message;

            INode parentToAdd = null;

            if (null == uiNode)
            {
                //
                // without a ui node, the message node is added to the active node directly.
                //
                parentToAdd = actRec.ActiveNode;
            }
            else
            {
                //
                // the message node is added beside the selected node,
                // so it is inserted under the selected node's parent.
                //
                if (uiNode.INode != null)
                    parentToAdd = uiNode.INode.Parent;
            }

            // The root is the fallback whenever no parent was found: a ui node without an INode, a
            // selected node without a parent, or no active node.
            if (parentToAdd != null)
            {
                parentToAdd.Children.Add(msgNode);
                return;
            }

            // just add it to root
            actRec.RootNode.Children.Add(msgNode);
        }
        
        /// <summary>
        /// Bit flags read from the ACTUI system variable; the values 1, 2 and 4 combine, e.g. ACTUI
        /// 6 means expand on recording and prompt for a name.
        /// </summary>
        internal enum Preference
        {
            ExpandOnPlayback = 1,
            ExpandOnRecording = 2,
            PromptForName = 4
        }

        //
        // get point relative status for one node and all its children
        //
        internal enum RelativeState
        {
            AllPointsRelative = 0,
            SomePointsRelative = 1,
            NonePointsRelative = 2,
            NonePointsCanRelative = 3
        }

        /// <summary>
        /// Combines the state of a node and all its descendants. A node that is not a point node
        /// able to be relative gives NonePointsCanRelative, which is neutral: the first other state
        /// found is adopted, and any later different non-neutral state gives SomePointsRelative at
        /// once. Example: a parent with no point of its own and children AllPointsRelative and
        /// NonePointsCanRelative gives AllPointsRelative; children AllPointsRelative and
        /// NonePointsRelative give SomePointsRelative. A null node counts as neutral.
        /// </summary>
        internal static RelativeState GetPointsRelativeState(INode node)
        {
            if (node == null)
                return RelativeState.NonePointsCanRelative;

            RelativeState ret = RelativeState.NonePointsCanRelative;
            IGetPointNode getPtNode = node as IGetPointNode;
            if (getPtNode != null && getPtNode.CanBeRelative)
            {
                ret = getPtNode.Relative ?
                    RelativeState.AllPointsRelative : RelativeState.NonePointsRelative;
            }

            for (int i = 0; i < node.Children.Count; i++)
            {
                RelativeState childState = GetPointsRelativeState(node.Children[i]);
                // A mixed subtree makes the whole result mixed, so the scan stops early.
                if (childState == RelativeState.SomePointsRelative)
                    return RelativeState.SomePointsRelative;

                if (ret == RelativeState.NonePointsCanRelative)
                {
                    ret = childState;
                }
                else if (ret != childState)
                {
                    if (childState != RelativeState.NonePointsCanRelative)
                        return RelativeState.SomePointsRelative;
                }
            }

            return ret;
        }
    
        /// <summary>
        /// Walks the whole subtree; a node takes true only when its CanBeRelative allows it,
        /// otherwise it is set to false.
        /// </summary>
        internal static void SetPointsRelativeState(INode node, bool bRelative)
        {
            if (node == null)
                return;

            IGetPointNode getPtNode = node as IGetPointNode;
            
            if (getPtNode != null && getPtNode.Relative != bRelative)
                getPtNode.Relative = bRelative ? getPtNode.CanBeRelative : false ;

            for (int i = 0; i < node.Children.Count; i++)
            {
                SetPointsRelativeState(node.Children[i], bRelative);
            }

            return;
        }

        internal static bool IsPromptForName()
        {
            object objACTUI = Autodesk.AutoCAD.ApplicationServices.
                Application.GetSystemVariable("ACTUI");

            // ACTUI is converted through Int16 and masked with PromptForName; e.g. ACTUI 5 gives 5
            // & 4 = 4, so the result is true.
            Preference pref = (Preference)Convert.ToInt16(objACTUI);
            return Convert.ToBoolean((int)(pref & Preference.PromptForName));
        }

        /// <summary>
        /// The tool tip under the given key of the plug-in's resources
        /// </summary>
        internal static object GetToolTip(string key)
        {
            return Module.Resources[key];
        }

        /// <summary>
        /// Matches by Tag, compared as object references, and skips entries that are not MenuItem;
        /// returns null when nothing matches.
        /// </summary>
        internal static MenuItem FindContextMenuItem(ContextMenu ctxMenu, MenuItem menuItemToFind)
        {
            MenuItem menuItem;
            foreach (Object o in ctxMenu.Items)
            {
                if (!(o is MenuItem))
                {
                    continue;
                }
                menuItem = o as MenuItem;
                if (menuItem.Tag == menuItemToFind.Tag)
                    return menuItem;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the ribbon palette set or its control is missing; callers also check
        /// the FindPanel result for null.
        /// </summary>
        internal static RibbonPanel GetActionRecorderPanel()
        {
            if (RibbonServices.RibbonPaletteSet == null)
                return null;

            RibbonControl ribbonControl = RibbonServices.RibbonPaletteSet.RibbonControl;

            if (null == ribbonControl)
                return null;

            return ribbonControl.FindPanel("ID_ActionRecorder", false);
        }

        internal static void StartRecorderPanelAnimation(RecordingMode mode)
        {
            RibbonPanel panel = GetActionRecorderPanel();
            if (null == panel)
                return;

            // Idle always stops the animation, while Playback and Recording animate only when the
            // panel's tab is the active one; any other mode leaves the panel as it is.
            switch (mode)
            {
                case RecordingMode.Idle:
                    panel.AnimationMode = RibbonPanelAnimationMode.Stop;
                    break;
                case RecordingMode.Playback:
                    if (panel.Tab.IsActive)
                        panel.AnimationMode = RibbonPanelAnimationMode.Playback;
                    break;
                case RecordingMode.Recording:
                    if (panel.Tab.IsActive)
                        panel.AnimationMode = RibbonPanelAnimationMode.Recording;
                    break;
            }
        }

        internal static void ShowRecorderPanel(RecordingMode mode)
        {
            string strACTUI = Autodesk.AutoCAD.ApplicationServices.Application.
                GetSystemVariable("ACTUI").ToString();
            
            int nACTUI = Int32.Parse(strACTUI);
            // ACTUI modulo 4 is zero when neither expand bit (1 or 2) is set, e.g. ACTUI 4 or 0,
            // so nothing expands. With ACTUI 5, playback expands the panel but recording does not,
            // since bit 2 is clear.
            if (nACTUI % 4 == 0)
                return;

            if ((mode == RecordingMode.Playback &&
                   ((nACTUI & (int)Preference.ExpandOnPlayback) != 0))
                    ||
                   ((mode == RecordingMode.Recording) &&
                   ((nACTUI & (int)Preference.ExpandOnRecording) != 0)))
            {
                RibbonPanel panel = GetActionRecorderPanel();
                if (null == panel)
                    return;

                // The panel is pinned and expanded only while its tab is active.
                if (panel.Tab.IsActive)
                {
                    panel.IsPinned = true;
                    panel.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// This function is only used by ActionRecorder command
        /// It finds MRU list from registry, since it is unavailable at 
        /// ActionRecorder command time. 
        /// </summary>
        /// <returns>latest action in MRU</returns>
        internal static string FindLatestActionInMRU()
        {
            // The subkey Applications\AcMr\MRU under the product root key is opened read-only in
            // the current user hive.
            string strRegKey = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.
                              Current.RegistryProductRootKey + "\\Applications\\AcMr\\MRU";
            string strLatestMacro = null;
            using (Microsoft.Win32.RegistryKey key =
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegKey, false))
            {
                if (key == null)
                {
                    return null;
                }

                // Each non-empty string value overwrites the previous one, so the result is the
                // last one in the order GetValueNames gives; null when the key is missing or holds
                // no such value.
                foreach (string name in key.GetValueNames())
                {
                    if (key.GetValueKind(name) == Microsoft.Win32.RegistryValueKind.String)
                    {
                        string strTemp = key.GetValue(name) as string;
                        if (!DebugUtil.Verify(!string.IsNullOrEmpty(strTemp)))
                            continue;

                        strLatestMacro = strTemp;
                    }
                }
            }

            return strLatestMacro;
        }

        /// <summary>
        /// Sets the cursor to the position it already has, so it does not move; nothing happens if
        /// the position cannot be read.
        /// </summary>
        internal static void RefreshCursor()
        {
            System.Drawing.Point pt = new System.Drawing.Point();
            if (GetCursorPos(ref pt) == 1)
            {
                SetCursorPos(pt.X, pt.Y);
            }
        }

        /// <summary>
        /// Gives keyboard focus to the main application window and returns SetFocus's result, the
        /// handle of the window that had focus before.
        /// </summary>
        public static IntPtr SetFocusToAcadMainFrame()
        {
            return SetFocus(AcAp.MainWindow.Handle);
        }
    }
}

/*
 * Runs the edits behind the tree's context menu items. RunMenuAction gets a menu item's Tag, the
 * handler CopyMenuItem attaches, and picks one action on this node's macro. Actions that change
 * nodes leave the switch, then save the whole macro and refresh the current display state. Play,
 * the dialog actions, Copy, Edit Value and every refused or cancelled action return early instead.
 * AskText shows a MessageWindow modally for a text. CopyMacro builds a new macro, copies its
 * settings and, through CopyChildren, its whole tree by reflection, then lets the Action Macro
 * dialog name it.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.Internal;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// The actions of the context menu items of the tree nodes
    /// </summary>
    public partial class BaseUiNode
    {
        /// <summary>
        /// Runs the action of a context menu item on this node
        /// </summary>
        /// <param name="tag">The Tag of the menu item: its key in Module.Resources</param>
        internal void RunMenuAction(string tag)
        {
            // Macro climbs Parent links to the root; when that root is not an IMacroNode it is
            // null and no action runs.
            IMacroNode macro = Macro;
            if (!DebugUtil.Verify(null != macro))
                return;
            IMacroCollection macros = RecorderServices.Instance().Macros;
            // These casts are null unless this node is of that kind; each case that needs one
            // verifies it first.
            IGetPointNode pointNode = INode as IGetPointNode;
            ISelectObjectsNode selectNode = INode as ISelectObjectsNode;
            string text;

            switch (tag)
            {
                case "itemPlay":
                    if (null != AcAp.DocumentManager.MdiActiveDocument)
                    {
                        // The macro's name and a newline go to the active drawing as typed input,
                        // so playback runs as a command line; with no drawing nothing happens.
                        RibbonItemCmdHelper.RibbonItemSendStringToExecute(
                            AcAp.DocumentManager.MdiActiveDocument, macro.Name + "\n", true, false, true);
                    }
                    return;

                case "itemDelete":
                    // Deleting the root removes the whole macro and returns before the save, since
                    // no macro is left to save.
                    if (INode == macro)
                    {
                        macros.RemoveMacro(macro.Name, true);
                        return;
                    }
                    // Any other node is taken out of its parent's children; the save below still
                    // works because it saves the macro, not this node.
                    INode.Parent.Children.Remove(INode);
                    break;

                case "itemRename":
                case "itemProperties":
                    // the dialog saves the macro and shows it
                    new ActionMacroDialog(macro, true).ShowModalDialog();
                    return;

                case "itemCopy":
                    CopyMacro(macro);
                    return;

                case "itemInsertMessage":
                    text = AskText(tag, null);
                    if (null == text)
                        return;
                    UserMessageNode messageNode = new UserMessageNode();
                    messageNode.Message = text;
                    // On the root the message goes at the end of the macro; on any other node it
                    // goes at the end of that node's parent's children.
                    if (INode == macro)
                        macro.Children.Add(messageNode);
                    else
                        INode.Parent.Children.Add(messageNode);
                    break;

                case "itemEditMessage":
                    IUserMessageNode userMessageNode = INode as IUserMessageNode;
                    if (!DebugUtil.Verify(null != userMessageNode))
                        return;
                    text = AskText(tag, userMessageNode.Message);
                    // Cancel, an empty text or an unchanged text returns without saving.
                    if (null == text || text == userMessageNode.Message)
                        return;
                    userMessageNode.Message = text;
                    break;

                case "itemEditValue":
                    // The current label is the starting text.
                    text = AskText(tag, Label);
                    if (null != text)
                        Label = text; // the setter sets the value and saves
                    return;

                case "itemAllRelative":
                case "itemRelativePoint":
                    // all relative: none relative, else all
                    AcMrUiUtil.SetPointsRelativeState(INode, AcMrUiUtil.RelativeState.AllPointsRelative !=
                        AcMrUiUtil.GetPointsRelativeState(INode));
                    break;

                case "itemRelativePrevious":
                    // A point that cannot be relative is left as it is, and nothing is saved.
                    if (!DebugUtil.Verify(null != pointNode) || !pointNode.CanBeRelative)
                        return;
                    pointNode.Relative = !pointNode.Relative;
                    break;

                case "itemRequestInput":
                    INode.PauseForUserInput = !INode.PauseForUserInput;
                    break;

                case "itemFirstPick":
                case "itemInferredSelection":
                case "itemNewSelection":
                    if (!DebugUtil.Verify(null != selectNode))
                        return;
                    // The three items set two flags: First Pick sets only UsePlaybackPickfirst,
                    // Inferred Selection sets only UseInferredSelection, and New Selection clears
                    // both.
                    selectNode.UsePlaybackPickfirst = ("itemFirstPick" == tag);
                    selectNode.UseInferredSelection = ("itemInferredSelection" == tag);
                    break;

                default:
                    DebugUtil.Assert(false, "Unknown menu item " + tag);
                    return;
            }

            // this node may be out of the macro now (Delete): save the macro itself
            macros.SaveMacro(macro, SaveMacroFlag.Final);
            // Refreshing the current state rebuilds the viewer's tree from the changed nodes and
            // clears its Dirty flag.
            UiServices.Instance().GetCurrentDisplayState().Update();
        }

        /// <summary>
        /// Asks for a text in the message window, titled as the menu item
        /// </summary>
        /// <returns>The text, or null when cancelled</returns>
        private static string AskText(string tag, string text)
        {
            MessageWindow window = new MessageWindow();
            window.Title = ((MenuItem)Module.Resources[tag]).Header as string;
            window.contentText.Text = text;
            AcAp.ShowModalWindow(AcAp.MainWindow.Handle, window, true);
            // Null when the window closed without OK, or when OK was pressed with only whitespace
            // typed.
            return window.IsValidContent ? window.contentText.Text : null;
        }

        /// <summary>
        /// Saves a copy of the macro under the name given in the Action Macro dialog
        /// </summary>
        private static void CopyMacro(IMacroNode macro)
        {
            IMacroCollection macros = RecorderServices.Instance().Macros;
            // The copy is made before the dialog opens, so cancelling must remove it by name to
            // leave no trace.
            IMacroNode copy = macros.CreateNewMacro();
            copy.MacroDescription = macro.MacroDescription;
            copy.RestoreViewAtInput = macro.RestoreViewAtInput;
            copy.RestoreViewAfterPlayback = macro.RestoreViewAfterPlayback;
            copy.CheckInconsistency = macro.CheckInconsistency;
            CopyChildren(macro, copy);

            if (ActionMacroDialogResult.CancelMacro == new ActionMacroDialog(copy).ShowModalDialog())
                macros.RemoveMacro(copy.Name, true);
        }

        /// <summary>
        /// Copies the nodes under one node to under another, with the values of their properties
        /// </summary>
        private static void CopyChildren(INode from, INode to)
        {
            foreach (INode child in from.Children)
            {
                // Each node type needs a public parameterless constructor, or Activator throws and
                // the copy stops.
                INode copy = (INode)Activator.CreateInstance(child.GetType());
                foreach (PropertyInfo property in child.GetType().GetProperties())
                {
                    // Only readable, writable, non-indexed properties are copied; Parent and
                    // Children are skipped because Add and the recursion build the tree.
                    if (property.CanRead && property.CanWrite && 0 == property.GetIndexParameters().Length
                        && "Parent" != property.Name && "Children" != property.Name)
                    {
                        property.SetValue(copy, property.GetValue(child, null), null);
                    }
                }
                to.Children.Add(copy);
                // The recursion copies the subtree depth-first, in the original order.
                CopyChildren(child, copy);
            }
        }
    }
}

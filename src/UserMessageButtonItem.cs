/*
 * Ribbon button for inserting user messages. While recording, a click sends ACTUSERMESSAGE and the
 * button stays enabled. While idle, it is enabled only with an expanded tree panel and a selected
 * node that allows a message, and a click triggers that node's insert-message context-menu item.
 * It is disabled during playback and starts disabled.
 */
using System;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Internal;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using DM = Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
namespace Autodesk.AutoCAD.MacroRecorderUi
{
    class UserMessageButtonItem : MrRibbonButton
    {
        public UserMessageButtonItem()
        {
            this.Image = Module.Resources["userMessageIcon"] as ImageSource;
            this.LargeImage = Module.Resources["userMessageLargeIcon"] as ImageSource;
            this.Click += new System.Windows.RoutedEventHandler(UserMessageButton_Click);
            this.IsEnabled = false;
            this.ToolTip = AcMrUiUtil.GetToolTip("userMessageToolTip");
        }

        protected override void m_uiServices_StateChanged(object sender, UiStateChangeEventArgs ea)
        {
            // User-input toggle events are ignored, and so are all events when there is no UI
            // document data.
            if (ea.Id == StateChangeEvent.UserInputButtonChanged)
                return;
            RecordingMode CM = RecordingMode.Idle;
            UIDocData doc = UiServices.Instance().GetDocData();
            if (null == doc)
                return;
            CM = doc.Mode;
            if (m_mode != CM)
                m_mode = CM;
            if (m_mode == RecordingMode.Playback)
            {
                this.IsEnabled = false;
                return;
            }
            // During recording, the button is enabled with no check of the selected node.
            if (m_mode == RecordingMode.Recording)
            {

                this.IsEnabled = true;
                return;
            }
            if (!UiServices.Instance().IsTreePanelExpanded)
            {
                this.IsEnabled = false;
                return;
            }

            IUiNode selectedNode = null;
            if (null != doc.DisplayState)
                selectedNode = doc.DisplayState.SelectedNode;
            // Unlike the user-input button, a missing selection disables this button for any event
            // type, before the Id is looked at.
            if (null == selectedNode)
            {
                this.IsEnabled = false;
                return;
            }
            // Only selection and reset events recompute enablement from CanInsertUserMessage;
            // other events keep the current state.
            if (ea.Id == StateChangeEvent.SelectedNodeChanged||
                ea.Id == StateChangeEvent.Reset)
            {
                this.IsEnabled = selectedNode.CanInsertUserMessage;
            }
            else if (ea.Id == StateChangeEvent.ComboBoxSelectionChanged)
            {
            }
        }

        internal void UserMessageButton_Click(Object sender, EventArgs e)
        {
            IDocumentData idocData = RecorderServices.Instance().GetDocumentData();
            if (null == idocData)
                return;

            // In recording mode, the command is sent transparently and no selected node is needed.
            if (idocData.MacroRecorder.IsRecording)
            {
                Document activeDoc = AcAp.DocumentManager.MdiActiveDocument;
                if (null != activeDoc)
                {
                    RibbonItemCmdHelper.RibbonItemSendStringToExecute(activeDoc, "'_ACTUSERMESSAGE\n", true, false, true);
                }
            }
            else
            {
                IUiNode node = null;
                UIDocData doc = UiServices.Instance().GetDocData();
                if (null != doc && null != doc.DisplayState)
                    node = doc.DisplayState.SelectedNode;
                if (null == node)
                {
                    return;
                }
                // Raises Click on the node's context-menu item that matches the itemInsertMessage
                // resource, so the insert runs through the menu's own handler.
                ContextMenu cm = new ContextMenu();
                MenuItem menuItem=null;
                node.PopulateContextMenu(ref cm);
                menuItem = AcMrUiUtil.FindContextMenuItem(cm, Module.Resources["itemInsertMessage"] as MenuItem);
                DebugUtil.Verify(menuItem != null, "Can't find related context menu item.");
                // If the item is not found, Verify only reports it, and this check then ends the
                // click with no effect.
                if (menuItem == null)
                    return;
                menuItem.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.MenuItem.ClickEvent, menuItem));
            }
        }
    }
}

/*
 * Toggle button for user-input requests. While recording, it sends ACTUSERINPUT, and its checked
 * state mirrors the recorder's PauseNextRecordedNode flag. While idle, it enables itself only when
 * the tree panel is expanded and the selected node can request user input, and a click triggers
 * the matching context-menu item of that node. It is disabled during playback and starts disabled.
 */
using System;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.MacroRecorderUi;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    class UserInputButtonItem : MrToggleRibbonButton
    {
        public UserInputButtonItem()
        {
            this.Image = Module.Resources["userInputIcon"] as ImageSource;
            this.LargeImage = Module.Resources["userInputLargeIcon"] as ImageSource;
            this.Click += new System.Windows.RoutedEventHandler(UserInputButton_Click);
            this.IsEnabled = false;
            this.ToolTip = AcMrUiUtil.GetToolTip("userInputToolTip");
        }

        protected override void m_uiServices_StateChanged(object sender, UiStateChangeEventArgs ea)
        {
            RecordingMode CM = RecordingMode.Idle;
            UIDocData doc = UiServices.Instance().GetDocData();
            IDocumentData docData = RecorderServices.Instance().GetDocumentData();
            // Without recorder document data, no event changes the button, whatever its Id.
            if (null == docData) return;
            IRecorder recorder = docData.MacroRecorder;

            if (null != doc)
                CM = doc.Mode;
            // m_mode is refreshed on every event here, not used to skip work.
            if (m_mode != CM)
                m_mode = CM;
            if (m_mode == RecordingMode.Playback)
            {
                this.IsEnabled = false;
                return;
            }
            if (m_mode == RecordingMode.Recording)
            {
                // During recording, the button is disabled while the active node is an IMacroNode
                // and enabled for any other node type.
                INode node = recorder.ActiveNode;
                if (node is IMacroNode)
                {
                    this.IsEnabled = false;
                }
                else
                {
                    this.IsEnabled = true;
                }
                // The checked state is synced to the recorder only on UserInputButtonChanged
                // events; other events leave it as it is.
                if (ea.Id == StateChangeEvent.UserInputButtonChanged)
                {
                    this.IsChecked = recorder.PauseNextRecordedNode;
                }
                return;
            }
            // In idle mode, a collapsed tree panel disables the button before any event-specific
            // logic runs.
            if (!UiServices.Instance().IsTreePanelExpanded)
            {
                this.IsEnabled = false;
                return;
            }

            IUiNode selectedNode = null;
            if (null != doc && null != doc.DisplayState)
                selectedNode = doc.DisplayState.SelectedNode;
            // Only selection and reset events re-evaluate enablement from the selected node; a
            // missing node disables the button.
            if (ea.Id == StateChangeEvent.SelectedNodeChanged||
                ea.Id == StateChangeEvent.Reset)
            {
                if (null == selectedNode)
                {
                    this.IsEnabled = false;
                    return;
                }
                this.IsEnabled = selectedNode.CanRequestUserInput;
            }
            else if (ea.Id == StateChangeEvent.ComboBoxSelectionChanged)
            {
                return;
            }
            else if (ea.Id == StateChangeEvent.UserInputButtonChanged)
            {
                this.IsChecked = recorder.PauseNextRecordedNode;
            }
            return;
        }

       internal void UserInputButton_Click(Object sender, EventArgs e)
       {
           IDocumentData idocData = RecorderServices.Instance().GetDocumentData();
           if (null == idocData)
               return;

           IUiNode selectedNode = null;
           UIDocData doc = UiServices.Instance().GetDocData();
           if (null != doc&&null != doc.DisplayState)
                selectedNode = doc.DisplayState.SelectedNode;
           // A selected tree node is required even in the recording branch, which itself never
           // uses the node.
           if (null==selectedNode)
           {
               return;
           }
           if (idocData.MacroRecorder.IsRecording)
           {
               // When unchecked, the click only checks the button and returns; ACTUSERINPUT is
               // sent only when the button is already checked.
               if (!this.IsChecked)
               {
                   this.IsChecked = true;
                   return;
               }
               Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
               if (null != activeDoc)
               {
                   RibbonItemCmdHelper.RibbonItemSendStringToExecute(activeDoc, "'_ACTUSERINPUT\n", true, false, true);
               }
           }
           else
           {
               if (!selectedNode.CanRequestUserInput)
                   return;
               // Builds the node's own context menu and raises Click on its request-input item.
               // The request then runs through the same handler as that menu entry.
               ContextMenu cm = new ContextMenu();
               MenuItem menuItem=null;
               selectedNode.PopulateContextMenu(ref cm);
               // The item is looked up by matching it against the menu item stored in the module
               // resources under itemRequestInput.
               menuItem = AcMrUiUtil.FindContextMenuItem(cm, Module.Resources["itemRequestInput"] as MenuItem);
               DebugUtil.Verify(menuItem != null, "Can't find related context menu item.");
               if (menuItem == null)
                   return;
               menuItem.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.MenuItem.ClickEvent, menuItem));
               // Outside recording, the toggle is cleared after each request.
               this.IsChecked = false;
           }
       }
    }
}

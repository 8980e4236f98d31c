using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// The Action Viewer: a modeless window with the action tree of the current macro
    /// </summary>
    public partial class RecorderModalessWindow : Window
    {
        /// <summary>
        /// Only one window is ever made; closing it only hides it, so it can be shown again.
        /// </summary>
        private static RecorderModalessWindow m_instance = null;

        private RecorderModalessWindow()
        {
            InitializeComponent();
            // This handler is added once, since only one instance is built.
            UiServices.Instance().StateChanged += new UiStateChangeEventHandler(uiServices_StateChanged);
            ResetRoot();
        }

        /// <summary>
        /// The one Action Viewer, made on first call
        /// </summary>
        public static RecorderModalessWindow Instance()
        {
            if (null == m_instance)
                m_instance = new RecorderModalessWindow();
            return m_instance;
        }

        /// <summary>
        /// Shows the window when hidden, hides it when shown
        /// </summary>
        public void ToggleWindow()
        {
            if (IsVisible)
            {
                Hide();
                return;
            }
            // The tree is rebuilt from the current display state before the window is shown.
            ResetRoot();
            Show();
        }

        private void ResetRoot()
        {
            UiMacroNode root = UiServices.Instance().GetCurrentDisplayState().UiMacroNode;
            // The tree needs a collection, so the root is wrapped in a one-element array; with no
            // macro the tree is empty.
            m_tree.ItemsSource = (null == root) ? null : new IUiNode[] { root };
        }

        #region Event handlers
        private void uiServices_StateChanged(object sender, UiStateChangeEventArgs ea)
        {
            if (StateChangeEvent.Reset == ea.Id || StateChangeEvent.Switch == ea.Id)
                ResetRoot();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IUiNode node = e.NewValue as IUiNode;
            UIDisplayState state = UiServices.Instance().GetCurrentDisplayState();
            // NullState keeps no selection, but the change is still announced.
            if (UIDisplayState.NullState != state)
                state.SelectedNode = node;
            UiServices.Instance().FireSelectedNodeChanged(node);
        }

        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // the tree view item under the mouse
            DependencyObject element = e.OriginalSource as DependencyObject;
            // Walks up to the TreeViewItem. Content elements are not Visuals, so for them the
            // logical parent is used, because VisualTreeHelper accepts only visuals.
            while (null != element && !(element is TreeViewItem))
                element = (element is Visual) ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            TreeViewItem item = element as TreeViewItem;
            IUiNode node = (null == item) ? null : item.DataContext as IUiNode;
            if (null == node)
                return;

            // The clicked item is selected first, so the menu acts on it; marking the event
            // handled stops further handling of the click.
            item.IsSelected = true;
            e.Handled = true;

            // the tree is changed only while nothing is recorded or played back
            UIDocData docData = UiServices.Instance().GetDocData();
            if (null == docData || RecordingMode.Idle != docData.Mode)
                return;

            ContextMenu contextMenu = new ContextMenu();
            node.PopulateContextMenu(ref contextMenu);
            // PopulateContextMenu takes the menu by ref and may replace it with null or leave it
            // empty; either way no menu is shown.
            if (null == contextMenu || 0 == contextMenu.Items.Count)
                return;
            contextMenu.PlacementTarget = item;
            contextMenu.IsOpen = true;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UiServices.Instance().IsTreePanelExpanded = IsVisible;
            // the ribbon buttons that act on the selected node follow
            UiServices.Instance().FireSelectedNodeChanged(m_tree.SelectedItem as IUiNode);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // closing hides: the window is kept for the next ACTVIEWER
            e.Cancel = true;
            Hide();
        }
        #endregion
    }
}

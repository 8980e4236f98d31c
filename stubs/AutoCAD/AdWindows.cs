// Stand-in for AutoCAD's ribbon library AdWindows (Autodesk.Windows), written from AcMrUi's callers.
// The containers are plain classes; only the ribbon items are WPF (DependencyObject).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.Windows
{
    #region Containers
    public enum RibbonPanelAnimationMode
    {
        Stop,
        Recording,
        Playback
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public RibbonTab Tab { get; set; }
        public RibbonPanelAnimationMode AnimationMode { get; set; }
        public bool IsPinned { get; set; }
        public bool IsExpanded { get; set; }
    }

    public class RibbonTab
    {
        private bool m_isActive = false;
        private List<RibbonPanel> m_panels = new List<RibbonPanel>();

        public event EventHandler Activated;
        public event EventHandler Deactivated;

        public string Title { get; set; }

        public List<RibbonPanel> Panels { get { return m_panels; } }

        /// <summary>
        /// Whether the tab is shown; a change raises Activated or Deactivated
        /// </summary>
        public bool IsActive
        {
            get { return m_isActive; }
            set
            {
                if (value == m_isActive)
                    return;
                m_isActive = value;
                EventHandler handler = value ? Activated : Deactivated;
                if (null != handler)
                    handler(this, EventArgs.Empty);
            }
        }
    }

    public class RibbonControl
    {
        private List<RibbonTab> m_tabs = new List<RibbonTab>();

        public RibbonTab ActiveTab { get; set; }

        public List<RibbonTab> Tabs { get { return m_tabs; } }

        /// <summary>
        /// The panel whose source has the id, in the active tab only or in all tabs
        /// </summary>
        public RibbonPanel FindPanel(string id, bool searchActiveOnly)
        {
            foreach (RibbonTab tab in m_tabs)
            {
                if (searchActiveOnly && tab != ActiveTab)
                    continue;
                foreach (RibbonPanel panel in tab.Panels)
                {
                    if (null != panel.Source && panel.Source.Id == id)
                        return panel;
                }
            }
            return null;
        }
    }
    #endregion

    #region Items
    /// <summary>
    /// What the ribbon knows of an item it asks a factory method for
    /// </summary>
    public class RibbonItemMetaData
    {
    }

    /// <summary>
    /// Marks a static method that makes the ribbon item of the given name
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CreateRibbonItemAttribute : Attribute
    {
        public CreateRibbonItemAttribute(string itemName) { }
    }

    public class RibbonItem : DependencyObject
    {
        public object ToolTip { get; set; }
        public bool IsEnabled { get; set; } = true;
        public string Text { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
#pragma warning disable 67
        public event RoutedEventHandler Click;
#pragma warning restore 67
    }

    public class RibbonToggleButton : RibbonButton
    {
        public bool IsChecked { get; set; }
    }
    #endregion
}

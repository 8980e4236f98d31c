// Stand-in for AutoCAD's ribbon library AdWindows (Autodesk.Windows), written from AcMrUi's callers.
// The containers are plain classes; only the ribbon items are WPF (DependencyObject).
using System;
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
        public string Title { get; private set; }
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; private set; }
        public RibbonTab Tab { get; private set; }
        public RibbonPanelAnimationMode AnimationMode { get; set; }
        public bool IsPinned { get; set; }
        public bool IsExpanded { get; set; }
    }

    public class RibbonTab
    {
#pragma warning disable 67
        public event EventHandler Activated;
        public event EventHandler Deactivated;
#pragma warning restore 67

        public string Title { get; private set; }

        /// <summary>
        /// Whether the tab is shown
        /// </summary>
        public bool IsActive { get; private set; }
    }

    public class RibbonControl
    {
        public RibbonTab ActiveTab { get; private set; }

        /// <summary>
        /// The panel whose source has the id: none, as no tabs are set up here
        /// </summary>
        public RibbonPanel FindPanel(string id, bool searchActiveOnly)
        {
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

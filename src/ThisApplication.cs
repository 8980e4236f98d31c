/*
 * Factory for the action recorder's ribbon items. Each attribute-tagged method maps a ribbon item
 * name to a lazily built singleton, so the same instance is returned every time the ribbon asks
 * for that name. The static IsAcMrLoaded flag decides whether new buttons subscribe to events in
 * their constructors. SetupEventListener lets items built while the flag was false subscribe
 * later.
 */
using Autodesk.AutoCAD.MacroRecorder;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows;
using UTIL = Autodesk.AutoCAD.MacroRecorder.Util;
using DM = Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    public class RibbonItemFactory
    {
        #region ActionRecorder menu items
        private static RecorderButtonItem m_recorderItem = null;
        private static PlaybackButtonItem m_playbackItem = null;
        private static UserInputButtonItem m_userInputItem = null;
        private static UserMessageButtonItem m_userMessageItem = null;
        private static PreferenceButtonItem m_preferenceItem = null;
        private static RecorderComboBoxItem m_comboboxItem = null;
        private static ActionRecorderTreeViewRibbonItem m_treeviewItem = null;
        /// <summary>
        /// Exposes the cached combo box, which stays null until the ribbon has requested
        /// ActionRecorderComboBoxItem.
        /// </summary>
        internal static RecorderComboBoxItem ComboboxItem { get { return m_comboboxItem; } }

        private static bool m_isAcMrLoaded = false;
        /// <summary>
        /// Read by the button constructors: buttons built while this is false do not subscribe to
        /// state events until SetupEventListener is called.
        /// </summary>
        public static bool IsAcMrLoaded { get { return m_isAcMrLoaded; } set { m_isAcMrLoaded = value; } }

        /// <summary>
        /// Subscribes each item built so far and skips those not yet created. The tree-view item is
        /// not included, because it derives from RibbonItem rather than the Mr button bases. Each
        /// call adds handlers through +=, so items that already subscribed in their constructors
        /// subscribe again.
        /// </summary>
        public static void SetupEventListener()
        {
            if (null != m_recorderItem)
                m_recorderItem.SetupEventListener();
            if (null != m_playbackItem)
                m_playbackItem.SetupEventListener();
            if (null != m_userInputItem)
                m_userInputItem.SetupEventListener();
            if (null != m_userMessageItem)
                m_userMessageItem.SetupEventListener();
            if (null != m_preferenceItem)
                m_preferenceItem.SetupEventListener();
            if (null != m_comboboxItem)
                m_comboboxItem.SetupEventListener();
        }

        /// <summary>
        /// The attribute's string is the name under which the ribbon requests this item.
        /// </summary>
        [Autodesk.Windows.CreateRibbonItem("ActionRecorderRecorderButtonItem")]
        public static Autodesk.Windows.RibbonItem CreateActionRecorderRecorderButtonItem(RibbonItemMetaData metaData)
        {
            // The first request builds the button. Later requests, only when IsAcMrLoaded is true,
            // re-attach the recorder panel visibility hook by unhooking and then hooking it.
            if (null == m_recorderItem)
            {
                m_recorderItem = new RecorderButtonItem();
            }
            else if(IsAcMrLoaded)
            {
                UiServices.Instance().UnhookRecorderPanelVisibleChangedEvent();
                UiServices.Instance().HookRecorderPanelVisibleChangedEvent();
                RibbonPanel recPanel = AcMrUiUtil.GetActionRecorderPanel();
                // If the recorder panel's tab is already active, runs the tab-activation handler
                // directly, with null sender and arguments.
                if(null != recPanel && recPanel.Tab.IsActive)
                    UiServices.Instance().Tab_Activated(null,null);
            }
            return m_recorderItem;
        }

        [Autodesk.Windows.CreateRibbonItem("ActionRecorderPlaybackButtonItem")]
        public static Autodesk.Windows.RibbonItem CreateActionRecorderPlaybackButtonItem(RibbonItemMetaData metaData)
        {
            // Built once; every later request returns the same instance regardless of metaData.
            if (null == m_playbackItem)
            {
                m_playbackItem = new PlaybackButtonItem();
            }
            return m_playbackItem;
        }

        [Autodesk.Windows.CreateRibbonItem("ActionRecorderUserInputButtonItem")]
        public static Autodesk.Windows.RibbonItem CreateActionRecorderUserInputButtonItem(RibbonItemMetaData metaData)
        {
            if(null == m_userInputItem)
            {
                m_userInputItem = new UserInputButtonItem();
            }
            return m_userInputItem;
        }

        [Autodesk.Windows.CreateRibbonItem("ActionRecorderUserMessageButtonItem")]
        public static Autodesk.Windows.RibbonItem CreateActionRecorderUserMessageButtonItem(RibbonItemMetaData metaData)
        {
            if(null == m_userMessageItem)
            {
                m_userMessageItem = new UserMessageButtonItem();
            }
            return m_userMessageItem;
        }

        [Autodesk.Windows.CreateRibbonItem("ActionRecorderPreferenceButtonItem")]
        public static Autodesk.Windows.RibbonItem CreateActionRecorderPreferenceButtonItem(RibbonItemMetaData metaData)
        {
            if (null == m_preferenceItem)
            {
                m_preferenceItem = new PreferenceButtonItem();
            }
            return m_preferenceItem;
        }

        [Autodesk.Windows.CreateRibbonItem("ActionRecorderComboBoxItem")]
        public static Autodesk.Windows.RibbonItem CreateActionRecorderComboBoxItem(RibbonItemMetaData metaData)
        {
            if (null == m_comboboxItem)
            {
                m_comboboxItem = new RecorderComboBoxItem();
            }
            return m_comboboxItem;
        }

        [Autodesk.Windows.CreateRibbonItem("ActionRecorderTreeViewRibbonItem")]
        public static Autodesk.Windows.RibbonItem CreateActionRecorderTreeViewRibbonItem(RibbonItemMetaData metaData)
        {
            // Built once, like the buttons. It is not touched by SetupEventListener.
            if (null == m_treeviewItem)
            {
                m_treeviewItem = new ActionRecorderTreeViewRibbonItem();
            }
            return m_treeviewItem;
        }
        #endregion
    }
}

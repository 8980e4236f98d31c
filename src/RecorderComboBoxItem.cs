/*
 * Ribbon item behind the macro combo box. MacroList holds the most recently used names first, then
 * a Separator when that part is not empty, then the macro names, and SelectedMacro is a dependency
 * property for the chosen entry. When the recorder is loaded, the constructor builds the list and
 * subscribes to UiServices events for state, MRU and name collection changes; the handlers edit
 * the list in place, keeping MRU order and inserting new names at their sorted position. Choosing
 * a macro switches the display state and fires a ComboBoxSelectionChanged event. The constructor
 * also lists and selects the latest macro found in the registry.
 */
using System;

using System.Windows;
using Autodesk.Windows;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.Internal;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Collections.ObjectModel;
using System.Windows.Controls;


namespace Autodesk.AutoCAD.MacroRecorderUi
{
    class RecorderComboBoxItem : Autodesk.Windows.RibbonItem
    {
        protected RecordingMode m_mode;
    
        /// <summary>
        /// Layout the index math below relies on: items 0 to MRU count minus one are MRU names, the
        /// next item is the Separator, and the rest are macro names; there is no Separator when the
        /// MRU list is empty.
        /// </summary>
        private ObservableCollection<Object> m_macrolist = new ObservableCollection<Object>();

        #region Constructor
        public RecorderComboBoxItem():
            base()
        {
            // Without the recorder the list holds at most the registry name, and no events update
            // it.
            if (RibbonItemFactory.IsAcMrLoaded)
                this.SetupEventListener();

            this.ToolTip = LocalResources.TOOL_COMBOBOX_CONTENT;

            // Added after the list is built so the build does not clear it, and only when not
            // already present.
            string strLatestMacro = AcMrUiUtil.FindLatestActionInMRU();
            if (strLatestMacro != null)
            {
                if (!m_macrolist.Contains(strLatestMacro))
                    m_macrolist.Add(strLatestMacro);
                this.SelectedMacro = strLatestMacro;
            }
        }
        #endregion

        public void SetupEventListener()
        {
            // Fills the list once; every later change comes through the three events below.
            BuildMacroNameComboList();
            
            UiServices.Instance().StateChanged +=
                new UiStateChangeEventHandler(m_uiServices_StateChanged);

            UiServices.Instance().MacroMRUListChanged +=
                new MacroMRUListEventHandler(
                            macroMgr_MacroMRUListModified);

            UiServices.Instance().MacroNameCollectionChanged +=
                new MacroNameCollectionEventHandler(
                            macroMgr_MacroCollectionModified);
        }

        public string SelectedMacro
        {
            get
            {
                return (string)this.GetValue(SelectedMacroProperty);
            }
            set
            {
                this.SetValue(SelectedMacroProperty, value);
            }
        }

        public ObservableCollection<Object> MacroList
        {
            get
            {
                return m_macrolist;
            }
        }

        public static readonly DependencyProperty SelectedMacroProperty =
                DependencyProperty.Register("SelectedMacro", typeof(string), typeof(RecorderComboBoxItem),
                    new PropertyMetadata(null, OnSelectedMacroChanged));

        //
        // shows the selected macro and tells it: m_uiServices_StateChanged sets the
        // same name back, which raises no change and so does not come back here
        //
        private static void OnSelectedMacroChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string name = e.NewValue as string;
            if (null == name || !RibbonItemFactory.IsAcMrLoaded)
                return;
            UIDocData docData = UiServices.Instance().GetDocData();
            // While recording, the display state is left as it is and only the event is fired.
            if (null == docData || RecordingMode.Recording != docData.Mode)
                UiServices.Instance().SetDisplayState(UiServices.Instance().RecorderServices.Macros.GetMacro(name, true));
            UIDisplayState state = UiServices.Instance().GetCurrentDisplayState();
            // Old and new state in the event are the same, and the chosen name travels in
            // MoreInfo.
            UiStateChangeEventArgs ea = new UiStateChangeEventArgs(StateChangeEvent.ComboBoxSelectionChanged, state, state);
            ea.MoreInfo = name;
            UiServices.Instance().FireStateChanged(ea);
        }

        #region System setting state event handler

        //
        // UiServices state changed event handler
        //
        protected void m_uiServices_StateChanged(
                    object sender, 
                    UiStateChangeEventArgs ea)
        {

            if (! DebugUtil.Verify(null != ea,
                                "Argument ea can not be null!"))
            {
                return;
            }

            RecordingMode modeNew = RecordingMode.Idle;
            UIDocData docData = UiServices.Instance().GetDocData();
            if (docData != null)
                modeNew = docData.Mode;

            // Only Switch and Reset events matter, and never while recording; a missing document
            // counts as Idle.
            if (ea.Id == StateChangeEvent.Switch
                || ea.Id == StateChangeEvent.Reset)
            {
                if (modeNew != RecordingMode.Recording)
                {
                    UiMacroNode node = ea.NewState.UiMacroNode;

                    if (null == node)
                    {
                        this.SelectedMacro = null;
                        return;
                    }
                    else
                    {
                        ObservableCollection<Object> strMacroList = this.MacroList;
                        // A label that is not in the list leaves the selection as it was.
                        if (strMacroList.Contains(node.Label) == true)
                            this.SelectedMacro = node.Label;
                    }

                }
            }
        }
        #endregion

        #region manager load/unload Macros

        //
        // Rebuild the combo box list from RecorderServices.Instance().Macros
        //
        private void BuildMacroNameComboList()
        {
            // Both loops pass bSorted false, so names are appended in the order the MRU list and
            // MacroNames give them, with the Separator between the two parts.
            m_macrolist.Clear();

            IMacroCollection macros = UiServices.Instance().RecorderServices.Macros;

            foreach (string strName in macros.MRUList)
            {
                if (string.IsNullOrEmpty(strName))
                    continue;
                AddMacroNameToCombo(strName, false);
            }

            if (macros.MRUList.Count > 0)
            {
                // add a separator item 
                m_macrolist.Add(CreateComboBoxSeparator());
            }

            foreach (string strName in macros.MacroNames)
            {
                AddMacroNameToCombo(strName, false);
            }
        }

        /// <summary>
        /// With bSorted true the name is inserted before the first later-sorting name after the
        /// separator, ignoring case, or appended at the end; an equal name leaves the list
        /// unchanged. Example: list Run, separator, Alpha, Delta with one MRU name starts the scan
        /// at index 2 and puts Beta at index 3. With bSorted false the name is appended first, and
        /// the scan stops at the first entry not sorting below it.
        /// </summary>
        private void AddMacroNameToCombo(string strMacroName, bool bSorted)
        {
            if (!DebugUtil.Verify(!string.IsNullOrEmpty(strMacroName)))
                return;

            if (!bSorted)
            {
                m_macrolist.Add(strMacroName);
            }

            int nMRUCount = UiServices.Instance().RecorderServices.Macros.MRUList.Count;
            
            //
            // there is a separator item after MRU item, need to adjust the index
            //
            if (nMRUCount > 0)
                nMRUCount++;

            // This holds while BuildMacroNameComboList is still adding MRU names, so those stay in
            // appended order.
            if (m_macrolist.Count < nMRUCount)
            {
                // error condition
                return;
            }

            int i;
            for (i = nMRUCount; i < m_macrolist.Count; ++i)
            {
                string strComboItem = m_macrolist[i] as string;
                if (strComboItem == null)
                {
                    continue;
                }

                int nCmpRet = string.Compare(strMacroName, strComboItem, true);
                if (nCmpRet < 0)
                {
                    m_macrolist.Insert(i, strMacroName);
                    break;
                }
                else if (nCmpRet == 0)
                {
                    // name existed
                    return;
                }
            }

            // i only reaches the end when no later-sorting or equal name was found.
            if (i >= m_macrolist.Count)
            {
                m_macrolist.Add(strMacroName);
            }
        }

        private Separator CreateComboBoxSeparator()
        {
            return new Separator();
        }

        //
        // handle MacroNameCollectionModified event occurred 
        // in the RecorderServices.Macros
        //
        private void macroMgr_MacroCollectionModified(
                    object senderNode, 
                    MacroProxyModifiedEventArgs ea)
        {
            if (!DebugUtil.Verify(null != ea))
                return;

            //
            // refresh the whole list
            //
            if (ea.Id == MacroProxyModifiedEventArgs.EventId.Refresh)
            {
                BuildMacroNameComboList();
                return;
            }

            if (!DebugUtil.Verify(null != ea.Proxy))
                return;

            // Removed and Renamed search only the macro name part, so the same name in the MRU
            // part is not touched here; a rename adds the new name only when the old one was
            // found. Modified re-applies the display state of the selected macro, or the null
            // state when nothing is selected.
            switch (ea.Id)
            {
                case MacroProxyModifiedEventArgs.EventId.Removed:
                    RemoveMacroNameFromCombo(ea.Proxy.Name, false);

                    return;

                case MacroProxyModifiedEventArgs.EventId.Renamed:
                    if (RemoveMacroNameFromCombo(ea.OriginalMacroName, false))
                    {
                        // remove from MRU and rename will need use AddMacroNameToCombo, 
                        // otherwise MRU order will be changed
                        AddMacroNameToCombo(ea.Proxy.Name, true);
                    }
                    return;

                case MacroProxyModifiedEventArgs.EventId.Added:
                    AddMacroNameToCombo(ea.Proxy.Name, true);
                    return;

                case MacroProxyModifiedEventArgs.EventId.Modified:
                    if (this.SelectedMacro != null)
                    {
                        IMacroNode selectedMacro = UiServices.Instance().RecorderServices.Macros.
                            GetMacro(SelectedMacro, false);
                        UiServices.Instance().SetDisplayState(selectedMacro);
                    }
                    else
                    {
                        UiServices.Instance().SetDisplayState(UIDisplayState.NullState);
                    }
                    break;
            }
        }

        //
        // MacroMRUListModified event handler
        //
        private void macroMgr_MacroMRUListModified(object sender,
                MacroMRUListEventArgs ea)
        {
            if (!DebugUtil.Verify(null != ea))
                return;

            switch (ea.Id)
            {
                case MacroMRUListEventArgs.EventId.Added:

                    // The name goes to the index it has in the MRU list, which is also its combo
                    // index because the MRU part comes first.
                    int nIndex = UiServices.Instance().RecorderServices.Macros.MRUList.IndexOf(ea.MacroName);
                    if (!DebugUtil.Verify(-1 != nIndex))
                    {
                        return;
                    }

                    m_macrolist.Insert(nIndex, ea.MacroName);

                    // The first MRU entry also needs the Separator right after it, and an entry at
                    // the top becomes the selection.
                    if (UiServices.Instance().RecorderServices.Macros.MRUList.Count == 1)
                        m_macrolist.Insert(nIndex + 1, CreateComboBoxSeparator());
                    if (nIndex == 0)
                    {
                        ActivateDefaultMacro();
                    }
                    break;

                case MacroMRUListEventArgs.EventId.Removed:
                    // Only the MRU part and the slot after it are searched, so the macro's entry
                    // in the name part stays.
                    RemoveMacroNameFromCombo(ea.MacroName, true);

                    // if MRU is empty, remove the separator item
                    if (UiServices.Instance().RecorderServices.Macros.MRUList.Count == 0)
                    {
                        this.RemoveComboBoxSeparator();
                    }

                    break;

                case MacroMRUListEventArgs.EventId.Touched:
                    if (!DebugUtil.Verify(m_macrolist.Contains(ea.MacroName), "Item not found!"))
                        return;

                    // IndexOf finds the first occurrence, which lies in the MRU part because that
                    // part comes first; if the name is not yet at its MRU index, it is moved to
                    // the top, the position the asserts expect.
                    nIndex = UiServices.Instance().RecorderServices.Macros.MRUList.IndexOf(ea.MacroName);

                    if (m_macrolist[nIndex] as string != ea.MacroName)
                    {
                        int nOldIndex = m_macrolist.IndexOf(ea.MacroName);
                        DebugUtil.Assert(nOldIndex < 4);

                        m_macrolist.Move(nOldIndex, 0);
                        nIndex = 0;
                    }
                    DebugUtil.Assert(nIndex == 0);

                    this.SelectedMacro = m_macrolist[nIndex] as string;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Selects the first item; if that item is not a string, SelectedMacro becomes null.
        /// </summary>
        internal void ActivateDefaultMacro()
        {
            if (m_macrolist.Count > 0)
                this.SelectedMacro = m_macrolist[0] as string;
        }

        #region private utility functions
        //
        // remove combo list's separator item
        //
        private void RemoveComboBoxSeparator()
        {
            // Removes the first Separator found and, if nothing is selected, selects the first
            // item.
            for (int i = 0; i < m_macrolist.Count; ++i)
            {
                if (m_macrolist[i] is Separator)
                {
                    m_macrolist.RemoveAt(i);

                    // if no list was selected, set the first list item. 
                    if (this.SelectedMacro == null)
                        ActivateDefaultMacro();
                    break;
                }
            }
        }
        
        //
        // remove macro name from the combo box list
        //
        private bool RemoveMacroNameFromCombo(string strMacroName, bool bFromMRU)
        {
            if (!DebugUtil.Verify(!string.IsNullOrEmpty(strMacroName)))
                return false;

            // From the MRU side the search covers indices 0 to MRU count, one past the MRU names;
            // otherwise it starts at the Separator's index, which is skipped as a non-string.
            // Example: MRU count 2 and list A, B, separator, A, C: removing A from the name part
            // starts at 2 and removes index 3, while from the MRU side the search stops before
            // index 3 and removes index 0. Only the first match is removed, and true tells the
            // caller it was found.
            int nRemoveStart = 0;
            int nRemoveLimit = m_macrolist.Count;
            int nMRUCount = UiServices.Instance().RecorderServices.Macros.MRUList.Count;

            if (bFromMRU)
            {
                nRemoveLimit = System.Math.Min(nMRUCount + 1, nRemoveLimit);
            }
            else
            {
                //
                // there is a separator item after MRU item, need to adjust the index
                //
                nRemoveStart = nMRUCount;
            }

            for (int i = nRemoveStart; i < nRemoveLimit; i++)
            {
                string str = m_macrolist[i] as string;
                if (str == null)
                    continue;
                if (string.Compare(str, strMacroName, true) == 0)
                {
                    //  remove this item
                    m_macrolist.RemoveAt(i);
                    // if no list was selected, set the first list item. 
                    if (this.SelectedMacro == null)
                        ActivateDefaultMacro();
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}

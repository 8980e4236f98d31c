using System;
using System.Windows;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// The plug-in's WPF resources: icons, tool tips and the context menu items
    /// </summary>
    internal static class Module
    {
        /// <summary>
        /// Null until first read; the dictionary is loaded once and then shared by every icon and
        /// tool tip lookup.
        /// </summary>
        private static ResourceDictionary m_resources = null;

        /// <summary>
        /// The resources of Resources.xaml, loaded on first use
        /// </summary>
        internal static ResourceDictionary Resources
        {
            get
            {
                if (null == m_resources)
                {
                    // The pack URI names the assembly, so the file must be built into AcMrUi.
                    m_resources = (ResourceDictionary)Application.LoadComponent(
                        new Uri("/AcMrUi;component/Resources.xaml", UriKind.Relative));
                }
                return m_resources;
            }
        }
    }
}

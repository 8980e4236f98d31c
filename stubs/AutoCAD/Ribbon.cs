// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Ribbon), written from AcMrUi's callers:
// the ribbon palette, plain classes (no WPF).
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    public enum RibbonDockState
    {
        Floating,
        Top,
        Bottom,
        Left,
        Right
    }

    public class RibbonPaletteSet
    {
        public RibbonControl RibbonControl { get; set; }
        public RibbonDockState DockState { get; set; }
        public bool KeepFocus { get; set; }
    }

    public static class RibbonServices
    {
        private static RibbonPaletteSet m_paletteSet = null;

        /// <summary>
        /// The ribbon palette; null while no ribbon is set up
        /// </summary>
        public static RibbonPaletteSet RibbonPaletteSet
        {
            get { return m_paletteSet; }
            set { m_paletteSet = value; }
        }
    }
}

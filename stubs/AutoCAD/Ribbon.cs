// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Ribbon), written from AcMrUi's callers:
// the ribbon palette, plain classes (no WPF).
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    public enum RibbonDockState
    {
        Top,
        Bottom,
        Left,
        Right
    }

    public class RibbonPaletteSet
    {
        public RibbonControl RibbonControl { get; private set; }
        public RibbonDockState DockState { get; private set; }
        public bool KeepFocus { get; set; }
    }

    public static class RibbonServices
    {
        /// <summary>
        /// The ribbon palette: null, as no ribbon is set up here
        /// </summary>
        public static RibbonPaletteSet RibbonPaletteSet
        {
            get { return null; }
        }
    }
}

/*
 * Ribbon item for the action tree; its constructor only sets a tooltip looked up under the key
 * actionTreeToolTip.
 */
using Autodesk.Windows;
using Autodesk.AutoCAD.MacroRecorder;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    public class ActionRecorderTreeViewRibbonItem : Autodesk.Windows.RibbonItem
    {
        public ActionRecorderTreeViewRibbonItem()
        {
            this.ToolTip = AcMrUiUtil.GetToolTip("actionTreeToolTip");
        }
    }
}

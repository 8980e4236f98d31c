/*
 * Base class for the recorder's ribbon buttons. When IsAcMrLoaded is true at construction, it
 * subscribes a virtual handler to UiServices.StateChanged, which subclasses override to react to
 * state events.
 */
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    class MrRibbonButton : RibbonButton
    {
        protected RecordingMode m_mode;

        public MrRibbonButton()
        {
            if (RibbonItemFactory.IsAcMrLoaded)
            {
                // C# sends this virtual call to a subclass override even though that subclass's
                // constructor body has not run yet.
                SetupEventListener();
            }
        }

        public virtual void SetupEventListener()
        {
            UiServices.Instance().StateChanged += new UiStateChangeEventHandler(m_uiServices_StateChanged);
        }

        protected virtual void m_uiServices_StateChanged(object sender, UiStateChangeEventArgs ea)
        {
        }
    }
}

namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// How the Action Macro dialog was closed
    /// </summary>
    public enum ActionMacroDialogResult
    {
        RecordMacro,
        /// <summary>
        /// Also reported when the dialog closes without a successful save.
        /// </summary>
        CancelMacro
    }
}

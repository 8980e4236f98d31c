namespace Autodesk.AutoCAD.MacroRecorderUi
{
    /// <summary>
    /// The answer to a Yes/No question at the command line
    /// </summary>
    public enum YesNoCancelResult
    {
        Yes,
        No,
        Cancel
    }
}

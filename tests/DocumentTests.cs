/*
 * Checks the ui's per-drawing data: unit system variables reaching UnitVars, each drawing's own
 * mode and displayed macro across NEW, switching and CLOSE, and the idle display following a
 * macro's rename and removal.
 */
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.MacroRecorderUi;
using Xunit;

namespace AcMrUi.Tests
{
    /// <summary>
    /// Drawings, unit system variables and macro list changes.
    /// </summary>
    public class DocumentTests
    {
        [Fact]
        public void AUnitVariableChangeReachesUnitVars()
        {
            Session.Reset();
            // Two values in turn, so the check shows UnitVars follows each change and not only the
            // first; the value is kept as text.
            Session.Run("SETVAR LUNITS 4");
            Assert.Equal("4", Session.DocData.UnitVars.LUnits);
            Session.Run("SETVAR LUNITS 2");
            Assert.Equal("2", Session.DocData.UnitVars.LUnits);
        }

        [Fact]
        public void EachDrawingKeepsItsRecorderStateAndDisplay()
        {
            Session.Reset();
            Document recording = Application.DocumentManager.MdiActiveDocument;
            Session.Run("ACTRECORD", "LINE");
            string label = Session.DisplayedMacro;

            Session.Run("NEW");
            Document idle = Application.DocumentManager.MdiActiveDocument;
            Assert.Equal(RecordingMode.Idle, Session.DocData.Mode);
            Assert.NotEqual(label, Session.DisplayedMacro);

            // Making the first drawing active again brings back its recording mode and its starred
            // label.
            Application.DocumentManager.MdiActiveDocument = recording;
            Assert.Equal(RecordingMode.Recording, Session.DocData.Mode);
            Assert.Equal(label, Session.DisplayedMacro);

            Application.DocumentManager.MdiActiveDocument = idle;
            // Closing the idle drawing leaves the recording one active, still showing its own
            // macro; the cancel then runs there.
            Session.Run("CLOSE");
            Assert.Same(recording, Application.DocumentManager.MdiActiveDocument);
            Assert.Equal(label, Session.DisplayedMacro);
            Session.Run("-ACTSTOP", "*Cancel*");
        }

        [Fact]
        public void ARenamedMacroKeepsItsIdleDisplayUnderTheNewName()
        {
            string folder = Session.Reset();
            Session.Record("Before", "LINE");
            MacroProxy proxy = Session.Macros.GetProxy("Before");
            proxy.Name = "After";
            // The Rename flag saves under the proxy's new name, writing the file under that name
            // and moving the display with it.
            Session.Macros.SaveMacro(proxy.Macro, SaveMacroFlag.Rename);

            Assert.True(File.Exists(Path.Combine(folder, "After" + MacroManager.MacroFileExt)));
            Assert.Equal("After", Session.DisplayedMacro);
            Session.Macros.RemoveMacro("After", true);
            Assert.NotEqual("After", Session.DisplayedMacro);
        }

        [Fact]
        public void ARemovedMacroMovesTheIdleDisplayToTheNextRecentOne()
        {
            Session.Reset();
            Session.Record("First", "LINE");
            Session.Record("Second", "CIRCLE");
            Assert.Equal("Second", Session.DisplayedMacro);

            // Removing the most recent macro moves the display to First, the next in the recent
            // list.
            Session.Macros.RemoveMacro("Second", true);
            Assert.Equal("First", Session.DisplayedMacro);
        }
    }
}

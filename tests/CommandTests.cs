/*
 * Drives the plug-in's macro commands through Session, typing scripts at the example host's
 * command line and then checking the recorder, the ui document data, the cursor badge, the macro
 * collection and the files in the ACTRECPATH folder. Each test begins with Session.Reset for a
 * fresh drawing and an empty folder. The host and the services last for the whole process, so a
 * test that leaves recording open ends with -ACTSTOP answered by *Cancel*, which drops the macro
 * instead of leaving the next test recording.
 */
using System.IO;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.MacroRecorderUi;
using Xunit;
using LocalResources = Autodesk.AutoCAD.MacroRecorderUi.LocalResources;

namespace AcMrUi.Tests
{
    /// <summary>
    /// The commands, typed at the example's command line.
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// Counts non-overlapping literal occurrences; escaping keeps punctuation in prompt text
        /// from acting as a pattern, so Count("a.a.a", ".") gives 2 where the bare pattern would
        /// match all 5 characters.
        /// </summary>
        private static int Count(string text, string part)
        {
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        [Fact]
        public void LoadingNotesThatAcMrIsLoaded()
        {
            // The first use of Session runs its static constructor before Reset's body, creating
            // the host and noting whether the ui services existed right after loading.
            Session.Reset();
            Assert.True(RibbonItemFactory.IsAcMrLoaded);
            Assert.True(Session.UiStartedAtLoad);
        }

        [Fact]
        public void ActRecordStartsRecording()
        {
            Session.Reset();
            Session.Run("ACTRECORD");

            Assert.True(Session.Recorder.IsRecording);
            Assert.Equal(RecordingMode.Recording, Session.DocData.Mode);
            Assert.NotNull(AcadCursorBitmapUtil.SupplementalCursorBitmap);
            // A macro being recorded is shown with its name between asterisks; the stop at the end
            // cancels it.
            Assert.Equal("*" + ((IMacroNode)Session.Recorder.RootNode).Name + "*", Session.DisplayedMacro);
            Session.Run("-ACTSTOP", "*Cancel*");
        }

        [Fact]
        public void ActRecordRefusesWhileRecordingWhenDisabledOrWithoutFolder()
        {
            string folder = Session.Reset();
            Session.Run("ACTRECORD");
            INode macro = Session.Recorder.RootNode;
            // A second ACTRECORD while recording is refused, and the macro under way stays the
            // same object.
            Assert.Contains(LocalResources.ACTRECORD_NOTPERMITTED, Session.Run("ACTRECORD"));
            Assert.Same(macro, Session.Recorder.RootNode);
            Session.Run("-ACTSTOP", "*Cancel*");

            RecorderServices.Instance().RecorderFlags = RecorderFlags.Disabled;
            Assert.Contains(LocalResources.ACTRECORD_DISABLED, Session.Run("ACTRECORD"));
            Assert.False(Session.Recorder.IsRecording);
            // The flag is put back before the folder case, so that only the missing folder can
            // cause the last refusal.
            RecorderServices.Instance().RecorderFlags = RecorderFlags.None;

            // The non-recursive delete needs an empty folder, which holds because the first macro
            // was cancelled rather than saved.
            Directory.Delete(folder);
            Session.Run("ACTRECORD");
            Assert.False(Session.Recorder.IsRecording);
        }

        [Fact]
        public void ActRecordRefusesDuringPlayback()
        {
            Session.Reset();
            Session.Record("Played", "LINE");
            // Starts ACTRECORD from inside playback of the saved macro, at the moment a macro node
            // is added, so the refusal under test is the one for playback.
            NodeModifiedEventHandler handler = delegate(object sender, NodeModifiedEventArgs ea)
            {
                if (ea.Node is IMacroNode && NodeModifiedEventArgs.EventId.NodeAdded == ea.Id)
                    Commands.ACTRECORD();
            };
            RecorderServices.Instance().NodeModified += handler;
            string output = Session.Run("Played");
            // RecorderServices is one instance for the process, so the handler is removed before
            // any other test runs.
            RecorderServices.Instance().NodeModified -= handler;

            Assert.Contains(LocalResources.ACTRECORD_NOTPERMITTED_PLAYBACK, output);
            Assert.False(Session.Recorder.IsRecording);
        }

        [Fact]
        public void DashActStopSavesTheNamedMacro()
        {
            string folder = Session.Reset();
            Session.Record("MyMacro", "LINE");

            Assert.False(Session.Recorder.IsRecording);
            Assert.Null(AcadCursorBitmapUtil.SupplementalCursorBitmap);
            // The saved file is the name plus .actm in the folder Reset set as ACTRECPATH.
            Assert.True(File.Exists(Path.Combine(folder, "MyMacro.actm")));
            Assert.Equal("MyMacro", Session.Macros.MRUList[0]);
            Assert.Equal("MyMacro", Session.DisplayedMacro);
            Assert.Equal("LINE", UiServices.Instance().GetCurrentDisplayState().UiMacroNode.Children[0].Label);
        }

        /// <summary>
        /// Refused names: one with a character a name may not hold, a command name and a reserved
        /// Windows device name; each gets the name prompt again, so it shows twice before Good is
        /// saved.
        /// </summary>
        [Theory]
        [InlineData("bad!name")]
        [InlineData("ACTRECORD")]
        [InlineData("CON")]
        public void DashActStopAsksAgainForARefusedName(string refused)
        {
            Session.Reset();
            string output = Session.Run("ACTRECORD", "LINE", "-ACTSTOP", refused, "Good", "Exit");

            Assert.Equal(2, Count(output, LocalResources.ACTSTOP_SPECIFYNAME));
            Assert.Equal("Good", Session.Macros.MRUList[0]);
            Assert.False(Session.Macros.HasMacro(refused));
        }

        [Fact]
        public void DashActStopReplacesAnExistingNameOnYesAndAsksAgainOnNo()
        {
            Session.Reset();
            Session.Record("Twice", "LINE");
            // The name prompt shows once at first and once more after No; the second Twice with
            // Yes replaces the LINE macro, so its first command becomes CIRCLE.
            string output = Session.Run("ACTRECORD", "CIRCLE", "-ACTSTOP", "Twice", "No", "Twice", "Yes", "Exit");

            Assert.Equal(2, Count(output, LocalResources.ACTSTOP_SPECIFYNAME));
            ICommandNode command = (ICommandNode)Session.Macros.GetMacro("Twice", true).Children[0];
            Assert.Equal("CIRCLE", command.CommandNameDisplay);
        }

        [Fact]
        public void DashActStopCancelledDropsTheMacro()
        {
            string folder = Session.Reset();
            Session.Run("ACTRECORD", "LINE");
            // The name is read before cancelling, while the root node is still that macro.
            string name = ((IMacroNode)Session.Recorder.RootNode).Name;
            Session.Run("-ACTSTOP", "*Cancel*");

            Assert.False(Session.Recorder.IsRecording);
            Assert.False(Session.Macros.HasMacro(name));
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void DashActStopKeepsDescriptionAndSettingsInTheSavedMacro()
        {
            string folder = Session.Reset();
            // After the name, the three answers to Setting go in order to RestoreViewAtInput,
            // RestoreViewAfterPlayback and CheckInconsistency, as the checks below show.
            Session.Run("ACTRECORD", "LINE", "-ACTSTOP", "Described",
                "Description", "Draws a line", "Setting", "Yes", "No", "Yes", "Exit");
            // Moves ACTRECPATH away and back to the folder, so the macro checked is the one found
            // in the folder after the change.
            Session.Run("SETVAR ACTRECPATH " + Path.GetTempPath(), "SETVAR ACTRECPATH " + folder);

            IMacroNode macro = Session.Macros.GetMacro("Described", true);
            Assert.Equal("Draws a line", macro.MacroDescription);
            Assert.True(macro.RestoreViewAtInput);
            Assert.False(macro.RestoreViewAfterPlayback);
            Assert.True(macro.CheckInconsistency);
        }

        [Fact]
        public void DashActStopWithoutPromptForNameSavesTheDefaultName()
        {
            string folder = Session.Reset();
            // ACTUI 2, in place of Reset's 6, has -ACTSTOP save without asking for a name; the
            // default name is read while still recording.
            Session.Run("SETVAR ACTUI 2", "ACTRECORD", "LINE");
            string name = ((IMacroNode)Session.Recorder.RootNode).Name;
            string output = Session.Run("-ACTSTOP");

            Assert.DoesNotContain(LocalResources.ACTSTOP_SPECIFYNAME, output);
            Assert.True(File.Exists(Path.Combine(folder, name + MacroManager.MacroFileExt)));
        }

        [Fact]
        public void DashActUserMessageAddsTheMessage()
        {
            Session.Reset();
            Session.Run("ACTRECORD", "-ACTUSERMESSAGE", "Hello there");

            IUserMessageNode message = (IUserMessageNode)Session.Recorder.RootNode.Children[0];
            Assert.Equal("Hello there", message.Message);
            Session.Run("-ACTSTOP", "*Cancel*");
        }

        [Fact]
        public void DashActUserMessageRefusesAnEmptyMessageAndWhenNotRecording()
        {
            Session.Reset();
            string output = Session.Run("-ACTUSERMESSAGE");
            // Outside recording the command is refused, with its own name in the message.
            Assert.Contains(string.Format(LocalResources.COMMAND_NOTPERMITTED, "-ACTUSERMESSAGE"), output);

            // An empty line given as the message adds no node.
            Session.Run("ACTRECORD", "-ACTUSERMESSAGE", "");
            Assert.Empty(Session.Recorder.RootNode.Children);
            Session.Run("-ACTSTOP", "*Cancel*");
        }

        [Fact]
        public void ActUserInputPausesTheNextRecordedAction()
        {
            Session.Reset();
            // The apostrophe starts ACTUSERINPUT transparently; Yes marks only the next recorded
            // action, so LINE pauses and CIRCLE doesn't.
            Session.Run("ACTRECORD", "'ACTUSERINPUT", "Yes", "LINE", "CIRCLE");

            Assert.True(Session.Recorder.RootNode.Children[0].PauseForUserInput);
            Assert.False(Session.Recorder.RootNode.Children[1].PauseForUserInput);
            Session.Run("-ACTSTOP", "*Cancel*");
        }

        [Fact]
        public void ActUserInputRefusesWhenNotTransparentAndIsTakenBackOnNo()
        {
            Session.Reset();
            // Started plainly, not transparently, it gets the invalid subprompt and nothing is
            // marked to pause.
            string output = Session.Run("ACTRECORD", "ACTUSERINPUT");
            Assert.Contains(LocalResources.ACTUSERINPUT_INVALID_SUBPROMPT, output);
            Assert.False(Session.Recorder.PauseNextRecordedNode);

            Session.Run("'ACTUSERINPUT", "No", "LINE");
            Assert.False(Session.Recorder.RootNode.Children[0].PauseForUserInput);
            Session.Run("-ACTSTOP", "*Cancel*");
        }

        [Fact]
        public void PlaybackSwitchesTheUiAndBack()
        {
            Session.Reset();
            Session.Record("Played", "LINE");
            RecordingMode mode = RecordingMode.Idle;
            bool cursor = false;
            string shown = null;
            // Samples the mode, the cursor badge and the shown macro at each node added during
            // playback, since they are reset once Run returns.
            NodeModifiedEventHandler handler = delegate(object sender, NodeModifiedEventArgs ea)
            {
                if (NodeModifiedEventArgs.EventId.NodeAdded != ea.Id)
                    return;
                mode = Session.DocData.Mode;
                cursor = null != AcadCursorBitmapUtil.SupplementalCursorBitmap;
                shown = Session.DisplayedMacro;
            };
            RecorderServices.Instance().NodeModified += handler;
            string output = Session.Run("Played");
            RecorderServices.Instance().NodeModified -= handler;

            Assert.Contains("LINE", output);
            Assert.Equal(RecordingMode.Playback, mode);
            Assert.True(cursor);
            Assert.Equal("Played", shown);
            // After playback the drawing is idle and the badge is cleared, but the played macro
            // stays shown.
            Assert.Equal(RecordingMode.Idle, Session.DocData.Mode);
            Assert.Null(AcadCursorBitmapUtil.SupplementalCursorBitmap);
            Assert.Equal("Played", Session.DisplayedMacro);
        }
    }
}

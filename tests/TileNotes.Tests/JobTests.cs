/*
 * Drives TileNotes end to end through the console start. Each test feeds a new Phone user lines in
 * the start's syntax (tap, type, select, menu, back, answer, photo, tiles, open), then checks the
 * printed pages, the tile list, the stored notes and the settings. The assertions match the
 * start's print format: a page opens with "--- " and its URI, and an element shows as its type,
 * "#name", quoted text and bracketed states, with " (collapsed)" at the end when hidden. The first
 * Run of a phone ends on the guide and the next on the editor, so most tests begin with a bare Run
 * to get past the guide.
 */
using System.IO;
using System.Runtime.Serialization;
using MelveNia.TileNotes;
using Xunit;
using static TileNotes.Tests.Phone;

namespace TileNotes.Tests
{
    /// <summary>One test a job of design.md, each on a new phone through the start, as the user acts.</summary>
    public class JobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so each test starts on its own Phone.
        /// </summary>
        private readonly Phone _phone = new Phone();

        [Fact]
        public void LaunchOpensGuideThenRecentNoteThenListWhenSet()
        {
            // On first launch the guide comes first. The second launch opens the editor, and the
            // "\n" right after the name means the front box printed no text.
            Assert.StartsWith("--- /Views/HelpView.xaml", Last(_phone.Run()));
            Assert.Contains("TextBox #FrontTextBox\n", Last(_phone.Run()));
            // Saving a note and then turning on start with note list: the settings run must still
            // show the saved "Recent" note in the editor, and the launch after it opens the list.
            _phone.Run("type FrontTextBox Recent", "menu save to tile");
            Assert.Contains("TextBox #FrontTextBox \"Recent\"", _phone.Run("menu settings", "tap Start with note list"));
            Assert.StartsWith("--- /Views/NotesListView.xaml", Last(_phone.Run()));
        }

        [Fact]
        public void SavingANoteStoresItsTileImagesAndUpdatesTheAppTile()
        {
            _phone.Run();
            // tile 1 is the app tile at "/", and its front and back images are named after note 1.
            // The page left after saving is the notes list.
            string output = _phone.Run("type FrontTextBox Front words", "tap Add back tile", "type BackTextBox Back words", "menu save to tile", "tiles");
            Assert.Contains("tile 1: / front=isostore:/Shared/ShellContent/1_Front.jpg back=isostore:/Shared/ShellContent/1_Back.jpg", output);
            Assert.StartsWith("--- /Views/NotesListView.xaml", Last(output));
            Assert.Equal("Front words", Value(_phone.Note(1), "FrontText"));
            Assert.Equal("Back words", Value(_phone.Note(1), "BackText"));
            // Settings keep each value as a type-tagged pair, so the expected text includes the
            // runtime's type name.
            Assert.Contains("\"CurrentTile\":[\"System.Int32, System.Private.CoreLib\",\"1\"]", _phone.Settings);
            AssertJpeg(Path.Combine(_phone.Store, "Shared/ShellContent/1_Front.jpg"));
            AssertJpeg(Path.Combine(_phone.Store, "Shared/ShellContent/1_Back.jpg"));
        }

        [Fact]
        public void StylingASideAppliesToBothRevertsAndRemovesTheBack()
        {
            _phone.Run();
            // Opens the front preview's settings and picks Red, Largest and Arial. It then copies
            // them to the back, leaves the panel with back, and saves.
            string output = _phone.Run("type FrontTextBox Styled", "tap Add back tile", "tap FrontTilePreview",
                "select ColorPicker Red", "select SizePicker Largest", "select FontPicker Arial", "tap Apply to both sides",
                "back", "menu save to tile");
            Assert.Contains("StackPanel #TileSettings (collapsed)", output);
            var note = _phone.Note(1);
            // Largest is stored as 72, and the back side takes the same three values as the front.
            Assert.Equal(new[] { "Red", "72", "Arial", "Red", "72", "Arial" }, new[] { Value(note, "FrontTextColor"), Value(note, "FrontTextSize"),
                Value(note, "FrontTextFont"), Value(note, "BackTextColor"), Value(note, "BackTextSize"), Value(note, "BackTextFont") });

            // Revert resets only the front to Black, 42 and FreeScript, while the back keeps Red.
            // Removing the back sets HasBackTile to false, and the text stays.
            _phone.Run("tap FrontTilePreview", "tap Revert to defaults", "tap Remove back tile", "menu save to tile");
            note = _phone.Note(1);
            Assert.Equal(new[] { "false", "Black", "42", "FreeScript", "Red", "Styled" }, new[] { Value(note, "HasBackTile"), Value(note, "FrontTextColor"),
                Value(note, "FrontTextSize"), Value(note, "FrontTextFont"), Value(note, "BackTextColor"), Value(note, "FrontText") });
        }

        [Fact]
        public void NewNoteAndOpeningANoteByIdFromTheListOrItsTile()
        {
            _phone.Run();
            // "tap One" is matched by the note's text in the list and opens the editor by ?id=1. A
            // new note instead opens with ?new.
            string output = _phone.Run("type FrontTextBox One", "menu save to tile", "menu new note", "type FrontTextBox Two", "menu save to tile", "tap One");
            Assert.Contains("--- /Views/EditNoteView.xaml?new\nEditNoteView", output);
            Assert.StartsWith("--- /Views/EditNoteView.xaml?id=1", Last(output));
            Assert.Contains("TextBox #FrontTextBox \"One\"", Last(output));
            Assert.Equal("Two", Value(_phone.Note(2), "FrontText"));

            // Two, saved last, has its add pin collapsed. Find skips collapsed elements, so "tap
            // add pin" pins One as a second tile, and opening tile 2 reaches id=1.
            _phone.Run("menu notes", "tap add pin");
            output = _phone.Run("open 2");
            Assert.StartsWith("--- /Views/EditNoteView.xaml?id=1", Last(output));
            Assert.Contains("TextBox #FrontTextBox \"One\"", Last(output));
        }

        [Fact]
        public void NotesListDeletesPinsFlipsAndHidesAddPin()
        {
            _phone.Run();
            _phone.Run("type FrontTextBox First", "tap Add back tile", "type BackTextBox Back", "menu save to tile", "menu new note", "type FrontTextBox Second", "menu save to tile");
            string list = Last(_phone.Run("menu notes"));
            // The newest note is listed first.
            Assert.True(list.IndexOf("\"Second\"") < list.IndexOf("\"First\""));
            // The add pin in Second's row, before "First", is collapsed, and the one after it is
            // shown.
            Assert.Contains("Button #AddPinButton \"add pin\" (collapsed)", list.Substring(0, list.IndexOf("\"First\"")));
            Assert.Contains("Button #AddPinButton \"add pin\"\n", list.Substring(list.IndexOf("\"First\"")));
            Assert.Contains("Grid #BackSide (collapsed)", list);

            // "pin 2" taps the second "pin" shown, which is in First's row, so the app tile takes
            // note 1's images. First then moves to the top, and its flip is the first one found.
            string output = _phone.Run("menu notes", "tap pin 2", "tiles", "tap add pin", "tap flip", "tap flip back");
            Assert.Contains("tile 1: / front=isostore:/Shared/ShellContent/1_Front.jpg", output);
            // Cutting the output at the last "--- " leaves the page printed after "tap flip" as
            // the last page. That page shows First's back text in place of its front.
            string flipped = Last(output.Substring(0, output.LastIndexOf("--- ")));
            Assert.Contains("TextBlock #BackText \"Back\"", flipped);
            Assert.Contains("ToggleButton #FlipButtonAlternative \"flip back\"\n", flipped);
            Assert.DoesNotContain("\"First\"", flipped);
            list = Last(output);
            Assert.True(list.IndexOf("\"First\"") < list.IndexOf("\"Second\""));
            Assert.DoesNotContain("\"Back\"", list);
            Assert.Contains("\"CurrentTile\":[\"System.Int32, System.Private.CoreLib\",\"1\"]", _phone.Settings);

            // "answer cancel" queues one reply, which the first delete dialog takes, so that
            // delete keeps the note. The second delete removes First, which is listed first after
            // the pin.
            output = _phone.Run("menu notes", "answer cancel", "tap delete", "tap delete");
            Assert.Contains("dialog: 删除？", output);
            Assert.Contains("\"Second\"", Last(output));
            Assert.DoesNotContain("\"First\"", Last(output));
        }

        [Fact]
        public void ClearingTheAppTileGivesABlankImageOrTheThemeBackground()
        {
            _phone.Run();
            // With the default background, clearing writes Blank.jpg as the front. With the Theme
            // background the front is Empty as well.
            Assert.Contains("tile 1: / front=isostore:/Shared/ShellContent/Blank.jpg back=Empty", _phone.Run("menu notes", "menu clear tile", "tiles"));
            AssertJpeg(Path.Combine(_phone.Store, "Shared/ShellContent/Blank.jpg"));
            string output = _phone.Run("menu settings", "select BackgroundPicker Theme", "menu close", "menu notes", "menu clear tile", "tiles");
            Assert.Contains("tile 1: / front=Empty back=Empty", output);
        }

        [Fact]
        public void ImportingOldNotesAsksOnceAndCreatesNotesWithTheDefaultLook()
        {
            _phone.Run();
            // Puts an old-format Notes.xml, a DataContract list of Note with only Id and Text,
            // into the store before the list opens.
            using (var file = File.Create(Path.Combine(_phone.Store, "Notes.xml")))
                new DataContractSerializer(typeof(System.Collections.ObjectModel.ObservableCollection<Note>)).WriteObject(file,
                    new System.Collections.ObjectModel.ObservableCollection<Note> { new Note { Id = 7, Text = "Old one" }, new Note { Id = 9, Text = "Old two" } });
            string output = _phone.Run("menu notes");
            Assert.Contains("dialog: Import Notes?", output);
            // The imported notes read back as notes 1 and 2 rather than as 7 and 9. They get the
            // default look, with no back, black text and a yellow background.
            Assert.Equal(new[] { "Old one", "false", "Black", "Yellow" }, new[] { Value(_phone.Note(1), "FrontText"), Value(_phone.Note(1), "HasBackTile"),
                Value(_phone.Note(1), "FrontTextColor"), Value(_phone.Note(1), "FrontBackground") });
            Assert.Equal("Old two", Value(_phone.Note(2), "FrontText"));
            AssertJpeg(Path.Combine(_phone.Store, "Shared/ShellContent/2_Front.jpg"));
            // A second visit to the list asks nothing, so the import is offered once.
            Assert.DoesNotContain("dialog:", _phone.Run("menu notes"));
        }

        [Fact]
        public void AFailedImportKeepsLastErrorSaysSoAndNeverAsksAgain()
        {
            _phone.Run();
            // Text that is not a note list fails the import. The dialog shows the check error, and
            // LastError keeps the "Import Failed: " message.
            File.WriteAllText(Path.Combine(_phone.Store, "Notes.xml"), "not a note");
            Assert.Contains("dialog: : " + Utility.CheckForNotesError, _phone.Run("menu notes"));
            Assert.Contains("\"LastError\":[\"System.String, System.Private.CoreLib\",\"Import Failed: ", _phone.Settings);
            Assert.DoesNotContain("dialog:", _phone.Run("menu notes"));
        }

        [Fact]
        public void SettingsAreKeptAcrossRunsAndNewNotesTakeThem()
        {
            _phone.Run();
            // Changes the defaults: White text and a back tile. Then on the Back tab it sets the
            // Segoe font and the Smallest size.
            _phone.Run("menu settings", "select ColorPicker White", "tap Add back tile", "tap Back", "select FontPicker Segoe", "select SizePicker Smallest", "menu close");
            string output = _phone.Run("menu settings", "tap Front");
            // White is the picker's second colour, so reopening settings prints it as [selected
            // 2].
            Assert.Contains("ListBox #ColorPicker [selected 2]", Last(output));
            output = _phone.Run("type FrontTextBox Defaults", "menu save to tile");
            var note = _phone.Note(1);
            // A new note takes the stored defaults, with Smallest kept as 20.
            Assert.Equal(new[] { "White", "true", "Segoe", "20" }, new[] { Value(note, "FrontTextColor"), Value(note, "HasBackTile"), Value(note, "BackTextFont"), Value(note, "BackTextSize") });
        }

        [Fact]
        public void AboutShowsTrialVersionSendsFeedbackAndOpensTheStore()
        {
            _phone.Run();
            // Feedback and the two store buttons leave the app, and the device logs what they
            // open. User Guide then shows help, and two closes lead back to the editor.
            string output = _phone.Run("menu about", "tap Feedback", "tap Review", "tap Upgrade", "tap User Guide", "menu close", "menu close");
            Assert.Contains("TextBlock \"版本 1.0\"", output);
            Assert.Contains("e-mail to support@notes-support.example, subject Tile Notes Support:", output);
            // The feedback mail body carries the version marked TRIAL and an empty last error.
            Assert.Contains("Version: 1.0.0.0 TRIAL\nLast Error: \nN/A\n", output);
            Assert.Contains("store: review this app", output);
            Assert.Contains("store: this app's details", output);
            Assert.Contains("--- /Views/HelpView.xaml", output);
            Assert.StartsWith("--- /Views/EditNoteView.xaml", Last(output));
        }

        [Fact]
        public void HelpClosesToTheEditorOnFirstRun()
        {
            // On a new phone this Run is the first launch, so closing the guide goes straight to
            // the editor.
            Assert.StartsWith("--- /Views/EditNoteView.xaml", Last(_phone.Run("menu close")));
        }

        [Fact]
        public void LockScreenStoresTheComposedWallpaper()
        {
            _phone.Run();
            string photo = Path.Combine(_phone.Home, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            // Picks position 4, sets the file as the photo to choose, takes it as the background
            // and saves the composed wallpaper.
            string output = _phone.Run("type FrontTextBox Lock", "menu lock screen", "tap ButtonPosition4", "photo " + photo, "tap Choose background", "menu save");
            Assert.Contains("Image #ImagePosition4 [picture]", Last(output));
            Assert.Contains("Image #BackgroundImage [picture]", Last(output));
            // After saving, the Popup panel prints without " (collapsed)".
            Assert.Contains("StackPanel #Popup\n", Last(output));
            Assert.Equal("Lock", Value(_phone.Note(1), "FrontText"));
            string wallpaper = Path.Combine(_phone.Home, "Pictures", "TileNotesWallpaper.jpg");
            AssertJpeg(wallpaper);
            // The wallpaper goes into the device's Pictures folder under the phone's home.
            Assert.Contains("picture saved: " + wallpaper, output);
            // A second save followed by OK on the popup returns to the editor.
            Assert.StartsWith("--- /Views/EditNoteView.xaml", Last(_phone.Run("menu lock screen", "menu save", "tap OK")));
        }

        [Fact]
        public void TrialShowsAds()
        {
            // The device starts as a trial, so the editor shown after the guide holds the ad
            // control.
            Assert.Contains("AdControl #AdControl", _phone.Run("menu close"));
        }

        [Fact]
        public void AnUnhandledExceptionIsKeptAsLastErrorAndTheFatalMessageShows()
        {
            // Opening the lock screen page without a tile id throws, and the unhandled error shows
            // the fatal message. The error is kept as LastError, which the feedback mail later
            // includes.
            string output = _phone.Run("open /Views/LockScreenView.xaml");
            Assert.Contains("dialog: " + Utility.UnrecoverableErrorTitle + ": " + Utility.UnrecoverableErrorMessage, output);
            Assert.Contains("Page require a tile id", _phone.Run("menu close", "menu about", "tap Feedback"));
        }
    }
}

/*
 * Tests in the test process run against the store that the module initializer sets up under a
 * fresh temporary data folder, and they share the static state in Utility. Parallel runs are
 * turned off for the assembly, so each test sees only what earlier tests left behind. The
 * constructor clears the note list, but stored values such as CurrentTile and pinned tiles carry
 * over, so each test sets the values it reads.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using MelveNia.TileNotes;
using MelveNia.TileNotes.Converters;
using MelveNia.TileNotes.ViewModels;
using MelveNia.TileNotes.Views;
using Xunit;

namespace TileNotes.Tests
{
    /// <summary>The rules the jobs rest on, in this process on a store of its own.</summary>
    public class RuleTests
    {
        public RuleTests()
        {
            // Recent is static, so it is cleared before each test to make order and NextId
            // assertions start from an empty list.
            Utility.Notes.Recent.Clear();
        }

        [Fact]
        public void AppendingReplacesTheNoteWithTheSameIdAndNextIdFollowsTheHighest()
        {
            // With no notes, NextId starts at 1.
            Assert.Equal(1, Utility.Notes.NextId);
            Utility.Notes.AppendNote(new TileNote { Id = 4, FrontText = "old" });
            Utility.Notes.AppendNote(new TileNote { Id = 2 });
            Utility.Notes.AppendNote(new TileNote { Id = 4, FrontText = "new" });
            // Appending id 4 again drops the old entry and adds the new one at the end, so the
            // order 4, 2 becomes 2, 4.
            Assert.Equal(new[] { 2, 4 }, Utility.Notes.Recent.Select(n => n.Id));
            Assert.Equal("new", Utility.Notes.Recent.Last().FrontText);
            // NextId is the highest id plus one, so it is 4 + 1 = 5, not the count of two notes
            // plus one.
            Assert.Equal(5, Utility.Notes.NextId);
        }

        [Fact]
        public void SavingAPinnedNoteKeepsTheCurrentNoteOnTopAndAnUnpinnedOneBecomesCurrent()
        {
            foreach (var id in new[] { 11, 12, 13 })
                Utility.Notes.AppendNote(new TileNote { Id = id });
            Utility.Notes.AddTile(12);
            Utility.Storage.StoreValue("CurrentTile", 11);

            // Note 12 is pinned, so saving it leaves the order 11, 12, 13 as it is, and 11 stays
            // current.
            Utility.Notes.SaveTile(new TileNote { Id = 12 });
            Assert.Equal(new[] { 11, 12, 13 }, Utility.Notes.Recent.Select(n => n.Id));
            Assert.True(Utility.Notes.IsCurrentTile(11));

            // Note 13 is not pinned, so it moves to the front and becomes the current tile.
            Utility.Notes.SaveTile(new TileNote { Id = 13 });
            Assert.Equal(new[] { 13, 11, 12 }, Utility.Notes.Recent.Select(n => n.Id));
            Assert.True(Utility.Notes.IsCurrentTile(13));
        }

        [Fact]
        public void AddPinIsHiddenForTheCurrentAndPinnedNotesOnly()
        {
            Utility.Notes.AppendNote(new TileNote { Id = 22 });
            Utility.Notes.AddTile(22);
            Utility.Storage.StoreValue("CurrentTile", 21);
            var converter = new NoteToAddPinVisibilityConverter();
            // 21 is current and 22 is pinned, so both are collapsed; 23 is neither, and "none" is
            // not an int id, so both are visible.
            Assert.Equal(new object[] { Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Visible },
                new object[] { 21, 22, 23, "none" }.Select(id => converter.Convert(id, typeof(Visibility), null, null)));
        }

        [Fact]
        public void EditorBackgroundThemeIsNoColourAndOtherIndexesNameTheColour()
        {
            var editor = new EditNoteViewModel { CurrentTileSide = TileSide.Front };
            // Index 0 means the theme colour, which is stored as a null background.
            editor.Background = 0;
            Assert.Null(editor.FrontTile.Background);
            Assert.Equal(0, editor.Background);
            editor.Background = 6;
            Assert.Equal("Blue", editor.FrontTile.Background);
            Assert.Equal(6, editor.Background);
        }

        [Fact]
        public void DefaultFontChangeKeepsTheSizeIndexAndIsStored()
        {
            var settings = SettingsViewModel.GetSettingsViewModel();
            settings.CurrentTileSide = TileSide.Back;
            settings.Font = (int)TileFont.FreeScript;
            settings.Size = 5;
            // FreeScript at size index 5 gives 80. Switching to Segoe keeps index 5, which gives
            // 64, and both the new size and font are stored.
            Assert.Equal(80, settings.TextSizeBack);
            settings.Font = (int)TileFont.Segoe;
            Assert.Equal(64, settings.TextSizeBack);
            Assert.Equal(64, Utility.Storage.GetStoredValue("TextSizeBack", 0));
            Assert.Equal(TileFont.Segoe, Utility.Storage.GetStoredValue("FontBack", TileFont.Arial));
        }

        [Fact]
        public void AStoredValueOfAnotherTypeReadsAsTheDefault()
        {
            Utility.Storage.StoreValue("Mixed", "text");
            // The value was stored as a string, so reading it with an int default gives back the
            // default, 5.
            Assert.Equal(5, Utility.Storage.GetStoredValue("Mixed", 5));
        }

        [Fact]
        public void TheFullLicenceRemovesTheAds()
        {
            var isTrial = typeof(Utility.Application).GetField("_isTrial", BindingFlags.NonPublic | BindingFlags.Static);
            WindowsPhone.Device.Trial = false;
            // Clearing the cached _isTrial field makes the next read take the licence from
            // Device.Trial again.
            isTrial.SetValue(null, null);
            try
            {
                new global::TileNotes.App();
                // A null Parent shows the ad control was taken out of the view.
                Assert.Null(((FrameworkElement)new EditNoteView().FindName("AdControl")).Parent);
                Assert.Null(((FrameworkElement)new NotesListView().FindName("AdControl")).Parent);
                Assert.DoesNotContain("TRIAL", Utility.Application.GetAssemblyVersion());
            }
            finally
            {
                // The trial flag is restored and the cache is cleared again, so later tests see a
                // trial licence.
                WindowsPhone.Device.Trial = true;
                isTrial.SetValue(null, null);
            }
        }
    }
}

/*
 * Shows the recent tiles and maps each tile action to Utility.Notes, then republishes
 * notifications for the tiles it changed. On a visit where the stored import check is still on,
 * older notes are imported first. Import and ClearTile both make tile images the same way: they
 * bind a TileViewModel to TilePreview, snapshot it with WriteableBitmap and save the snapshot
 * through Utility.Storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Controls;
using MelveNia.TileNotes.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using MelveNia.TileNotes.ViewModels;
using System.Windows.Controls;

namespace MelveNia.TileNotes.Views
{
    public partial class NotesListView : PhoneApplicationPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NotesListView()
        {
            InitializeComponent();

            // Only non-trial installs lose the ad, and only when its parent is a Grid; otherwise
            // the AdControl stays in place.
            if (! Utility.Application.IsTrial)
            {
                //Remove ad stuff
                var adcontrolsparent = AdControl.Parent as Grid;
                if( adcontrolsparent != null )
                    adcontrolsparent.Children.Remove(AdControl);
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The default is true, so a visit with no stored value runs the import. ImportNotes
            // stores false in its finally block, so the prompt comes at most once, whether the
            // user confirms, cancels or the import fails.
            var check = Utility.Storage.GetStoredValue<bool>(Utility.CheckForImportSetting, true);
            if (check == true)
                ImportNotes();

            // Bound after the import so that any imported notes appear in the list.
            RecentTiles.ItemsSource = Utility.Notes.Recent;
            base.OnNavigatedTo(e);
        }

        void DeleteTile(object sender, TileEventArgs e)
        {
            Utility.Notes.RemoveNote(e.Id);
        }

        void PinTile(object sender, TileEventArgs e)
        {
            // The current first recent tile is captured before pinning, so both it and the newly
            // pinned note republish their notifications.
            var lastTile = Utility.Notes.Recent.FirstOrDefault();
            var note = Utility.Notes.PinTile(e.Id);

            if (lastTile != null)
                lastTile.PublishNotifications();

            note.PublishNotifications();
        }

        void AddTile(object sender, TileEventArgs e)
        {
            var tileNote = Utility.Notes.AddTile(e.Id);
            tileNote.PublishNotifications();
        }

        void EditTile(object sender, TileEventArgs e)
        {
            // The edit page gets the note's id in the query string; AddNew passes a bare "new" key
            // with no value instead.
            NavigationService.Navigate(new Uri("/Views/EditNoteView.xaml?id=" + e.Id, UriKind.Relative));
        }

        void AddNew(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/EditNoteView.xaml?new" , UriKind.Relative));
        }

        void ShowSettings(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/SettingsView.xaml", UriKind.Relative));
        }

        void ShowAbout(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/AboutView.xaml", UriKind.Relative));
        }

        void ClearTile(object sender, EventArgs e)
        {
            var settings = SettingsViewModel.GetSettingsViewModel();

            // A "Theme" background needs no rendered image. Any other background is rendered blank
            // with the front settings and saved to Blank.jpg before pinning, so the image exists
            // when PinBlankTile(false) runs.
            if (settings.BackgroundFront == "Theme")
                Utility.Notes.PinBlankTile(true);
            else
            {
                var tile = new TileViewModel() { Text = "", TextColor = settings.TextColorFront, TextSize = settings.TextSizeFront, Font = settings.FontFront, Background = settings.BackgroundFront };
                TilePreview.DataContext = tile;
                // The snapshot includes TilePreview's current RenderTransform.
                var image = new WriteableBitmap(TilePreview, TilePreview.RenderTransform);
                Utility.Storage.SaveTileImage(image, "Shared/ShellContent/Blank.jpg");

                Utility.Notes.PinBlankTile(false);
            }
        }

        void ImportNotes()
        {
            try
            {
                var notes = Note.GetNotes();
                // A null result means there is nothing to import, and no prompt is shown.
                if (notes != null)
                {
                    var result = MessageBox.Show(Utility.CheckForNotesMessage, Utility.CheckForNotesHeader, MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        var settingsViewModel = SettingsViewModel.GetSettingsViewModel();
                        foreach (var item in notes)
                        {
                            // Each old note keeps only its text; colour, size, font and background
                            // come from the current front settings.
                            var tile = new TileViewModel() { Text = item.Text, TextColor = settingsViewModel.TextColorFront, TextSize = settingsViewModel.TextSizeFront, Font = settingsViewModel.FontFront, Background = settingsViewModel.BackgroundFront };
                            
                            TilePreview.DataContext = tile;
                            var image = new WriteableBitmap(TilePreview, TilePreview.RenderTransform);

                            // The back side copies the front style with empty text, and
                            // HasBackTile is false.
                            var tileNote = new TileNote()
                            {
                                Id = Utility.Notes.NextId,
                                HasBackTile = false,
                                FrontText = tile.Text, FrontTextColor = tile.TextColor, FrontTextSize = tile.TextSize, FrontTextFont = tile.Font, FrontBackground = tile.Background,
                                BackText = "", BackTextColor = tile.TextColor, BackTextSize = tile.TextSize, BackTextFont = tile.Font, BackBackground = tile.Background
                            };

                            // The note is appended before its image is saved. Notes appended
                            // before an exception stay in place, because nothing is rolled back.
                            Utility.Notes.AppendNote(tileNote);
                            Utility.Storage.SaveTileImage(image, tileNote.FrontTileFileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message, with a prefix, is kept under the last-error setting,
                // while the user sees only a generic message.
                Utility.Storage.StoreValue(Utility.LastErrorSetting, Utility.CheckForNotesLastErrorPrefix + ex.Message);
                MessageBox.Show(Utility.CheckForNotesError);
            }
            finally
            {
                Utility.Storage.StoreValue(Utility.CheckForImportSetting, false);
            }
        }
     }
}

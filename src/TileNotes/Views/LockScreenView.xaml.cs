/*
 * Composes a lock screen wallpaper from a note's saved front tile image and an optional background
 * photo, then renders the Wallpaper element to a JPEG in the phone's media library. The tile image
 * is read from isolated storage on the first navigation and kept in _tileImage; the position
 * buttons move that one image between slots 1, 2 and 4, showing the buttons of empty slots and
 * hiding the filled one's. Saving hides the guide labels and buttons, writes the picture and shows
 * a confirmation popup that OK or Back dismisses.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;

namespace MelveNia.TileNotes.Views
{
    public partial class LockScreenView : PhoneApplicationPage
    {
        /// <summary>
        /// Loaded once from storage and shared by every position button.
        /// </summary>
        private BitmapImage _tileImage;

        public LockScreenView()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Skipped once the image is loaded, so returning to this page, for instance from the
            // photo chooser, keeps the chosen slot and background.
            if (_tileImage == null)
            {
                // A missing id and a non-numeric id both throw InvalidOperationException instead
                // of showing an empty page.
                if (NavigationContext.QueryString.ContainsKey("id"))
                {
                    int id;
                    if (int.TryParse(NavigationContext.QueryString["id"], out id))
                    {
                        string tileFileName = Utility.Notes.GetTileImageFileName(id, TileSide.Front);
                        using (var appStorage = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // FileMode.Open requires the file to exist already; EditNoteView saves
                            // the note before navigating here so that it does.
                            using (var fileStream = appStorage.OpenFile(tileFileName, FileMode.Open, FileAccess.Read))
                            {
                                _tileImage = new BitmapImage();
                                _tileImage.SetSource(fileStream);
                            }
                        }
                        // The image starts in slot 1, whose button is hidden because that slot is
                        // filled.
                        ImagePosition1.Source = _tileImage;
                        ButtonPosition1.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        throw new InvalidOperationException("Invalid tile id");
                    }
                }
                else
                {
                    throw new InvalidOperationException("Page require a tile id");
                }
            }
        }
        #region UI Events

        private void ButtonPosition1_Click(object sender, RoutedEventArgs e)
        {
            ImagePosition1.Source = _tileImage;
            ButtonPosition1.Visibility = Visibility.Collapsed;

            ImagePosition2.Source = null;
            ButtonPosition2.Visibility = Visibility.Visible;

            ImagePosition4.Source = null;
            ButtonPosition4.Visibility = Visibility.Visible;
        }

        private void ButtonPosition2_Click(object sender, RoutedEventArgs e)
        {
            ImagePosition1.Source = null;
            ButtonPosition1.Visibility = Visibility.Visible;

            ImagePosition2.Source = _tileImage;
            ButtonPosition2.Visibility = Visibility.Collapsed;

            ImagePosition4.Source = null;
            ButtonPosition4.Visibility = Visibility.Visible;
        }

        private void ButtonPosition3_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other position buttons, this one places the image in no slot: it clears
            // slots 1, 2 and 4 and shows all their buttons.
            ImagePosition1.Source = null;
            ButtonPosition1.Visibility = Visibility.Visible;

            ImagePosition2.Source = null;
            ButtonPosition2.Visibility = Visibility.Visible;

            ImagePosition4.Source = null;
            ButtonPosition4.Visibility = Visibility.Visible;
        }

        private void ButtonPosition4_Click(object sender, RoutedEventArgs e)
        {
            ImagePosition1.Source = null;
            ButtonPosition1.Visibility = Visibility.Visible;

            ImagePosition2.Source = null;
            ButtonPosition2.Visibility = Visibility.Visible;

            ImagePosition4.Source = _tileImage;
            ButtonPosition4.Visibility = Visibility.Collapsed;
        }

        private void Save(object sender, EventArgs e)
        {
            // First hide the day and position selection stuff.
            Text1.Visibility = Visibility.Collapsed;
            Text2.Visibility = Visibility.Collapsed;
            Text3.Visibility = Visibility.Collapsed;
            Text4.Visibility = Visibility.Collapsed;
            ButtonPosition1.Visibility = Visibility.Collapsed;
            ButtonPosition2.Visibility = Visibility.Collapsed;
            ButtonPosition3.Visibility = Visibility.Collapsed;
            ButtonPosition4.Visibility = Visibility.Collapsed;

            // Now, build the bitmap we need.
            WriteableBitmap bitmap = new WriteableBitmap(Wallpaper, null);

            // And note save to it
            using (MemoryStream stream = new MemoryStream()) 
            {
                // Encoded at 480 by 800, orientation 0, quality 100; the stream is then rewound
                // because writing left it at the end and SavePicture reads from the current
                // position.
                bitmap.SaveJpeg(stream, 480, 800, 0, 100);
                stream.Position = 0;
                // Now save to media library
                MediaLibrary library = new MediaLibrary();
                library.SavePicture("TileNotesWallpaper.jpg", stream);
            }
            // Show the confirmation popup
            Popup.Visibility = Visibility.Visible;
            // Hide the app bar button
            ApplicationBar.IsVisible = false;
        }

        private void SelectImage_Click(object sender, RoutedEventArgs e)
        {
            var chooser = new PhotoChooserTask();
            // The chooser is asked for a 480 by 800 picture, the same size the wallpaper JPEG is
            // written at.
            chooser.PixelHeight = 800;
            chooser.PixelWidth = 480;
            chooser.Completed += new EventHandler<PhotoResult>(chooser_Completed);
            chooser.Show();
        }

        private void chooser_Completed(object sender, PhotoResult e)
        {
            // A cancelled choice leaves the current background as it was.
            if (e.TaskResult == TaskResult.OK)
            {
                var imageSource = new BitmapImage();
                imageSource.SetSource(e.ChosenPhoto);
                BackgroundImage.Source = imageSource;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The popup is hidden and the app bar restored before leaving, so the page is back in
            // its editing state if it is shown again.
            ResetPopup();
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                // If we come from NFC, the nav stack may be empty...
                NavigationService.Navigate(new Uri("/Views/EditNoteView.xaml", UriKind.Relative));
            }
        }
        #endregion
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Back also dismisses the popup and restores the app bar before the default back
            // handling runs.
            ResetPopup();
            base.OnBackKeyPress(e);
        }

        private void ResetPopup()
        {
            Popup.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;
        }
    }
}

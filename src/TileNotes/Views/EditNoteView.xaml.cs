/*
 * Hosts the note editor page: it picks or creates an EditNoteViewModel on navigation, binds it as
 * DataContext, and turns taps, menu items and buttons into calls on that view model. Opening a
 * side's settings panel sets CurrentTileSide to Front or Back, and closing it resets it to None,
 * so most handlers branch on that value as the record of whether the panel is open. Saving renders
 * the preview grids to bitmaps and hands them to the view model, which stores the images and the
 * note.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Microsoft.Phone.Controls;
using MelveNia.TileNotes.ViewModels;
using MelveNia.TileNotes;

namespace MelveNia.TileNotes.Views
{
    /// <summary>
    /// View for editing notes.
    /// </summary>
    public partial class EditNoteView : PhoneApplicationPage
    {
        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public EditNoteViewModel ViewModel { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="EditNoteView"/> class.
        /// </summary>
        public EditNoteView()
        {
            InitializeComponent();
            // Paid copies drop the ad control from its panel; trial copies keep it and shrink the
            // text entry to 430 to share the space.
            if (Utility.Application.IsTrial == false)
            {
                var stackPanel = AdControl.Parent as StackPanel;
                if (stackPanel != null)
                {
                    stackPanel.Children.Remove(AdControl);
                }
            }
            else
            {
                TileTextEntry.Height = 430;
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            int id;
            // A view model is built only when none exists yet, so coming back to this same page
            // instance keeps the edits in progress instead of reloading the note.
            if (ViewModel == null)
            {
                // The id is used only if it parses as an integer; an id with no matching recent
                // note still gives an editor, for a new note with a fresh id, because that
                // constructor falls back to Initialize(null).
                if (NavigationContext.QueryString.ContainsKey("id") && int.TryParse(NavigationContext.QueryString["id"], out id))
                {
                    ViewModel = new EditNoteViewModel(id);
                }
            }
            if ((ViewModel == null) && NavigationContext.QueryString.ContainsKey("new"))
            {
                ViewModel = new EditNoteViewModel();
            }
            // With neither a usable id nor 'new', the editor opens the first entry of the recent
            // list, or a blank note when that list is empty.
            if (ViewModel == null)
            {
                var recentNote = Utility.Notes.Recent.FirstOrDefault();
                if (recentNote != null)
                {
                    ViewModel = new EditNoteViewModel(recentNote.Id);
                }
                else
                {
                    ViewModel = new EditNoteViewModel();
                }
            }
            DataContext = ViewModel;
            base.OnNavigatedTo(e);
        }

        #region UI Events
        private void OpenTileSettings(TileSide side)
        {
            // The side is set first because doing so raises change notifications for Size, Color,
            // Background, Font and CurrentTile, so the panel shows that side's values before it
            // appears and fades in.
            this.ViewModel.CurrentTileSide = side;
            this.TileSettings.Visibility = Visibility.Visible;
            FadeIn.Begin();
        }

        private void CloseTileSettings()
        {
            // The side is cleared at once, so handlers that test for None treat the panel as
            // closed during the fade; FadeOut_Completed collapses it afterwards.
            this.ViewModel.CurrentTileSide = TileSide.None;
            FadeOut.Begin();
        }

        private void FadeOut_Completed(object sender, EventArgs e)
        {
            this.TileSettings.Visibility = Visibility.Collapsed;
            this.ViewModel.CurrentTileSide = TileSide.None;
        }

        private void SaveToTile(object sender, EventArgs e)
        {
            Save();
            NavigationService.Navigate(new Uri("/Views/NotesListView.xaml", UriKind.Relative));
        }

        private TileNote Save()
        {
            WriteableBitmap frontTile = GetImage(this.ViewModel.FrontTile, this.FrontTilePreview);
            // Null is passed for the back when the note has none, and the view model then stores
            // the front image alone.
            WriteableBitmap backTile = null;
            if (this.ViewModel.HasBackTile)
            {
                backTile = GetImage(this.ViewModel.BackTile, this.BackTilePreview);
            }
            return this.ViewModel.Save(frontTile, backTile);
        }

        private WriteableBitmap GetImage(TileViewModel tile, Grid preview)
        {
            WriteableBitmap image = null;
            if (Utility.Application.IsTrial)
            {
                // Create preview image using locked settings for trial version to deter casual sharing
                string background = tile.Background;
                TileFont font = tile.Font;
                string textColor = tile.TextColor;
                int textSize = tile.TextSize;
                tile.Background = "Yellow";
                tile.Font = TileFont.FreeScript;
                tile.TextColor = "Black";
                tile.TextSize = 42;
                image = new WriteableBitmap(preview, preview.RenderTransform);
                // Restoring right after the capture puts the user's choices back, so
                // ViewModel.Save still writes them into the note even though the trial image used
                // the fixed look.
                tile.Background = background;
                tile.Font = font;
                tile.TextColor = textColor;
                tile.TextSize = textSize;
            }
            else
            {
                image = new WriteableBitmap(preview, preview.RenderTransform);
            }
            return image;
        }

        private void UpdateBindingSource(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                // Pushing the text to the source on every change keeps the view model's Text
                // current without waiting for the box to lose focus, so a save includes the last
                // keystrokes.
                var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                bindingExpression.UpdateSource();
            }
        }

        private void ShowFrontSettings(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ShowTileSettings(TileSide.Front);
            // Marking the tap handled keeps it from bubbling to handlers on parent elements.
            e.Handled = true;
        }

        private void ShowBackSettings(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ShowTileSettings(TileSide.Back);
            e.Handled = true;
        }

        private void ShowBackSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowTileSettings(TileSide.Back);
        }

        private void ShowFrontSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowTileSettings(TileSide.Front);
        }

        private void ShowTileSettings(TileSide side)
        {
            // Acts as a toggle: any request while a panel is open closes it, even one for the
            // other side; only with no side open is the requested side opened.
            if (this.ViewModel.CurrentTileSide == TileSide.None)
            {
                OpenTileSettings(side);
            }
            else
            {
                CloseTileSettings();
            }
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // Check if we are editing a side and close if so, if not ignore
            if (this.ViewModel.CurrentTileSide != TileSide.None)
            {
                CloseTileSettings();
                // Cancelling stops the back navigation, so one press only closes the panel; with
                // the panel closed, Back navigates normally.
                e.Cancel = true;
            }
        }

        private void HideBackTile(object sender, RoutedEventArgs e)
        {
            this.CloseTileSettings();
            this.ViewModel.HasBackTile = false;
        }

        private void ShowBackTile(object sender, RoutedEventArgs e)
        {
            this.ViewModel.HasBackTile = true;
        }

        #region Menu Click Handlers

        private void ShowRecentList(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/NotesListView.xaml", UriKind.Relative));
        }

        private void ShowSettings(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/SettingsView.xaml", UriKind.Relative));
        }

        private void ShowAbout(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/AboutView.xaml", UriKind.Relative));
        }

        private void CreateNewNote(object sender, EventArgs e)
        {
            if (this.ViewModel.CurrentTileSide != TileSide.None)
            {
                CloseTileSettings();
            }
            // When this page was reached through the new-note address, a blank view model is
            // swapped in and rebound directly; otherwise the page navigates to that address and
            // OnNavigatedTo builds one there.
            if (this.NavigationService.Source.OriginalString == "/Views/EditNoteView.xaml?new")
            {
                this.ViewModel = new EditNoteViewModel();
                this.DataContext = this.ViewModel;
            }
            else
            {
                NavigationService.Navigate(new Uri("/Views/EditNoteView.xaml?new", UriKind.Relative));
            }
        }
        #endregion
        #region Button Click Event Handlers

        private void ApplyToBoth_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.DuplicateTileSettings();
        }

        private void RevertToDefaults_Click(object sender, RoutedEventArgs e)
        {
            // Resets only the side being edited and keeps its text; with no side open,
            // CurrentTileSide is None, which resets both sides and HasBackTile.
            this.ViewModel.ApplyTileDefaultSettings();
        }
        #endregion

        private void FrontText_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // HasMore turns true once the rendered text is taller than 173, for example 200 sets
            // it and 150 clears it.
            this.ViewModel.FrontTile.HasMore = this.FrontText.ActualHeight > 173;
        }

        private void BackText_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ViewModel.BackTile.HasMore = this.BackText.ActualHeight > 173;
        }

        private void AddToLockScreen(object sender, EventArgs e)
        {
            // Have to save first as we navigate to tile preview
            Save();
            // The lock screen page opens the front image stored for this id, so it fails unless
            // Save has written that image.
            string uri = String.Format("/Views/LockScreenView.xaml?id={0}", this.ViewModel.Id);
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }


        #endregion

    }
}

/*
 * Settings page code-behind that binds to the shared SettingsViewModel and only sets its
 * CurrentTileSide and HasBackTile, leaving storage and change notification to the view model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MelveNia.TileNotes.ViewModels;


namespace MelveNia.TileNotes.Views
{
  public partial class SettingsView : PhoneApplicationPage
  {
    public SettingsView()
    {
      InitializeComponent();

      this.ViewModel = SettingsViewModel.GetSettingsViewModel();

      this.DataContext = this.ViewModel;
    }

    public SettingsViewModel ViewModel { get; set; }

    #region Show / Hide Setting Options

    /// <summary>
    /// The click and tap handlers do the same thing, so both button clicks and taps can select
    /// which side the pickers edit.
    /// </summary>
    private void ShowFrontSettings_Click(object sender, RoutedEventArgs e)
    {
        this.ViewModel.CurrentTileSide = TileSide.Front;
    }

    private void ShowFrontSettings(object sender, System.Windows.Input.GestureEventArgs e)
    {
        this.ViewModel.CurrentTileSide = TileSide.Front;
    }

    private void ShowBackSettings_Click(object sender, RoutedEventArgs e)
    {
        this.ViewModel.CurrentTileSide = TileSide.Back;
    }

    private void ShowBackSettings(object sender, System.Windows.Input.GestureEventArgs e)
    {
        this.ViewModel.CurrentTileSide = TileSide.Back;
    }
    #endregion

    private void HideBackTile(object sender, RoutedEventArgs e)
    {
      this.ViewModel.HasBackTile = false;
    }

    private void ShowBackTile(object sender, RoutedEventArgs e)
    {
      this.ViewModel.HasBackTile = true;
    }

    protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
    {
      // Picks Front on first entry so the side-dependent pickers show real values instead of the
      // None fallbacks; a side chosen on an earlier visit is kept, because the view model is
      // shared.
      if (this.ViewModel.CurrentTileSide == TileSide.None)
        this.ViewModel.CurrentTileSide = TileSide.Front;

      base.OnNavigatedTo(e);
    }

    /// <summary>
    /// Same fallback as the About page: go back when possible, otherwise open the edit view.
    /// </summary>
    private void Close(object sender, EventArgs e)
    {
      if (NavigationService.CanGoBack)
      {
        NavigationService.GoBack();
      }
      else
      {
        NavigationService.Navigate(new Uri("/Views/EditNoteView.xaml", UriKind.Relative));
      }
    }
  }
}

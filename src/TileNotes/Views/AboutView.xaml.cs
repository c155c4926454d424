/*
 * Code-behind for the About page: it binds an AboutViewModel and turns its buttons into phone
 * tasks for a support email, a store review and store details, plus navigation to help and a close
 * action.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace MelveNia.TileNotes.Views
{
  public partial class AboutView : PhoneApplicationPage
  {
    public AboutView()
    {
      InitializeComponent();

      DataContext = new ViewModels.AboutViewModel();
    }

    private void Feedback_Click(object sender, RoutedEventArgs e)
    {
      string error = Utility.Storage.GetStoredValue<string>(Utility.LastErrorSetting, "N/A");

      // Four leading blank lines leave room for the user's message above the support block, which
      // carries the full assembly version and the last stored error, or "N/A" when none was
      // stored.
      StringBuilder builder = new StringBuilder();
      builder.AppendLine();
      builder.AppendLine();
      builder.AppendLine();
      builder.AppendLine();
      builder.AppendLine("------ Support Info (DO NOT REMOVE) ------");
      builder.AppendLine("Version: " + Utility.Application.GetAssemblyVersion());
      builder.AppendLine("Last Error: ");
      builder.AppendLine(error);
      builder.AppendLine("------------------------------------------");

      EmailComposeTask emailComposeTask = new EmailComposeTask();

      emailComposeTask.To = "support@notes-support.example";
      emailComposeTask.Body = builder.ToString();
      emailComposeTask.Subject = "Tile Notes Support";
      emailComposeTask.Show();
    }

    private void Review_Click(object sender, RoutedEventArgs e)
    {
      MarketplaceReviewTask review = new MarketplaceReviewTask();
      review.Show();
    }

    private void Upgrade_Click(object sender, RoutedEventArgs e)
    {
      MarketplaceDetailTask upgrade = new MarketplaceDetailTask();
      upgrade.Show();
    }

    /// <summary>
    /// Goes back when there is a previous page; otherwise, for example when the page opened with no
    /// history, it navigates to the edit view.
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

    private void UserGuide_Click(object sender, RoutedEventArgs e)
    {
      NavigationService.Navigate(new Uri("/Views/HelpView.xaml", UriKind.Relative));
    }
  }
}

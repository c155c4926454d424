/*
 * Shows help bound to a new HelpViewModel; Close returns to the previous page or, when the back
 * stack is empty, opens the note editor.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace MelveNia.TileNotes.Views
{
    public partial class HelpView : PhoneApplicationPage
    {
        public HelpView()
        {
            InitializeComponent();
            this.DataContext = new MelveNia.TileNotes.ViewModels.HelpViewModel();
        }

        private void Close(object sender, EventArgs e)
        {
            // CanGoBack is checked first because GoBack on an empty back stack throws.
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                // If we come from NFC or email, the nav stack may be empty...
                NavigationService.Navigate(new Uri("/Views/EditNoteView.xaml", UriKind.Relative));
            }
        }
    }
}

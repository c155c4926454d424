namespace MelveNia.TileNotes.ViewModels
{
    /// <summary>
    /// View Model for Help view.
    /// </summary>
    public class HelpViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpViewModel"/> class.
        /// </summary>
        public HelpViewModel()
        {
        }
    }
}

using System.Windows;

namespace MelveNia.TileNotes
{
    /// <summary>
    /// Event argument for a note tile event
    /// </summary>
    public class TileEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Gets or sets the id of the note tile.
        /// </summary>
        /// <value>The id.</value>
        public int Id { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="TileEventArgs"/> class.
        /// </summary>
        /// <param name="id">The id of the note tile.</param>
        public TileEventArgs(int id)
        {
            // Any int is accepted here; nothing checks that a note with this id exists.
            this.Id = id;
        }
    }
}

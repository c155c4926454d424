using System;
using System.Windows;
using System.Windows.Controls;
using MelveNia.TileNotes.Views;

namespace MelveNia.TileNotes.Controls
{
    /// <summary>
    /// A tile argument by Guid; TileActionHandler takes MelveNia.TileNotes.TileEventArgs (the note's int id)
    /// </summary>
    public class TileEventArgs : EventArgs
    {
        /// <summary>
        /// Left unset, Id is Guid.Empty.
        /// </summary>
        public Guid Id { get; set; }
    }

    /// <summary>
    /// A handler for the Tile action events
    /// </summary>
    public delegate void TileActionHandler(object sender, MelveNia.TileNotes.TileEventArgs e);
}

using System;
using System.Windows;
using System.Windows.Controls;
using MelveNia.TileNotes.Views;

namespace MelveNia.TileNotes.Controls
{
    /// <summary>
    /// The argument in a TileActionHandler
    /// </summary>
    public class TileEventArgs : EventArgs
    {
        public Guid Id { get; set; }
    }

    /// <summary>
    /// A handler for the Tile action events
    /// </summary>
    public delegate void TileActionHandler(object sender, MelveNia.TileNotes.TileEventArgs e);
}

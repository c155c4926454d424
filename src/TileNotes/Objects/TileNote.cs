/*
 * Defines the fonts a tile's text can use and the saved model for one tile note. The model holds
 * separate text, color, size, font, background and more flag for the front and back faces, plus
 * the id, title, sender and last save time. Both image file names come from
 * Utility.Notes.GetTileImageFileName using Id, so a note's Id ties it to its JPEG files and to its
 * pinned tile link.
 */
using System;
using System.ComponentModel;
using System.IO.IsolatedStorage;

namespace MelveNia.TileNotes
{
	public enum TileFont
	{
		FreeScript,
		Arial,
		Roman,
		Sketch,
		Segoe,
	}

	public class TileNote : INotifyPropertyChanged
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public DateTime LastSaved { get; set; }
		public string From { get; set; }

		public bool HasBackTile { get; set; }

		public string FrontText { get; set; }
		public string FrontTextColor { get; set; }
		public int FrontTextSize { get; set; }
		public TileFont FrontTextFont { get; set; }
		public string FrontBackground { get; set; }
		public bool FrontHasMore { get; set; }

		public string BackText { get; set; }
		public string BackTextColor { get; set; }
		public int BackTextSize { get; set; }
		public TileFont BackTextFont { get; set; }
		public string BackBackground { get; set; }
		public bool BackHasMore { get; set; }

		public TileNote()
		{
			// New notes get a back face by default, and PinTile reads this flag to decide whether
			// the tile gets a back image.
			HasBackTile = true;
		}

		/// <summary>
		/// These names are derived on every read, so changing Id points the note at other files.
		/// </summary>
		public string FrontTileFileName
		{
			get { return Utility.Notes.GetTileImageFileName(this.Id, TileSide.Front); }
		}

		public string BackTileFileName
		{
			get { return Utility.Notes.GetTileImageFileName(this.Id, TileSide.Back); }
		}

		/// <summary>
		/// Only used for display
		/// </summary>
		public string LastSavedDisplay
		{
			// Joins the short date and short time of LastSaved between fixed labels, using the
			// current culture's formats.
			get { return "保存于 " + LastSaved.ToShortDateString() + " 在 " + LastSaved.ToShortTimeString(); }
		}

		/// <summary>
		/// Raises a change only for Id, and none of the property setters raise notifications
		/// themselves.
		/// </summary>
		internal void PublishNotifications()
		{
			NotifyPropertyChanged("Id");
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		protected void NotifyPropertyChanged(String propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (null != handler)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

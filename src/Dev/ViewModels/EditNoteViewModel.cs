using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
/// <summary>
/// Namespace for View models
/// </summary>
namespace MelveNia.TileNotes.ViewModels
{
    /// <summary>
    /// ViewModel for editing tile notes.
    /// </summary>
    public class EditNoteViewModel : ViewModelBase
    {
        /// <summary>
        /// The side whose settings panel is open. None means the panel is closed, and the int
        /// picker properties below then return fixed values.
        /// </summary>
        private TileSide _currentTileSide;
        /// <summary>
        /// The back tile is shown until Initialize, through a stored note or the settings defaults,
        /// decides otherwise.
        /// </summary>
        private bool _hasBackTile = true;

        /// <summary>
        /// Gets or sets the current tile side.
        /// </summary>
        /// <value>The current tile side.</value>
        public TileSide CurrentTileSide
        {
            get { return _currentTileSide; }
            set
            {
                _currentTileSide = value;
                // The dependent properties read CurrentTile, so they are re-announced only when a
                // side is selected. On None their getters return fixed values anyway.
                if (value != TileSide.None)
                {
                    NotifyPropertyChanged("Size");
                    NotifyPropertyChanged("Color");
                    NotifyPropertyChanged("Background");
                    NotifyPropertyChanged("Font");
                    NotifyPropertyChanged("CurrentTile");
                }
                NotifyPropertyChanged("CurrentTileSide");
            }
        }

        /// <summary>
        /// Gets the colour to highlight the outline of front tile in.
        /// </summary>
        /// <value>The colour to highlight the front tile in.</value>
        public Color FrontTileHighlight
        {
            get { return this.CurrentTileSide == TileSide.Front ? Colors.White : Colors.Black; }
        }

        /// <summary>
        /// Gets the colour to highlight the outline of back tile in.
        /// </summary>
        /// <value>The colour to highlight the back tile in.</value>
        public Color BackTileHighlight
        {
            get { return this.CurrentTileSide == TileSide.Back ? Colors.White : Colors.Black; }
        }

        /// <summary>
        /// Gets the tile whose settings are currently being edited.
        /// </summary>
        /// <value>The current tile.</value>
        public TileViewModel CurrentTile
        {
            // Any side other than Front, including None, resolves to BackTile.
            get { return this.CurrentTileSide == TileSide.Front ? this.FrontTile : this.BackTile; }
        }
        /// <summary>
        /// Gets the note colors.
        /// </summary>
        /// <value>The note colors.</value>
        public string[] NoteColors { get { return Utility.NoteColors; } }
        /// <summary>
        /// Gets the text colors.
        /// </summary>
        /// <value>The text colors.</value>
        public string[] TextColors { get { return Utility.TextColors; } }
        /// <summary>
        /// Gets the fonts.
        /// </summary>
        /// <value>The fonts.</value>
        public TileFont[] Fonts { get { return Utility.TextFonts; } }

        /// <summary>
        /// Gets or sets the size of the current tile text.
        /// </summary>
        /// <value>The size.</value>
        public int Size
        {
            get
            {
                if (this.CurrentTileSide != TileSide.None)
                {
                    // Size is a position in the current font's size list, not a point size.
                    return Utility.Fonts.GetFontDetail(this.CurrentTile.Font).FontSizes.IndexOf(CurrentTile.TextSize);
                }
                else
                {
                    return 1;
                }

            }
            set
            {
                if (this.CurrentTileSide != TileSide.None)
                {
                    // value must be a valid position in this font's size list.
                    this.CurrentTile.TextSize = Utility.Fonts.GetFontDetail(this.CurrentTile.Font).FontSizes[value];
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the current tile text.
        /// </summary>
        /// <value>The color.</value>
        public int Color
        {
            get
            {
                if (this.CurrentTileSide != TileSide.None)
                {
                    // Color is a position in Utility.TextColors, found by exact string match.
                    return Utility.TextColors.ToList().IndexOf(this.CurrentTile.TextColor);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (this.CurrentTileSide != TileSide.None)
                {
                    this.CurrentTile.TextColor = Utility.TextColors[value];
                }
            }
        }
        /// <summary>
        /// Gets or sets the font of the current tile text.
        /// </summary>
        /// <value>The font.</value>
        public int Font
        {
            get
            {
                if (this.CurrentTileSide != TileSide.None)
                {
                    // The enum value itself is used as the picker position; the setter casts the
                    // position back to TileFont.
                    return (int)this.CurrentTile.Font;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (this.CurrentTileSide != TileSide.None)
                {
                    // Keep the same position in the size list across the font change: read it
                    // under the old font, then apply it to the new font's list. For example,
                    // position 2 stays position 2 even if the two fonts list different point
                    // sizes.
                    int size = this.Size;
                    this.CurrentTile.Font = (TileFont)value;
                    this.Size = size;
                }
            }
        }

        /// <summary>
        /// Gets or sets the background of the current tile.
        /// </summary>
        /// <value>The background.</value>
        public int Background
        {
            get
            {
                if (this.CurrentTileSide != TileSide.None)
                {
                    // Position 0 stands for no background (null), so real colours are searched
                    // from position 1.
                    if (this.CurrentTile.Background == null)
                    {
                        return 0;
                    }
                    for (int i = 1; i < Utility.NoteColors.Length; i++)
                    {
                        // This is a substring match, so the first entry from position 1 that the
                        // stored background contains wins. No match also gives 0.
                        if (this.CurrentTile.Background.Contains(Utility.NoteColors[i]))
                        {
                            return i;
                        }
                    }
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (this.CurrentTileSide != TileSide.None)
                {
                    // Mirrors the getter: 0 clears the background rather than storing
                    // Utility.NoteColors[0].
                    if (value == 0)
                    {
                        this.CurrentTile.Background = null;
                    }
                    else
                    {
                        this.CurrentTile.Background = Utility.NoteColors[value];
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the view model of the front of the tile.
        /// </summary>
        /// <value>The view model for the front of the tile.</value>
        public TileViewModel FrontTile { get; set; }
        /// <summary>
        /// Gets or sets the view model of the back of the tile.
        /// </summary>
        /// <value>The view model for the back of the tile.</value>
        public TileViewModel BackTile { get; set; }
        /// <summary>
        /// Gets or sets the id of the note tile being edited.
        /// </summary>
        /// <value>The id of the tile.</value>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets the title of the note tile being edited.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this tile has a back.
        /// </summary>
        /// <value><c>true</c> if this tile has back; otherwise, <c>false</c>.</value>
        public bool HasBackTile
        {
            get { return _hasBackTile; }
            set
            {
                _hasBackTile = value;
                NotifyPropertyChanged("HasBackTile");
            }
        }

        /// <summary>
        /// Gets or sets the front text of the tile.
        /// </summary>
        /// <value>The front text.</value>
        public string FrontText
        {
            // FrontTile and BackTile must be set before these are read. Initialize sets both on
            // every path.
            get { return FrontTile.Text; }
            set { FrontTile.Text = value; }
        }
        /// <summary>
        /// Gets or sets the back text of the tile.
        /// </summary>
        /// <value>The back text.</value>
        public string BackText
        {
            get { return BackTile.Text; }
            set { BackTile.Text = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EditNoteViewModel"/> class.
        /// </summary>
        /// <param name="id">The id of the note tile to edit.</param>
        public EditNoteViewModel(int id)
        {
            this.Id = id;

            // SingleOrDefault throws if Recent holds two notes with this id, so ids there must be
            // unique.
            TileNote note = Utility.Notes.Recent.SingleOrDefault(n => n.Id == id);
            if (note != null)
            {
                Initialize(note);
            }
            else
            {
                // For an id not found in Recent, Initialize replaces Id with Utility.Notes.NextId,
                // so Id no longer matches the id passed in.
                Initialize(null);
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="EditNoteViewModel"/> class.
        /// </summary>
        public EditNoteViewModel()
        {
            Initialize(null);
        }
        private void Initialize(TileNote note)
        {
            if (note == null)
            {
                Id = Utility.Notes.NextId;
                // No note, so use the settings defaults.
                ApplyTileDefaultSettings(TileSide.None);
            }
            else
            {
                // Each side is rebuilt from the stored note. Bindings are refreshed only after
                // both tiles and HasBackTile are in place.
                this.FrontTile = new TileViewModel()
                {
                    Text = note.FrontText,
                    TextColor = note.FrontTextColor,
                    TextSize = note.FrontTextSize,
                    Font = note.FrontTextFont,
                    Background = note.FrontBackground
                };
                this.BackTile = new TileViewModel()
                {
                    Text = note.BackText,
                    TextColor = note.BackTextColor,
                    TextSize = note.BackTextSize,
                    Font = note.BackTextFont,
                    Background = note.BackBackground
                };
                this.HasBackTile = note.HasBackTile;
                NotifyPropertiesChanged();
            }
        }

        /// <summary>
        /// Called after FrontTile or BackTile is replaced, because those auto-properties raise no
        /// change event themselves.
        /// </summary>
        private void NotifyPropertiesChanged()
        {
            NotifyPropertyChanged("FrontTile");
            NotifyPropertyChanged("BackTile");
            NotifyPropertyChanged("Text");
            NotifyPropertyChanged("Font");
            NotifyPropertyChanged("Size");
            NotifyPropertyChanged("TextColors");
            NotifyPropertyChanged("Color");
            NotifyPropertyChanged("NoteColors");
            NotifyPropertyChanged("Background");
        }

        /// <summary>
        /// Applies the tile default settings.
        /// </summary>
        public void ApplyTileDefaultSettings()
        {
            // With no side selected, this resets both sides and HasBackTile.
            ApplyTileDefaultSettings(this.CurrentTileSide);
        }

        /// <summary>
        /// Applies the tile default settings.
        /// </summary>
        /// <param name="side">The tile to apply the settings to.</param>
        public void ApplyTileDefaultSettings(TileSide side)
        {
            // Side None resets both tiles and HasBackTile; Front or Back resets only that tile.
            // Text is carried over, and only the styling goes back to the settings values.
            var settings = SettingsViewModel.GetSettingsViewModel();
            // Only set if needed.
            if ((side == TileSide.None) || side == TileSide.Front)
            {
                // A new object replaces the tile, so bindings to the old one rely on
                // NotifyPropertiesChanged below.
                this.FrontTile = new TileViewModel()
                {
                    Text = this.FrontTile != null ? this.FrontTile.Text : null,
                    TextColor = settings.TextColorFront,
                    TextSize = settings.TextSizeFront,
                    Font = settings.FontFront,
                    Background = settings.BackgroundFront
                };
            }
            if ((side == TileSide.None) || side == TileSide.Back)
            {

                this.BackTile = new TileViewModel()
                {
                    Text = this.BackTile != null ? this.BackTile.Text : null,
                    TextColor = settings.TextColorBack,
                    TextSize = settings.TextSizeBack,
                    Font = settings.FontBack,
                    Background = settings.BackgroundBack
                };
            }
            // Only a full reset touches HasBackTile, so resetting one side never hides or shows
            // the back.
            if (side == TileSide.None)
            {
                this.HasBackTile = settings.HasBackTile;
            }
            NotifyPropertiesChanged();
        }

        /// <summary>
        /// Duplicates the tile settings.
        /// </summary>
        public void DuplicateTileSettings()
        {
            // Copies styling from the side being edited to the other side. Text is left alone, and
            // nothing happens when no side is selected.
            TileViewModel current, duplicate;
            if (this.CurrentTileSide == TileSide.Front)
            {
                current = this.FrontTile;
                duplicate = this.BackTile;
            }
            else if (this.CurrentTileSide == TileSide.Back)
            {
                current = this.BackTile;
                duplicate = this.FrontTile;
            }
            else
            {
                return;
            }
            // Each assignment raises its own change event on the target tile.
            duplicate.Background = current.Background;
            duplicate.Font = current.Font;
            duplicate.TextColor = current.TextColor;
            duplicate.TextSize = current.TextSize;
        }

        /// <summary>
        /// Saves the tile note.
        /// </summary>
        /// <param name="frontTile">The image of the front tile.</param>
        /// <param name="backTile">The image of the back tile.</param>
        /// <returns></returns>
        public TileNote Save(WriteableBitmap frontTile, WriteableBitmap backTile)
        {
            // Create and save the model.
            var model = new TileNote()
            {
                Id = this.Id,
                Title = this.Title,
                HasBackTile = this.HasBackTile,
                FrontText = FrontTile.Text,
                FrontTextColor = FrontTile.TextColor,
                FrontTextSize = this.FrontTile.TextSize,
                FrontTextFont = this.FrontTile.Font,
                FrontBackground = this.FrontTile.Background,
                BackText = this.BackTile.Text,
                BackTextColor = this.BackTile.TextColor,
                BackTextSize = this.BackTile.TextSize,
                BackTextFont = this.BackTile.Font,
                BackBackground = this.BackTile.Background
            };

            // Without a back tile only the front image is written, and backTile may then be null.
            if (this.HasBackTile)
            {
                Utility.Storage.SaveTileImages(frontTile, model.FrontTileFileName, backTile, model.BackTileFileName);
            }
            else
            {
                Utility.Storage.SaveTileImage(frontTile, model.FrontTileFileName);
            }

            Utility.Notes.SaveTile(model);

            return model;
        }
    }
}

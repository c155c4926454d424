namespace MelveNia.TileNotes.ViewModels
{
    /// <summary>
    /// Holds view model data for a tile
    /// </summary>
    public class TileViewModel : ViewModelBase
    {
        /// <summary>
        /// These defaults match the locked trial style in EditNoteView: size 42, Black text, Yellow
        /// background. _font starts at the enum's zero value.
        /// </summary>
        private string _text;
        private int _textSize = 42;
        private string _textColor = "Black";
        private TileFont _font;
        public string _background = "Yellow";
        private bool _hasMore;
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text 
        { 
            get { return _text; }

            set 
            { 
                // Every setter raises its change event, even when the value is unchanged.
                _text = value; 
                NotifyPropertyChanged("Text");
            }
        }
        /// <summary>
        /// Gets or sets the size of the text in the tile.
        /// </summary>
        /// <value>The size of the text.</value>
        public int TextSize 
        { 
            get { return _textSize; }

            set 
            { 
                _textSize = value;  
                NotifyPropertyChanged("TextSize"); 
            }
        }
        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        /// <value>The color of the text.</value>
        public string TextColor 
        { 
            get { return _textColor; }

            set 
            { 
                _textColor = value; 
                NotifyPropertyChanged("TextColor"); 
            }
        }
        /// <summary>
        /// Gets or sets the font of the text.
        /// </summary>
        /// <value>The font.</value>
        public TileFont Font 
        { 
            get { return _font; }

            set 
            { 
                _font = value; 
                NotifyPropertyChanged("Font");
            }
        }
        /// <summary>
        /// Gets or sets the background.
        /// </summary>
        /// <value>The background.</value>
        public string Background 
        { 
            get { return _background; }

            set 
            { 
                _background = value; 
                NotifyPropertyChanged("Background");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this tile has more text than will fit, determined by container height.
        /// </summary>
        /// <value><c>true</c> if this tile has more; otherwise, <c>false</c>.</value>
        public bool HasMore
        {
            // Set by the view from the rendered text height, not from the text length.
            get { return _hasMore; }
            set
            {
                _hasMore = value;
                NotifyPropertyChanged("HasMore");
            }
        }
    }
}

/*
 * Holds the tile appearance settings for the settings page as one lazily created instance, loading
 * each value from Utility.Storage with a default when first built. Front and back each keep a text
 * size, text color, font and background, and every typed setter updates its field, raises
 * PropertyChanged and writes storage at once. CurrentTileSide chooses which side the index-based
 * Size, Color, Font and Background properties read and write, translating between picker positions
 * and stored values through Utility's lists and FontDetail. Changing the side re-announces those
 * four properties so bound pickers reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace MelveNia.TileNotes.ViewModels
{
  public class SettingsViewModel : ViewModelBase
  {
    /// <summary>
    /// Single instance returned by GetSettingsViewModel; because it lives as long as the app,
    /// CurrentTileSide carries over between visits to the settings page.
    /// </summary>
    private static SettingsViewModel _settingsViewModel = null;
    /// <summary>
    /// Not stored; starts at the enum's default and changes only through the CurrentTileSide
    /// setter.
    /// </summary>
    private TileSide _currentTileSide;

    public static SettingsViewModel GetSettingsViewModel()
    {
      if (SettingsViewModel._settingsViewModel == null)
      {
        SettingsViewModel._settingsViewModel = new SettingsViewModel();
      }

      return SettingsViewModel._settingsViewModel;
    }

    private bool _hasBackTile;

    private int _textSizeFront = 42;
    private string _textColorFront = "Black";
    private TileFont _fontFront;
    public string _backgroundFront = "Yellow";

    private int _textSizeBack = 42;
    private string _textColorBack = "Black";
    private TileFont _fontBack;
    public string _backgroundBack = "Yellow";

    private SettingsViewModel()
      : base()
    {
      // Each value falls back to its default when nothing is stored under its key; these keys must
      // match the ones the setters write.
      this._hasBackTile = Utility.Storage.GetStoredValue<bool>("HasBackTile", false);

      this._textSizeFront = Utility.Storage.GetStoredValue<int>("TextSizeFront", 42);
      this._textColorFront = Utility.Storage.GetStoredValue<string>("TextColorFront", "Black");
      this._fontFront = Utility.Storage.GetStoredValue<TileFont>("FontFront", TileFont.FreeScript);
      this._backgroundFront = Utility.Storage.GetStoredValue<string>("BackgroundFront", "Yellow");

      this._textSizeBack = Utility.Storage.GetStoredValue<int>("TextSizeBack", 42);
      this._textColorBack = Utility.Storage.GetStoredValue<string>("TextColorBack", "Black");
      this._fontBack = Utility.Storage.GetStoredValue<TileFont>("FontBack", TileFont.FreeScript);
      this._backgroundBack = Utility.Storage.GetStoredValue<string>("BackgroundBack", "Yellow");
    }

    public TileSide CurrentTileSide
    {
      get
      {
        return this._currentTileSide;
      }
      set
      {
        this._currentTileSide = value;

        this.NotifyPropertyChanged("CurrentTileSide");

        // For None the four dependent properties are not announced, because their getters return
        // fixed fallback values in that case.
        if (value != TileSide.None)
        {
          this.NotifyPropertyChanged("Size");
          this.NotifyPropertyChanged("Color");
          this.NotifyPropertyChanged("Background");
          this.NotifyPropertyChanged("Font");
        }
      }
    }

    /// <summary>
    /// White marks the side being edited; the other side gets Black, and so do both sides when no
    /// side is chosen.
    /// </summary>
    public Color FrontTileHighlight
    {
      get
      {
        if (this.CurrentTileSide == TileSide.Front)
        {
          return Colors.White;
        }
        else
        {
          return Colors.Black;
        }
      }
    }

    public Color BackTileHighlight
    {
      get
      {
        if (this.CurrentTileSide == TileSide.Back)
        {
          return Colors.White;
        }
        else
        {
          return Colors.Black;
        }
      }
    }

    /// <summary>
    /// Builds eight lines of preview text separated by seven newlines, rebuilt on every read.
    /// </summary>
    public string Text
    {
      get
      {
        string value = "Sample Text" + Environment.NewLine;
        value += "Sample Text" + Environment.NewLine;
        value += "Sample Text" + Environment.NewLine;
        value += "Sample Text" + Environment.NewLine;
        value += "Sample Text" + Environment.NewLine;
        value += "Sample Text" + Environment.NewLine;
        value += "Sample Text" + Environment.NewLine;
        value += "Sample Text";

        return value;
      }
    }

    /// <summary>
    /// Position of the current side's text size in its font's size list: if the list's third entry
    /// equals TextSizeFront, the result is 2. IndexOf yields -1 when the stored size is not in the
    /// list, and 1 is returned when no side is chosen.
    /// </summary>
    public int Size
    {
      get
      {
        if (this.CurrentTileSide == TileSide.Front)
        {
          return Utility.Fonts.GetFontDetail((TileFont)(this.Font)).FontSizes.IndexOf(this.TextSizeFront);
        }
        else if (this.CurrentTileSide == TileSide.Back)
        {
          return Utility.Fonts.GetFontDetail((TileFont)(this.Font)).FontSizes.IndexOf(this.TextSizeBack);
        }

        return 1;
      }
      // Maps a picker position back to the size at that index in the current font's list, so value
      // must lie within that list.
      set
      {
        if (this.CurrentTileSide == TileSide.Front)
        {
          this.TextSizeFront = Utility.Fonts.GetFontDetail((TileFont)(this.Font)).FontSizes[value];
        }
        else if (this.CurrentTileSide == TileSide.Back)
        {
          this.TextSizeBack = Utility.Fonts.GetFontDetail((TileFont)(this.Font)).FontSizes[value];
        }
      }
    }

    /// <summary>
    /// Index of the current side's text color in Utility.TextColors, or -1 when the name is absent
    /// or no side is chosen; the setter stores the name found at the given index.
    /// </summary>
    public int Color
    {
      get
      {
        if (this.CurrentTileSide == TileSide.Front)
        {
          return Utility.TextColors.ToList().IndexOf(this.TextColorFront);
        }
        else if (this.CurrentTileSide == TileSide.Back)
        {
          return Utility.TextColors.ToList().IndexOf(this.TextColorBack);
        }

        return -1;
      }
      set
      {
        if (this.CurrentTileSide == TileSide.Front)
        {
          this.TextColorFront = Utility.TextColors[value];
        }
        else if (this.CurrentTileSide == TileSide.Back)
        {
          this.TextColorBack = Utility.TextColors[value];
        }
      }
    }

    /// <summary>
    /// Exposes the current side's TileFont as its integer value, or 0 when no side is chosen.
    /// </summary>
    public int Font
    {
      get
      {
        if (this.CurrentTileSide == TileSide.Front)
        {
          return (int)this.FontFront;
        }
        else if (this.CurrentTileSide == TileSide.Back)
        {
          return (int)this.FontBack;
        }

        return 0;
      }
      set
      {
        // The size position is read before the font changes, while Size still resolves against the
        // old font. The new font then gets the size at the same position in its own list, so
        // position 2 under the old font becomes whatever size sits at position 2 under the new
        // one.
        int sizeValue = this.Size;

        if (this.CurrentTileSide == TileSide.Front)
        {
          this.FontFront = (TileFont)value;

          this.TextSizeFront = Utility.Fonts.GetFontDetail((TileFont)value).FontSizes[sizeValue];
        }
        else if (this.CurrentTileSide == TileSide.Back)
        {
          this.FontBack = (TileFont)value;

          this.TextSizeBack = Utility.Fonts.GetFontDetail((TileFont)value).FontSizes[sizeValue];
        }
      }
    }

    /// <summary>
    /// Index of the current side's background name in Utility.NoteColors, or -1 when the name is
    /// absent or no side is chosen; the setter stores the name found at the given index.
    /// </summary>
    public int Background
    {
      get
      {
        if (this.CurrentTileSide == TileSide.Front)
        {
          return Utility.NoteColors.ToList().IndexOf(this.BackgroundFront);
        }
        else if (this.CurrentTileSide == TileSide.Back)
        {
          return Utility.NoteColors.ToList().IndexOf(this.BackgroundBack);
        }

        return -1;
      }
      set
      {
        if (this.CurrentTileSide == TileSide.Front)
        {
          this.BackgroundFront = Utility.NoteColors[value];
        }
        else if (this.CurrentTileSide == TileSide.Back)
        {
          this.BackgroundBack = Utility.NoteColors[value];
        }
      }
    }

    public string[] NoteColors
    {
      get
      {
        return Utility.NoteColors;
      }
    }

    public string[] TextColors
    {
      get
      {
        return Utility.TextColors;
      }
    }

    public TileFont[] Fonts
    {
      get
      {
        return Utility.TextFonts;
      }
    }

    /// <summary>
    /// Read from storage on every get, defaulting to the Edit screen, and true only for List. The
    /// setter stores List for true and Edit for false and raises no change notification.
    /// </summary>
    public bool UseListPageAsStartup
    {
      get
      {
        StartupScreen screen = Utility.Storage.GetStoredValue<StartupScreen>(Utility.StartupScreenSetting, StartupScreen.Edit);

        return screen == StartupScreen.List;
      }
      set
      {
        if (value == true)
        {
          Utility.Storage.StoreValue(Utility.StartupScreenSetting, StartupScreen.List);
        }
        else
        {
          Utility.Storage.StoreValue(Utility.StartupScreenSetting, StartupScreen.Edit);
        }
      }
    }

    /// <summary>
    /// This setter and the persisted setters below update the field, notify under the property's
    /// own name, then write storage under the key the constructor reads, even when the value has
    /// not changed.
    /// </summary>
    public bool HasBackTile
    {
      get
      {
        return this._hasBackTile;
      }
      set
      {
        this._hasBackTile = value;

        this.NotifyPropertyChanged("HasBackTile");

        Utility.Storage.StoreValue("HasBackTile", value);
      }
    }

    public int TextSizeFront
    {
      get
      {
        return this._textSizeFront;
      }
      set
      {
        this._textSizeFront = value;

        this.NotifyPropertyChanged("TextSizeFront");

        Utility.Storage.StoreValue("TextSizeFront", value);
      }
    }

    public string TextColorFront
    {
      get
      {
        return this._textColorFront;
      }
      set
      {
        this._textColorFront = value;

        this.NotifyPropertyChanged("TextColorFront");

        Utility.Storage.StoreValue("TextColorFront", value);
      }
    }

    public TileFont FontFront
    {
      get
      {
        return this._fontFront;
      }
      set
      {
        this._fontFront = value;

        this.NotifyPropertyChanged("FontFront");

        Utility.Storage.StoreValue("FontFront", value);
      }
    }

    public string BackgroundFront
    {
      get
      {
        return this._backgroundFront;
      }
      set
      {
        this._backgroundFront = value;

        this.NotifyPropertyChanged("BackgroundFront");

        Utility.Storage.StoreValue("BackgroundFront", value);
      }
    }

    public int TextSizeBack
    {
      get
      {
        return this._textSizeBack;
      }
      set
      {
        this._textSizeBack = value;

        this.NotifyPropertyChanged("TextSizeBack");

        Utility.Storage.StoreValue("TextSizeBack", value);
      }
    }

    public string TextColorBack
    {
      get
      {
        return this._textColorBack;
      }
      set
      {
        this._textColorBack = value;

        this.NotifyPropertyChanged("TextColorBack");

        Utility.Storage.StoreValue("TextColorBack", value);
      }
    }

    public TileFont FontBack
    {
      get
      {
        return this._fontBack;
      }
      set
      {
        this._fontBack = value;

        this.NotifyPropertyChanged("FontBack");

        Utility.Storage.StoreValue("FontBack", value);
      }
    }

    public string BackgroundBack
    {
      get
      {
        return this._backgroundBack;
      }
      set
      {
        this._backgroundBack = value;

        this.NotifyPropertyChanged("BackgroundBack");

        Utility.Storage.StoreValue("BackgroundBack", value);
      }
    }
  }
}

/*
 * Bundles a tile font with its font family and a list of selectable sizes, reporting the first
 * entry as the minimum and the sixth as the maximum.
 */
using MelveNia.TileNotes.ViewModels;

namespace MelveNia.TileNotes
{
  public class FontDetail
  {
    public TileFont Font
    {
      get;
      private set;
    }

    public System.Windows.Media.FontFamily FontFamily
    {
      get;
      private set;
    }

    public System.Collections.Generic.List<int> FontSizes
    {
      get;
      private set;
    }

    public int MaximumSize
    {
      get
      {
        // Index 5 needs at least six sizes; with fewer, this throws ArgumentOutOfRangeException.
        return this.FontSizes[5];
      }
    }

    public int MinimumSize
    {
      get
      {
        return this.FontSizes[0];
      }
    }

    public FontDetail(TileFont font, System.Windows.Media.FontFamily family, int[] sizes)
    {
      this.Font = font;
      this.FontFamily = family;
      this.FontSizes = new System.Collections.Generic.List<int>(sizes);
    }
  }
}

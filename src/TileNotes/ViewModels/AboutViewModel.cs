/*
 * Supplies the About page's version label by putting a fixed prefix before the short assembly
 * version from Utility.Application.
 */
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;

namespace MelveNia.TileNotes.ViewModels
{
  public class AboutViewModel : ViewModelBase
  {
    public string VersionText
    {
      get
      {
        return "版本 " + Utility.Application.GetShortAssemblyVersion();
      }
    }

    public AboutViewModel()
      : base()
    {
    }
  }
}

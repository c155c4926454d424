// Stand-in for the Windows Phone 8 SDK and phone: the phone's services that TileNotes calls (lifecycle, start
// screen tiles, app bar, tasks, licence, picture library, ads, settings store), doing the work here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.Json;
using System.Windows;
using WindowsPhone;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }

        /// <summary>The app goes to the background while the phone shows something else, and comes back.</summary>
        internal void RaiseDeactivatedAndActivated()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
            Activated?.Invoke(this, new ActivatedEventArgs());
        }
    }

    public class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }

        public Uri BackBackgroundImage { get; set; }

        public string BackTitle { get; set; }

        public string BackContent { get; set; }

        [System.Text.Json.Serialization.JsonInclude]
        internal string NavigationUri { get; set; }
    }

    /// <summary>A tile on the start screen: the app's primary tile first, then the secondary tiles it made.
    /// The start screen is kept in a file of the phone's, so that it lasts across launches.</summary>
    public class ShellTile
    {
        private static readonly List<ShellTile> Tiles = File.Exists(Device.StartScreen)
            ? JsonSerializer.Deserialize<List<StandardTileData>>(File.ReadAllText(Device.StartScreen)).Select(d => new ShellTile(d)).ToList()
            : new List<ShellTile> { new ShellTile(new StandardTileData { NavigationUri = "/" }) };

        private ShellTile(StandardTileData data)
        {
            Data = data;
        }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return Tiles; }
        }

        public Uri NavigationUri
        {
            get { return new Uri(Data.NavigationUri, UriKind.Relative); }
        }

        internal StandardTileData Data { get; }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            // No check is made for an existing tile with the same navigation URI, and the app
            // stays in the foreground. The phone's ShellTile.Create throws
            // InvalidOperationException for a duplicate and takes the user to the start screen.
            Tiles.Add(new ShellTile(new StandardTileData { NavigationUri = navigationUri.OriginalString }));
            Tiles.Last().Update(initialData);
        }

        /// <summary>Changes what the data sets; what it leaves null stays.</summary>
        public void Update(ShellTileData data)
        {
            var standard = (StandardTileData)data;
            Data.Title = standard.Title ?? Data.Title;
            Data.BackgroundImage = standard.BackgroundImage ?? Data.BackgroundImage;
            Data.BackBackgroundImage = standard.BackBackgroundImage ?? Data.BackBackgroundImage;
            Data.BackTitle = standard.BackTitle ?? Data.BackTitle;
            Data.BackContent = standard.BackContent ?? Data.BackContent;
            File.WriteAllText(Device.StartScreen, JsonSerializer.Serialize(Tiles.Select(t => t.Data)));
        }
    }

    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;

        public IList MenuItems { get; } = new List<ApplicationBarMenuItem>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            Device.Show("e-mail to " + To + ", subject " + Subject + ":\n" + Body);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Device.Show("store: review this app");
        }
    }

    public class MarketplaceDetailTask
    {
        public void Show()
        {
            Device.Show("store: this app's details");
        }
    }

    /// <summary>Hands back the photo that the user picks on the device, once the current action is done.</summary>
    public class PhotoChooserTask
    {
        /// <summary>
        /// PixelWidth and PixelHeight are ignored here and the photo comes back at its own size,
        /// whereas the phone's chooser lets the user crop it to this size.
        /// </summary>
        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }

        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            string photo = Device.PhotoToPick;
            Device.PhotoToPick = null;
            var result = photo != null && File.Exists(photo)
                ? new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = File.OpenRead(photo) }
                : new PhotoResult { TaskResult = TaskResult.Cancel };
            Device.Show("photo chooser: " + (result.ChosenPhoto != null ? photo : "none"));
            System.Windows.Threading.Dispatcher.Current.BeginInvoke(() =>
            {
                using (result.ChosenPhoto)
                    Completed?.Invoke(this, result);
            });
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        /// <summary>The store is a stand-in, so the app is unpaid: trial.</summary>
        public bool IsTrial()
        {
            return Device.Trial;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        /// <summary>Writes the picture into the phone's picture library folder.</summary>
        public void SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(Device.PictureLibrary);
            string path = Path.Combine(Device.PictureLibrary, name);
            using (var file = File.Create(path))
                source.CopyTo(file);
            Device.Log.WriteLine("picture saved: " + path);
        }
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    public class AdControl : FrameworkElement
    {
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings, kept in a file of its isolated storage; each value comes back with its own type.</summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings _applicationSettings;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return _applicationSettings ?? (_applicationSettings = Load()); }
        }

        public object this[string key]
        {
            get { return _values[key]; }
            set { _values[key] = value; }
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        public void Save()
        {
            // Each value is kept only as its type's name and its invariant Convert.ToString text,
            // so an object whose state does not survive that round trip loses it; the phone's
            // settings serialize the whole object with a data contract serializer.
            var stored = _values.ToDictionary(v => v.Key, v => new[] { v.Value.GetType().FullName + ", " + v.Value.GetType().Assembly.GetName().Name, Convert.ToString(v.Value, CultureInfo.InvariantCulture) });
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.CreateFile(FileName))
                JsonSerializer.Serialize(stream, stored);
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                    return settings;
                using (var stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                {
                    foreach (var stored in JsonSerializer.Deserialize<Dictionary<string, string[]>>(stream))
                        settings._values[stored.Key] = System.Windows.Data.BindingExpression.Coerce(stored.Value[1], Type.GetType(stored.Value[0], true));
                }
            }
            return settings;
        }
    }
}

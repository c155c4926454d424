/*
 * Holds app-wide static helpers grouped into nested classes. Notes keeps the tile notes in one
 * in-memory list that is loaded lazily from TileNotes.xml and rewritten in full after each change,
 * and it drives Start screen tiles through ShellTile. Storage wraps IsolatedStorageSettings and
 * writes tile JPEGs, whose Shared/ShellContent paths Notes.GetTileImageFileName builds and PinTile
 * references through isostore URIs. Notes also uses Storage to keep the CurrentTile setting, the
 * id of the note shown on the main tile. Error, Application and Fonts supply the fatal error box,
 * trial and version text, and a cache of font details.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace MelveNia.TileNotes
{
	public static class Utility
	{
		/// <summary>
		/// Option lists for note backgrounds and text colors have nine names each, and TextFonts
		/// lists every TileFont value once.
		/// </summary>
		public static string[] NoteColors = new[] { "Theme", "White", "Red", "Orange", "Yellow", "Green", "Blue", "Pink", "Purple" };
		public static string[] TextColors = new[] { "Black", "White", "Red", "Orange", "Yellow", "Green", "Blue", "Pink", "Purple" };
		public static TileFont[] TextFonts = new[] { TileFont.FreeScript, TileFont.Arial, TileFont.Roman, TileFont.Sketch, TileFont.Segoe };

		public static readonly string SavedNotesFileName = "TileNotes.xml";

		/// <summary>
		/// These are keys into IsolatedStorageSettings, used through Storage; the app's navigation
		/// handler reads the first-run and startup keys, and its unhandled exception handler writes
		/// LastError.
		/// </summary>
		public static readonly string IsFirstRunSetting = "IsFirstRunV2";
		public static readonly string StartupScreenSetting = "StartupScreen";
		public static readonly string LastErrorSetting = "LastError";
		public static readonly string CheckForImportSetting = "CheckForImport";

		public static readonly string CheckForNotesMessage = "Would you like to import your notes from a previous version?  Selecting \"OK\" will create new tiles using the current default settings.";
		public static readonly string CheckForNotesHeader = "Import Notes?";
		public static readonly string CheckForNotesError = "An error occurred importing your old notes, please contact support from the About screen.";
		public static readonly string CheckForNotesLastErrorPrefix = "Import Failed: ";

		public static readonly string UnrecoverableErrorTitle = "Unrecoverable Error";
		public static readonly string UnrecoverableErrorMessage = "This application encountered an error and needs to close.  Please contact support if this error persists.";

		public static class Notes
		{
			private static object _syncLock = new object();
			/// <summary>
			/// Stays null until Recent is first read, and after that it is the single list that
			/// every Notes method edits and Save writes out.
			/// </summary>
			private static ObservableCollection<TileNote> _recent = null;

			/// <summary>
			/// Note Collection
			/// </summary>
			public static ObservableCollection<TileNote> Recent
			{
				get 
				{
					// The first access loads the file, and a missing file yields an empty list, so
					// Recent is never null after this.
					if (_recent == null)
					{
						_recent = new ObservableCollection<TileNote>();

						var notes = LoadNotes();
						notes.ToList().ForEach(n => _recent.Add(n));
					}

					return _recent;
				}
			}

			private static IEnumerable<TileNote> LoadNotes()
			{
				IEnumerable<TileNote> results = null;

				using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (iso.FileExists(SavedNotesFileName))
					{
						using (var stream = iso.OpenFile(SavedNotesFileName, FileMode.Open, FileAccess.Read))
						{
							// Reads with the same contract type that Save writes with; changing
							// one without the other stops existing files from loading.
							var serializer = new DataContractSerializer(typeof(IEnumerable<TileNote>));
							results = (IEnumerable<TileNote>)serializer.ReadObject(stream);
						}
					}
					else
					{
						results = new List<TileNote>();
					}
				}

				return results;
			}

			public static int NextId
			{
				get
				{
					// With ids 2 and 5 in Recent the result is 6, and an empty list gives 1; gaps
					// below the maximum are never reused.
					int id = 1;
					if (Recent.Count > 0)
					{
						var max = Recent.Max(n => n.Id);
						id = max + 1;
					}
					return id;
				}
			}

			/// <summary>
			/// Deletes the old file and then serializes all of Recent, so after each call the file
			/// mirrors the list, including its order.
			/// </summary>
			private static void Save()
			{
				using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (iso.FileExists(SavedNotesFileName))
					{
						iso.DeleteFile(SavedNotesFileName);
					}

					using (var stream = iso.CreateFile(SavedNotesFileName))
					{
						var serializer = new DataContractSerializer(typeof(IEnumerable<TileNote>));
						serializer.WriteObject(stream, Recent);
					}
				}
			}

			public static bool IsCurrentTile(int id)
			{
				// Compares against the CurrentTile setting that PinTile and SaveTile store; with
				// nothing stored, the default 0 means only id 0 counts as current.
				int current = Utility.Storage.GetStoredValue<int>("CurrentTile", 0);
				if (current != id)
				{
					return false;
				}

				return true;
			}

			public static bool IsPinnedTile(int id)
			{
				// A note counts as pinned when any Start tile's link ends in id=N, the suffix that
				// AddTile's deep link carries.
				bool isPinned = ShellTile.ActiveTiles.Any(t => t.NavigationUri.OriginalString.EndsWith("id=" + id));
				return isPinned;
			}

			/// <summary>
			/// Adds a note to the list of saved notes, replacing any note with the same id
			/// </summary>
			/// <param name="note">Note to add</param>
			public static void AppendNote(TileNote note)
			{
				// SingleOrDefault throws if two notes share an id, so the list depends on ids
				// staying unique, and this remove-then-add keeps them so. The replacement note
				// goes to the end of the list.
				var existingNote = Recent.SingleOrDefault(n => n.Id == note.Id);
				if (existingNote != null)
				{
					Recent.Remove(existingNote);
				}

				note.LastSaved = DateTime.Now;
				Recent.Add(note);
				Save();
			}

			public static void RemoveNote(int id)
			{
				// When no note has this id, nothing changes and the file is not rewritten; tile
				// images and pinned tiles are not touched here.
				var existingNote = Recent.SingleOrDefault(n => n.Id == id);
				if (existingNote != null)
				{
					Recent.Remove(existingNote);
					Save();
				}
			}

			/// <summary>
			/// Makes the note the current note, moves it to the top of the list
			/// and shows it on the application's main tile.
			/// </summary>
			/// <param name="id">Note Id to manage</param>
			/// <returns>TileNote</returns>
			public static TileNote PinTile(int id)
			{
				var note = Recent.SingleOrDefault(n => n.Id == id);
				// The setting is stored, the note moved to index 0 and the list saved before the
				// main tile is updated, so the list order and the main tile agree on the current
				// note.
				Utility.Storage.StoreValue("CurrentTile", note.Id);

				Recent.Remove(note);
				Recent.Insert(0, note);
				Save();

				// A null link and a null tile select the branch of PinTile that updates the first
				// active tile.
				PinTile(note, null, null);

				return note;
			}

			/// <summary>
			/// Adds a pinned note tile to the tile list
			/// </summary>
			/// <param name="id">The id of the could-be tile</param>
			/// <returns>The add note tile</returns>
			public static TileNote AddTile(int id)
			{
				var note = Recent.SingleOrDefault(n => n.Id == id);
				// The id= suffix of this link is what IsPinnedTile and SaveTile later match to
				// find the tile.
				var deepLink = new Uri("/Views/EditNoteView.xaml?id=" + note.Id, UriKind.Relative);

				PinTile(note, deepLink, null);

				return note;
			}

			/// <summary>
			/// Saves the tile as it is being edited (even if it isn't pinned) and removes the notction
			/// about updating an existing tile (if not pinned).
			/// </summary>
			/// <param name="note">TileNote</param>
			public static void SaveTile(TileNote note)
			{
				ShellTile currentTile = null;
				note.LastSaved = DateTime.Now;

				var existingNote = Recent.SingleOrDefault(n => n.Id == note.Id);
				if (existingNote != null)
				{
					Recent.Remove(existingNote);
				}

				// find the current pinned tile (the one tile that is not an Add Tile or the Start Page tile)
				currentTile = ShellTile.ActiveTiles.SingleOrDefault(t => t.NavigationUri.OriginalString.EndsWith("?id=" + note.Id));
				// A note with its own Start tile goes to index 1, which leaves index 0 to the main
				// tile's note. If the list is empty after the removal, Math.Min gives 0; with
				// three other notes the note lands at index 1.
				if (currentTile != null)
				{
					// put the note in the occupied list spot
					Recent.Insert(Math.Min(1, Recent.Count), note);
				}
				else
				{
					// if the current tile is being save but it isn't pinned, it should be the base tile
					Utility.Storage.StoreValue("CurrentTile", note.Id);
					// A note without its own tile becomes the current note and takes the top slot,
					// matching PinTile(int).
					Recent.Insert(0, note);
				}

				Save();

				// currentTile is null for a note that is not pinned, so the main tile is updated;
				// otherwise the found secondary tile is updated.
				PinTile(note, null, currentTile);
			}

			/// <summary>
			/// Pins a tile to the start page
			/// </summary>
			/// <param name="note">TileNote</param>
			/// <param name="deepLink">Deep linking Uri.  If null then a tile update will occur.</param>
			/// <param name="existingTile">Tile to update</param>
			private static void PinTile(TileNote note, Uri deepLink, ShellTile existingTile)
			{
				// A null note does nothing. Images are referenced as isostore:/ plus the paths
				// from GetTileImageFileName, so the tile shows whatever Storage.SaveTileImages
				// last wrote there.
				if (note != null)
				{
					var tileData = new StandardTileData() { BackgroundImage = new Uri("isostore:/" + note.FrontTileFileName), Title = " " };
					// Both titles are set to a single space on this path.
					if (note.HasBackTile)
					{
						tileData.BackBackgroundImage = new Uri("isostore:/" + note.BackTileFileName);
						tileData.BackTitle = " ";
					}
					else
					{
						// HACK: prevented from removing the back background image after an initial save
						tileData.BackBackgroundImage = new Uri("Empty", UriKind.Relative);
						tileData.BackContent = string.Empty;
						tileData.BackTitle = string.Empty;
					}

					// An explicit tile is updated first; otherwise a deep link creates a new Start
					// tile; otherwise the first active tile, which is the application's main tile,
					// is updated.
					if (existingTile != null)
					{
						existingTile.Update(tileData);
					}
					else if (deepLink != null)
					{
						ShellTile.Create(deepLink, tileData);
					}
					else
					{
						var firstTile = ShellTile.ActiveTiles.FirstOrDefault();
						if (firstTile != null)
						{
							firstTile.Update(tileData);
						}
					}
				}
			}

			/// <summary>
			/// Resets the main tile: with useTheme false it points at Blank.jpg in
			/// Shared/ShellContent, and the back face is set the same way PinTile sets it for a
			/// note without a back tile.
			/// </summary>
			public static void PinBlankTile(bool useTheme)
			{
				var blankTileUri = new Uri("isostore:/Shared/ShellContent/Blank.jpg");
				if (useTheme)
				{
					blankTileUri = new Uri("Empty", UriKind.Relative);
				}

				var tileData = new StandardTileData() { Title = " ", BackgroundImage = blankTileUri, BackBackgroundImage = new Uri("Empty", UriKind.Relative), BackContent = string.Empty, BackTitle = string.Empty };
				var firstTile = ShellTile.ActiveTiles.FirstOrDefault();
				if (firstTile != null)
				{
					firstTile.Update(tileData);
				}
			}

			public static string GetTileImageFileName(int noteId, TileSide side)
			{
				// Note 7 on the back side gives Shared/ShellContent/7_Back.jpg, and any other side
				// value gives the _Front.jpg name.
				string postFix = side == TileSide.Back ? "_Back.jpg" : "_Front.jpg";
				return "Shared/ShellContent/" + noteId + postFix;
			}
		}

		public static class Storage
		{
			/// <summary>
			/// Returns defaultValue when the key is missing and also when the read or the cast to T
			/// fails, because the empty catch swallows every exception.
			/// </summary>
			public static T GetStoredValue<T>(string key, T defaultValue)
			{
				T result = defaultValue;

				try
				{
					if (IsolatedStorageSettings.ApplicationSettings.Contains(key))
					{
						result = (T)IsolatedStorageSettings.ApplicationSettings[key];
					}
				}
				catch { }

				return result;
			}

			/// <summary>
			/// Works like the overload above, with default(T) as the fallback.
			/// </summary>
			public static T GetStoredValue<T>(string key)
			{
				T result = default(T);

				try
				{
					if (IsolatedStorageSettings.ApplicationSettings.Contains(key))
					{
						result = (T)IsolatedStorageSettings.ApplicationSettings[key];
					}
				}
				catch { }

				return result;
			}

			/// <summary>
			/// Each call writes all settings to storage at once, so a value stored just before the
			/// fatal error box is already persisted.
			/// </summary>
			public static void StoreValue(string key, object value)
			{
				IsolatedStorageSettings.ApplicationSettings[key] = value;
				Save();
			}

			public static bool Contains(string key)
			{
				return IsolatedStorageSettings.ApplicationSettings.Contains(key);
			}

			public static void Save()
			{
				IsolatedStorageSettings.ApplicationSettings.Save();
			}

			public static void SaveTileImage(WriteableBitmap frontTile, string frontFileName)
			{
				SaveTileImages(frontTile, frontFileName, null, null);
			}

			/// <summary>
			/// Both images are written as JPEG at the bitmap's own pixel size with quality 100. The
			/// back image and its name are ignored when backTile is null, which is how
			/// SaveTileImage writes only the front.
			/// </summary>
			public static void SaveTileImages(WriteableBitmap frontTile, string frontFileName, WriteableBitmap backTile, string backFileName)
			{
				using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (iso.FileExists(frontFileName))
					{
						// Currently XNA isn't supporting overwrites so delete the file if it exists
						iso.DeleteFile(frontFileName);
					}

					// write the front tile
					using (var stream = iso.CreateFile(frontFileName))
					{
						frontTile.SaveJpeg(stream, frontTile.PixelWidth, frontTile.PixelHeight, 0, 100);
					}

					// write the back tile
					if (backTile != null)
					{
						if (iso.FileExists(backFileName))
						{
							// Currently XNA isn't supporting overwrites so delete the file if it exists
							iso.DeleteFile(backFileName);
						}

						using (var stream = iso.CreateFile(backFileName))
						{
							backTile.SaveJpeg(stream, backTile.PixelWidth, backTile.PixelHeight, 0, 100);
						}
					}
				}
			}
		}

		public static class Error
		{
			public static void ShowFatalErrorMessage()
			{
				System.Windows.MessageBox.Show(UnrecoverableErrorMessage, UnrecoverableErrorTitle, System.Windows.MessageBoxButton.OK);
			}
		}

		public static class Application
		{
			/// <summary>
			/// Cached after the first query, so the license is checked only once per process.
			/// </summary>
			private static bool? _isTrial = null;
			public static bool IsTrial
			{
				get
				{
					if (!_isTrial.HasValue)
					{
						var license = new Microsoft.Phone.Marketplace.LicenseInformation();
						_isTrial = license.IsTrial();
					}

					return _isTrial.Value;
				}
			}

			public static string GetAssemblyVersion()
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				string fullName = assembly.FullName;
				// Skips the 8 characters of Version= and takes the text up to the next comma, so
				// Name, Version=a.b.c.d, Culture=... yields a.b.c.d.
				var indexOf = fullName.IndexOf("Version=") + 8;
				var indexOfEnd = fullName.IndexOf(",", indexOf);
				var version = fullName.Substring(indexOf, indexOfEnd - indexOf);

				if (IsTrial)
				{
					version += " TRIAL";
				}

				return version;
			}

			public static string GetShortAssemblyVersion()
			{
				var asmVersion = GetAssemblyVersion();
				var indexOfEnd = asmVersion.IndexOf(".", 3);
				var version = asmVersion.Substring(0, indexOfEnd);

				return version;
			}
		}

		public static class Fonts
		{
			/// <summary>
			/// Cache keyed by font, so each FontDetail is built once and then shared by all later
			/// calls.
			/// </summary>
			private static Dictionary<TileFont, FontDetail> fonts = new Dictionary<TileFont, FontDetail>();

			public static FontDetail GetFontDetail(TileFont font)
			{
				if (fonts.ContainsKey(font))
				{
					return fonts[font];
				}

				FontDetail detail = null;
				// Each case pairs a font file inside the app package with its own ascending list
				// of six integers.
				switch (font)
				{
					case TileFont.Arial:
						detail = new FontDetail(font, new System.Windows.Media.FontFamily("../Resources/Fonts/ARIALN.TTF#Arial Narrow"), new[] { 24, 28, 32, 42, 56, 72 });
						break;
					case TileFont.FreeScript:
						detail = new FontDetail(font, new System.Windows.Media.FontFamily("../Resources/Fonts/FREESCPT.TTF#FreeStyle Script"), new[] { 24, 28, 32, 42, 56, 80 });
						break;
					case TileFont.Roman:
						detail = new FontDetail(font, new System.Windows.Media.FontFamily("../Resources/Fonts/INFROMAN.TTF#Informal Roman"), new[] { 24, 28, 32, 42, 56, 72 });
						break;
					case TileFont.Segoe:
						detail = new FontDetail(font, new System.Windows.Media.FontFamily("../Resources/Fonts/SegoeWP-Semibold.ttf#Segoe WP Semibold"), new[] { 20, 26, 32, 40, 54, 64 });
						break;
					case TileFont.Sketch:
						detail = new FontDetail(font, new System.Windows.Media.FontFamily("../Resources/Fonts/SketchFlow Print.ttf#SketchFlow Print"), new[] { 24, 28, 32, 42, 52, 66 });
						break;
				}

				// A value outside the five cases would be cached and returned as null.
				fonts.Add(font, detail);

				return detail;
			}
		}
	}
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TileNotes.Tests
{
    /// <summary>A phone of its own: runs the start (stubs/Phone) as the phone runs the app, each launch a new process on one store.</summary>
    public sealed class Phone
    {
        /// <summary>
        /// Each test gets a new Phone, so each test has its own home folder and store.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "tilenotes-" + Guid.NewGuid().ToString("N"));

        /// <summary>The in-process tests get a store of their own too, and the folder the phone lays out at install.</summary>
        [ModuleInitializer]
        internal static void GiveTestsAStore()
        {
            // On Unix .NET takes LocalApplicationData from XDG_DATA_HOME. The variable is
            // process-wide, which is why tests are not run in parallel.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "tilenotes-" + Guid.NewGuid().ToString("N")));
            WindowsPhone.Device.Install();
        }

        /// <summary>Launches the app, types the lines, and gives back all that the start printed.</summary>
        public string Run(params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Phone.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.Environment["XDG_DATA_HOME"] = Home;
            using (var process = Process.Start(start))
            {
                // Closing input makes ReadLine return null, so the start prints its last page and
                // exits.
                process.StandardInput.Write(string.Join("\n", lines));
                process.StandardInput.Close();
                // Output is read to the end before waiting, so a full pipe cannot stall the child
                // process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>The page the start printed last.</summary>
        public static string Last(string output)
        {
            // This throws when nothing was printed, because LastIndexOf gives -1.
            return output.Substring(output.LastIndexOf("--- ", StringComparison.Ordinal));
        }

        public string Store
        {
            // Exactly one AppFiles folder must exist, so this throws before the first Run.
            get { return Directory.GetDirectories(Path.Combine(Home, "IsolatedStorage"), "AppFiles", SearchOption.AllDirectories).Single(); }
        }

        public string Settings
        {
            get { return File.ReadAllText(Path.Combine(Store, "__ApplicationSettings")); }
        }

        /// <summary>The saved notes, by id.</summary>
        public XElement Note(int id)
        {
            var notes = XDocument.Load(Path.Combine(Store, "TileNotes.xml")).Root.Elements();
            return notes.Single(n => n.Elements().Single(e => e.Name.LocalName == "Id").Value == id.ToString());
        }

        public static string Value(XElement note, string name)
        {
            return note.Elements().Single(e => e.Name.LocalName == name).Value;
        }

        public static void AssertJpeg(string path)
        {
            var bytes = File.ReadAllBytes(path);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
        }
    }
}

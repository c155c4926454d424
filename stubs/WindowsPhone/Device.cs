// Stand-in for the Windows Phone 8 phone itself: what the user gives the device (dialog answers, the photo
// to pick), where it shows what the app opens, and the user's actions. The start (stubs/Phone) drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace WindowsPhone
{
    internal static class Device
    {
        internal static TextWriter Log = Console.Out;
        internal static readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();
        internal static string PhotoToPick;
        internal static string PictureLibrary = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pictures");
        internal static string StartScreen = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StartScreen.json");

        /// <summary>The licence the store reports; only a test's own call sets it otherwise.</summary>
        internal static bool Trial = true;

        /// <summary>What the phone lays out at install: the tiles' shared folder.</summary>
        internal static void Install()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.CreateDirectory("Shared/ShellContent");
        }

        /// <summary>Runs one action of the user, then the work it queued; false when the app closed.</summary>
        internal static bool Act(Func<bool> action)
        {
            try
            {
                bool running = action();
                Dispatcher.Current.RunQueued();
                return running;
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                Log.WriteLine("unhandled exception: " + ex.Message);
                return Application.Current.RaiseUnhandledException(ex);
            }
        }

        /// <summary>Shows what the app opens (a task, the store) in place of the app, which then comes back.</summary>
        internal static void Show(string what)
        {
            Log.WriteLine(what);
            Microsoft.Phone.Shell.PhoneApplicationService.Current?.RaiseDeactivatedAndActivated();
        }

        internal static void Tap(FrameworkElement element)
        {
            if (element is ButtonBase button)
            {
                button.OnClick();
                return;
            }
            var args = new GestureEventArgs();
            for (var e = element; e != null && !args.Handled; e = e.Parent)
                e.RaiseTap(args);
        }
    }
}

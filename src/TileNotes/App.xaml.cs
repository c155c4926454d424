using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MelveNia.TileNotes;

namespace TileNotes
{
	public partial class App : Application
	{
		public PhoneApplicationFrame RootFrame { get; private set; }

		public App()
		{
			// Global handler for uncaught exceptions.
			UnhandledException += Application_UnhandledException;

			// Standard Silverlight initialization
			InitializeComponent();

			// Phone-specific initialization
			InitializePhoneApplication();

			// Show graphics profiling information while debugging.
			if (System.Diagnostics.Debugger.IsAttached)
			{
				// Display the current frame rate counters.
				Application.Current.Host.Settings.EnableFrameRateCounter = true;

				// Disable the application idle detection by setting the UserIdleDetectionMode property of the
				// PhoneApplicationService object to Disabled.
				// Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
				// and consume battery power when the user is not using the phone.
				PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
			}
		}

		// Code to execute when the application is launching (eg, from Start)
		// This code will not execute when the application is reactivated
		private void Application_Launching(object sender, LaunchingEventArgs e)
		{
		}

		// Code to execute when the application is activated (brought to foreground)
		// This code will not execute when the application is first launched
		private void Application_Activated(object sender, ActivatedEventArgs e)
		{
		}

		// Code to execute when the application is deactivated (sent to background)
		// This code will not execute when the application is closing
		private void Application_Deactivated(object sender, DeactivatedEventArgs e)
		{
		}

		// Code to execute when the application is closing (eg, user hit Back)
		// This code will not execute when the application is deactivated
		private void Application_Closing(object sender, ClosingEventArgs e)
		{
		}

		// Code to execute if a navigation fails
		private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
			if (System.Diagnostics.Debugger.IsAttached)
			{
				// A navigation has failed; break into the debugger
				System.Diagnostics.Debugger.Break();
			}
		}

		/// <summary>
		/// Only a navigation to the exact EditNoteView path with no query is redirected. Tile deep
		/// links carry "?id=N", so they never match and open the editor directly.
		/// </summary>
		private void RootFrame_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			if (e.Uri.ToString() == "/Views/EditNoteView.xaml")
			{
				Uri targetUri = e.Uri;
				bool startupNavigationRequired = false;
				// A missing setting counts as a first run. Renaming IsFirstRunSetting therefore
				// shows help again on existing installs.
				bool isFirstRun = Utility.Storage.GetStoredValue(Utility.IsFirstRunSetting, true);
				bool startAtList = Utility.Storage.GetStoredValue<StartupScreen>(Utility.StartupScreenSetting, StartupScreen.Edit) == StartupScreen.List;

				// The first run wins over the list startup preference. The flag is cleared before
				// redirecting, so help appears only once.
				if (isFirstRun)
				{
					// make sure any storage access only occurs at this point
					Utility.Storage.StoreValue(Utility.IsFirstRunSetting, false);

					targetUri = new Uri("/Views/HelpView.xaml", UriKind.Relative);
					startupNavigationRequired = true;
				}
				else if (startAtList)
				{
					targetUri = new Uri("/Views/NotesListView.xaml", UriKind.Relative);
					startupNavigationRequired = true;
				}

				if (startupNavigationRequired)
				{
					// The original navigation is cancelled. The replacement is queued on the
					// dispatcher so it starts after this Navigating event returns, not from inside
					// it.
					e.Cancel = true;

					// whatever frame is used, it will still have a fully loaded VisualTree
					// so this is going to dispatch the custom navigation after the fact
					RootFrame.Dispatcher.BeginInvoke(() =>
						{
							RootFrame.Navigate(targetUri);
						});
				}
			}
		}

		// Code to execute on Unhandled Exceptions
		private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			if (System.Diagnostics.Debugger.IsAttached)
			{
				// An unhandled exception has occurred; break into the debugger
				System.Diagnostics.Debugger.Break();
			}
			else
			{
				// An unhandled exception has occurred, record the error and display a message.

				// because the error state tracking can live across application starts/terminations
				// access is recorded via the Setting service.
				string lastError = "Unhandled Exception";

				if (e != null && e.ExceptionObject != null)
				{
					lastError = e.ExceptionObject.Message;
				}

				// The message goes through the settings store, so it survives the process ending.
				// StoreValue saves immediately, before the dialog is shown.
				Utility.Storage.StoreValue(Utility.LastErrorSetting, lastError);

				Utility.Error.ShowFatalErrorMessage();
			}
		}

		#region Phone application initialization

		// Avoid double-initialization
		private bool phoneApplicationInitialized = false;

		// Do not add any additional code to this method
		private void InitializePhoneApplication()
		{
			// The frame and handlers must be created once. A second pass would attach every
			// handler twice.
			if (phoneApplicationInitialized)
				return;

			RootFrame = new TransitionFrame();

			// RootVisual is set only after the first navigation completes. The handler then
			// detaches itself, so this runs once.
			RootFrame.Navigated += CompleteInitializePhoneApplication;
			// Hooked here so the startup redirect sees the very first navigation.
			RootFrame.Navigating += RootFrame_Navigating;

			RootFrame.NavigationFailed += RootFrame_NavigationFailed;

			phoneApplicationInitialized = true;
		}

		// Do not add any additional code to this method
		private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
		{
			// Set the root visual to allow the application to render
			if (RootVisual != RootFrame)
				RootVisual = RootFrame;

			// Remove this handler since it is no longer needed
			RootFrame.Navigated -= CompleteInitializePhoneApplication;
		}

		#endregion
	}
}

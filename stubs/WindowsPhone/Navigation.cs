// Stand-in for the Windows Phone 8 SDK and phone: pages and the frame that navigates between them
// (System.Windows.Navigation, Microsoft.Phone.Controls), with the back stack and the back key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; }
    }

    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame _frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            _frame = frame;
        }

        public Uri Source
        {
            get { return _frame.Source; }
        }

        public bool CanGoBack
        {
            get { return _frame.CanGoBack; }
        }

        public bool Navigate(Uri source)
        {
            return _frame.Navigate(source);
        }

        public void GoBack()
        {
            _frame.GoBack();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        internal Uri Source;

        public ApplicationBar ApplicationBar { get; set; }

        public NavigationContext NavigationContext { get; internal set; }

        public NavigationService NavigationService { get; internal set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
            BackKeyPress?.Invoke(this, e);
        }
    }

    /// <summary>Shows one page at a time: the page whose XAML stands at the path it is sent to.</summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> _backStack = new Stack<PhoneApplicationPage>();

        public Uri Source { get; private set; }

        public bool CanGoBack
        {
            get { return _backStack.Count > 0; }
        }

        public event EventHandler<NavigatingCancelEventArgs> Navigating;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// The whole navigation finishes before this returns, in this order: the old page's
        /// OnNavigatedFrom, then Navigated, then the new page's OnNavigatedTo. The phone's frame
        /// navigates asynchronously and shows the new page after Navigate has returned.
        /// </summary>
        public bool Navigate(Uri source)
        {
            if (Cancelled(source))
                return false;
            string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
            var assembly = Application.Current.GetType().Assembly;
            string className;
            try
            {
                className = (string)XamlLoader.Read(assembly, parts[0]).Attribute(System.Xml.Linq.XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml") + "Class");
            }
            catch (InvalidOperationException ex)
            {
                var failed = new NavigationFailedEventArgs(ex);
                NavigationFailed?.Invoke(this, failed);
                if (failed.Handled)
                    return false;
                throw;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(className));
            page.Source = source;
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext((parts.Length > 1 ? parts[1] : "")
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : ""));
            if (Content is PhoneApplicationPage current)
            {
                current.OnNavigatedFrom(new NavigationEventArgs(source));
                _backStack.Push(current);
            }
            Show(page);
            return true;
        }

        public void GoBack()
        {
            var previous = _backStack.Peek();
            if (Cancelled(previous.Source))
                return;
            _backStack.Pop();
            ((PhoneApplicationPage)Content).OnNavigatedFrom(new NavigationEventArgs(previous.Source));
            Show(previous);
        }

        /// <summary>The back key: the page may cancel it; else back, or false when the app closes on its first page.</summary>
        internal bool BackKey()
        {
            var args = new CancelEventArgs();
            ((PhoneApplicationPage)Content).OnBackKeyPress(args);
            if (args.Cancel)
                return true;
            if (CanGoBack)
            {
                GoBack();
                return true;
            }
            PhoneApplicationService.Current?.RaiseClosing();
            return false;
        }

        private bool Cancelled(Uri uri)
        {
            var navigating = new NavigatingCancelEventArgs(uri);
            Navigating?.Invoke(this, navigating);
            return navigating.Cancel;
        }

        private void Show(PhoneApplicationPage page)
        {
            Content = page;
            Source = page.Source;
            var args = new NavigationEventArgs(page.Source);
            Navigated?.Invoke(this, args);
            page.OnNavigatedTo(args);
        }
    }

    public class TransitionFrame : PhoneApplicationFrame
    {
    }
}

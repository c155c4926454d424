// Stand-in for the Windows Phone 8 SDK and phone: System.Windows, the element tree, properties and the
// application object, with only the members that TileNotes' code and XAML use.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using WindowsPhone;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public struct CornerRadius
    {
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplateVisualStateAttribute : Attribute
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; }
    }

    public class DependencyProperty
    {
        internal string Name;
        internal object DefaultValue;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            object defaultValue = typeMetadata != null ? typeMetadata.DefaultValue : propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            return new DependencyProperty { Name = name, DefaultValue = defaultValue };
        }
    }

    /// <summary>An object whose values are kept by name, so that bindings can follow and set them.</summary>
    public class DependencyObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }

        public object GetValue(DependencyProperty dp)
        {
            // Values are keyed by the property's name only, so two properties registered under one
            // name share a value whatever their owner types. The public DependencyObject keys each
            // value by the DependencyProperty object itself.
            return _values.TryGetValue(dp.Name, out var value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            Set(dp.Name, value);
        }

        internal T Get<T>(string name, T fallback = default(T))
        {
            return _values.TryGetValue(name, out var value) ? (T)value : fallback;
        }

        internal bool Has(string name)
        {
            return _values.ContainsKey(name);
        }

        internal void Set(string name, object value)
        {
            if (_values.TryGetValue(name, out var old) && Equals(old, value))
                return;
            _values[name] = value;
            OnValueChanged(name);
        }

        internal virtual void OnValueChanged(string name)
        {
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility
        {
            get { return Get("Visibility", Visibility.Visible); }
            set { Set("Visibility", value); }
        }

        public Transform RenderTransform { get; set; }

        public event EventHandler<GestureEventArgs> Tap;

        internal void RaiseTap(GestureEventArgs e)
        {
            Tap?.Invoke(this, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, BindingExpression> Bindings = new Dictionary<string, BindingExpression>();
        internal Dictionary<string, object> NameScope;
        private ResourceDictionary _resources;

        public string Name { get; set; }

        /// <summary>VisualStateManager.VisualStateGroups, set on a template's root.</summary>
        internal List<VisualStateGroup> VisualStateGroups { get; } = new List<VisualStateGroup>();

        public FrameworkElement Parent { get; internal set; }

        public object DataContext
        {
            get { return Has("DataContext") ? Get<object>("DataContext") : Parent?.DataContext; }
            set { Set("DataContext", value); }
        }

        public double Width
        {
            get { return Get("Width", double.NaN); }
            set { Set("Width", value); }
        }

        public double Height
        {
            get { return Get("Height", double.NaN); }
            set { Set("Height", value); }
        }

        public virtual double ActualHeight
        {
            // With no layout pass this is just Height, or 0 when Height is unset; on the phone
            // ActualHeight comes from measuring and arranging the element.
            get { return double.IsNaN(Height) ? 0 : Height; }
        }

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
        }

        public event SizeChangedEventHandler SizeChanged;

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
            {
                if (e.NameScope != null)
                    return e.NameScope.TryGetValue(name, out var found) ? found : null;
            }
            return null;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            return Bindings.TryGetValue(dp.Name, out var expression) ? expression : null;
        }

        /// <summary>The elements this one shows, in order.</summary>
        internal virtual IEnumerable<FrameworkElement> VisualChildren
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        internal void Adopt(object child)
        {
            if (child is FrameworkElement element)
            {
                element.Parent = this;
                element.RefreshBindings();
            }
        }

        internal void RefreshBindings()
        {
            foreach (var binding in Bindings.Values.ToList())
                binding.Refresh();
            foreach (var child in VisualChildren.ToList())
                child.RefreshBindings();
        }

        internal void RaiseSizeChanged()
        {
            SizeChanged?.Invoke(this, new SizeChangedEventArgs());
        }

        internal override void OnValueChanged(string name)
        {
            if (name == "DataContext")
                RefreshBindings();
            else if (Bindings.TryGetValue(name, out var binding) && binding.WritesBackOnChange)
                binding.UpdateSource();
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Style
    {
        public Type TargetType { get; set; }

        public IList Setters { get; } = new List<Setter>();
    }

    public class Setter
    {
        public string Property { get; set; }

        public object Value { get; set; }
    }

    /// <summary>A piece of XAML that makes a new element tree each time it is used.</summary>
    public class FrameworkTemplate
    {
        internal XElement Content;
        internal object Root;

        public Type TargetType { get; set; }

        internal FrameworkElement Build(out Dictionary<string, object> names)
        {
            return (FrameworkElement)XamlLoader.Build(Content, Root, out names);
        }
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent()
        {
            return Build(out _);
        }
    }

    public static class VisualStateManager
    {
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            // useTransitions is ignored and nothing runs over time: the state's last key frames
            // are set at once. The phone plays the state's storyboard and, when this is true, its
            // transitions.
            return control.GoToState(stateName);
        }
    }

    public class VisualStateGroup
    {
        public List<VisualState> States { get; } = new List<VisualState>();
    }

    public class VisualState
    {
        internal string Name;

        public Storyboard Storyboard { get; set; }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // No dialog is shown and nothing blocks. An OK-only box gives OK, and an OK/Cancel box
            // takes the next queued answer of Device.Answers, or OK when the queue is empty; the
            // phone waits for the user instead.
            var answer = button == MessageBoxButton.OK || Device.Answers.Count == 0 ? MessageBoxResult.OK : Device.Answers.Dequeue();
            Device.Log.WriteLine("dialog: " + caption + ": " + messageBoxText + " -> " + answer);
            return answer;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; }

        public bool Handled { get; set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Builds the XAML that stands at <paramref name="resourceLocator"/> in the component's assembly into the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, XamlLoader.Read(component.GetType().Assembly, resourceLocator.OriginalString));
        }

        internal bool RaiseUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }
}

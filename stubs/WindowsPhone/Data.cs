// Stand-in for the Windows Phone 8 SDK and phone: data binding (System.Windows.Data) against the inherited
// DataContext, dotted paths, refreshed on INotifyPropertyChanged, TwoWay writing back; gestures; the dispatcher.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace System.Windows.Data
{
    /// <summary>
    /// Only OneWay and TwoWay exist here, while Silverlight's BindingMode also has OneTime.
    /// </summary>
    public enum BindingMode { OneWay, TwoWay }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public string Path { get; set; } = "";

        public BindingMode Mode { get; set; }

        public IValueConverter Converter { get; set; }
    }

    public class BindingExpression
    {
        private readonly FrameworkElement _target;
        private readonly PropertyInfo _property;
        private readonly Binding _binding;
        private readonly List<INotifyPropertyChanged> _watched = new List<INotifyPropertyChanged>();
        private bool _refreshing;

        internal BindingExpression(FrameworkElement target, PropertyInfo property, Binding binding)
        {
            _target = target;
            _property = property;
            _binding = binding;
        }

        private string[] Steps
        {
            get { return _binding.Path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        /// <summary>TwoWay writes back on each change; a TextBox's text only on UpdateSource, as it does on the phone.</summary>
        internal bool WritesBackOnChange
        {
            // On the phone a TextBox's TwoWay text is also written back when the box loses focus.
            // This stub has no focus, so only an explicit UpdateSource writes it.
            get { return !_refreshing && _binding.Mode == BindingMode.TwoWay && !(_target is TextBox); }
        }

        /// <summary>Sets the target from the source, and follows every object on the path for changes.</summary>
        internal void Refresh()
        {
            foreach (var source in _watched)
                source.PropertyChanged -= OnSourceChanged;
            _watched.Clear();
            object value = _target.DataContext;
            if (value == null)
                return;
            foreach (var step in Steps)
            {
                if (value is INotifyPropertyChanged source)
                {
                    source.PropertyChanged += OnSourceChanged;
                    _watched.Add(source);
                }
                value = value?.GetType().GetProperty(step)?.GetValue(value);
            }
            if (_binding.Converter != null)
                value = _binding.Converter.Convert(value, _property.PropertyType, null, CultureInfo.CurrentCulture);
            _refreshing = true;
            try
            {
                _property.SetValue(_target, Coerce(value, _property.PropertyType));
            }
            finally
            {
                _refreshing = false;
            }
        }

        public void UpdateSource()
        {
            object owner = _target.DataContext;
            var steps = Steps;
            foreach (var step in steps.Take(steps.Length - 1))
                owner = owner?.GetType().GetProperty(step)?.GetValue(owner);
            var property = owner?.GetType().GetProperty(steps.Last());
            if (property == null)
                return;
            object value = _property.GetValue(_target);
            if (_binding.Converter != null)
                value = _binding.Converter.ConvertBack(value, property.PropertyType, null, CultureInfo.CurrentCulture);
            property.SetValue(owner, Coerce(value, property.PropertyType));
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
        }

        internal static object Coerce(object value, Type type)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
                return value.ToString();
            if (type.IsEnum)
                return Enum.Parse(type, value.ToString());
            if (type == typeof(Uri))
                return new Uri(value.ToString(), UriKind.RelativeOrAbsolute);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace System.Windows.Threading
{
    /// <summary>The UI thread's queue: work begun here runs once the current action is done.</summary>
    public class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();
        private readonly Queue<Action> _queue = new Queue<Action>();

        public void BeginInvoke(Action a)
        {
            _queue.Enqueue(a);
        }

        internal void RunQueued()
        {
            while (_queue.Count > 0)
                _queue.Dequeue()();
        }
    }
}

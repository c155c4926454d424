// Stand-in for the Windows Phone 8 SDK and phone: the controls of System.Windows.Controls that TileNotes'
// code and XAML use. Nothing is drawn: a text's height is worked out from its lines and font size.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace System.Windows.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public class ControlTemplate : FrameworkTemplate
    {
    }

    public class Control : FrameworkElement
    {
        private FrameworkElement _templateRoot;
        private Dictionary<string, object> _templateNames;
        internal string VisualState;

        protected object DefaultStyleKey { get; set; }

        public ControlTemplate Template { get; set; }

        public virtual void OnApplyTemplate()
        {
        }

        protected DependencyObject GetTemplateChild(string childName)
        {
            return _templateNames != null && _templateNames.TryGetValue(childName, out var child) ? child as DependencyObject : null;
        }

        /// <summary>Builds the template, the default style's from /Themes/Generic.xaml when none is set.</summary>
        internal void ApplyTemplate()
        {
            if (Template == null && DefaultStyleKey is Type key)
                Template = XamlLoader.DefaultTemplate(key);
            if (Template == null || _templateRoot != null)
                return;
            _templateRoot = Template.Build(out _templateNames);
            Adopt(_templateRoot);
            OnApplyTemplate();
        }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return _templateRoot != null ? new[] { _templateRoot } : base.VisualChildren; }
        }

        /// <summary>Sets at once the last key frame of each animation in the template's state of that name.</summary>
        internal bool GoToState(string stateName)
        {
            VisualState = stateName;
            var state = _templateRoot?.VisualStateGroups.SelectMany(g => g.States).FirstOrDefault(s => s.Name == stateName);
            if (state == null)
                return false;
            foreach (var animation in state.Storyboard.Children.OfType<ObjectAnimationUsingKeyFrames>())
            {
                var target = _templateNames[animation.TargetName];
                var property = target.GetType().GetProperty(animation.TargetProperty);
                property.SetValue(target, BindingExpression.Coerce(animation.KeyFrames.Last().Value, property.PropertyType));
            }
            return true;
        }
    }

    public class ContentControl : Control
    {
        public object Content
        {
            get { return Get<object>("Content"); }
            set { Set("Content", value); }
        }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return Content is FrameworkElement content ? base.VisualChildren.Append(content) : base.VisualChildren; }
        }

        internal override void OnValueChanged(string name)
        {
            if (name == "Content")
                Adopt(Content);
            base.OnValueChanged(name);
        }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement _owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            _owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            ((FrameworkElement)this[index]).Parent = null;
            base.RemoveItem(index);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return Children.Cast<FrameworkElement>(); }
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text
        {
            get { return Get<string>("Text"); }
            set { Set("Text", value); }
        }

        public double FontSize
        {
            get { return Get("FontSize", 20.0); }
            set { Set("FontSize", value); }
        }

        /// <summary>The height of the text's lines at its font size.</summary>
        public override double ActualHeight
        {
            // Unlike the phone's layout, which measures the rendered text and wraps it to the
            // width, only line breaks count here: "a\nb" at the default 20 gives 2 × 20 × 4 / 3 ≈
            // 53.3 at any width.
            get { return string.IsNullOrEmpty(Text) ? 0 : Text.Split('\n').Length * FontSize * 4 / 3; }
        }

        internal override void OnValueChanged(string name)
        {
            if (name == "Text" || name == "FontSize")
                RaiseSizeChanged();
            base.OnValueChanged(name);
        }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event TextChangedEventHandler TextChanged;

        internal override void OnValueChanged(string name)
        {
            if (name == "Text")
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            base.OnValueChanged(name);
        }
    }

    public class Button : Primitives.ButtonBase
    {
    }

    public class HyperlinkButton : Primitives.ButtonBase
    {
    }

    public class CheckBox : Primitives.ToggleButton
    {
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source
        {
            get { return Get<ImageSource>("Source"); }
            set { Set("Source", value); }
        }
    }

    public class ListBoxItem : ContentControl
    {
    }

    /// <summary>A list that shows its Items, or one element per item of ItemsSource made from ItemTemplate.</summary>
    public class ListBox : Control
    {
        private List<FrameworkElement> _containers = new List<FrameworkElement>();

        public ListBox()
        {
            Items.CollectionChanged += (s, e) => Generate();
        }

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        public IEnumerable ItemsSource
        {
            get { return Get<IEnumerable>("ItemsSource"); }
            set { Set("ItemsSource", value); }
        }

        public DataTemplate ItemTemplate { get; set; }

        public int SelectedIndex
        {
            get { return Get("SelectedIndex", -1); }
            set { Set("SelectedIndex", value); }
        }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return _containers; }
        }

        internal override void OnValueChanged(string name)
        {
            if (name == "ItemsSource")
            {
                if (ItemsSource is INotifyCollectionChanged observable)
                    observable.CollectionChanged += (s, e) => { if (s == ItemsSource) Generate(); };
                Generate();
            }
            base.OnValueChanged(name);
        }

        private void Generate()
        {
            _containers = (ItemsSource ?? Items).Cast<object>().Select(MakeContainer).ToList();
            foreach (var container in _containers)
                Adopt(container);
        }

        /// <summary>
        /// Unlike the public ListBox, which wraps each item that is not a ListBoxItem in a
        /// ListBoxItem, here a FrameworkElement item is shown as it is, and any other item is shown
        /// directly as the template's content or a TextBlock.
        /// </summary>
        private FrameworkElement MakeContainer(object item)
        {
            if (item is FrameworkElement element)
                return element;
            var container = ItemTemplate != null ? (FrameworkElement)ItemTemplate.LoadContent() : new TextBlock { Text = item.ToString() };
            container.DataContext = item;
            return container;
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked
        {
            get { return Get<bool?>("IsChecked", false); }
            set { Set("IsChecked", value); }
        }

        internal override void OnClick()
        {
            // A null IsChecked becomes true here, while the public ToggleButton turns null into
            // false; IsThreeState is not modelled, so true always goes to false.
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }
}

// Stand-in for the Windows Phone 8 SDK and phone: the XAML loader behind Application.LoadComponent. It builds
// the element tree of App.xaml, a page, a template or /Themes/Generic.xaml, as design.md part 1 describes.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] DefaultNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging" };
        private static readonly string[] ContentProperties = { "Children", "Items", "Setters", "Content", "States", "Storyboard", "KeyFrames" };
        private static readonly Dictionary<Assembly, ResourceDictionary> Themes = new Dictionary<Assembly, ResourceDictionary>();

        private readonly object _root;
        private readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        private readonly List<object> _ancestors = new List<object>();

        private XamlLoader(object root)
        {
            _root = root;
        }

        internal static XElement Read(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                    throw new InvalidOperationException("No XAML at " + path);
                return XDocument.Load(stream).Root;
            }
        }

        /// <summary>Fills an existing object (App, a page) from its XAML; its x:Names become its name scope.</summary>
        internal static void Load(object component, XElement element)
        {
            var loader = new XamlLoader(component);
            loader.Fill(component, element);
            if (component is FrameworkElement root)
                root.NameScope = loader._names;
        }

        /// <summary>Builds a new tree; events go to the handlers of <paramref name="root"/>.</summary>
        internal static object Build(XElement element, object root, out Dictionary<string, object> names)
        {
            var loader = new XamlLoader(root);
            var built = loader.Create(element);
            names = loader._names;
            if (built is FrameworkElement top)
                top.NameScope = names;
            return built;
        }

        internal static ControlTemplate DefaultTemplate(Type key)
        {
            if (!Themes.TryGetValue(key.Assembly, out var theme))
            {
                theme = new ResourceDictionary();
                Load(theme, Read(key.Assembly, "/Themes/Generic.xaml"));
                Themes[key.Assembly] = theme;
            }
            return theme.TryGetValue(key, out var style)
                ? ((Style)style).Setters.Cast<Setter>().Where(s => s.Property == "Template").Select(s => s.Value).OfType<ControlTemplate>().FirstOrDefault()
                : null;
        }

        private object Create(XElement element)
        {
            var created = Activator.CreateInstance(ResolveType(element.Name), true);
            // Unlike the platform, which applies a control's template later when it is measured
            // for layout, this stub applies it as soon as the element's attributes and children
            // are filled.
            Fill(created, element);
            (created as Control)?.ApplyTemplate();
            return created;
        }

        private void Fill(object target, XElement element)
        {
            var type = target.GetType();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    _names[attribute.Value] = target;
                    if (target is FrameworkElement named)
                        named.Name = attribute.Value;
                    else if (target is VisualState state)
                        state.Name = attribute.Value;
                }
                else if (target is Timeline timeline && name == "Storyboard.TargetName")
                {
                    timeline.TargetName = attribute.Value;
                }
                else if (target is Timeline animated && name == "Storyboard.TargetProperty")
                {
                    animated.TargetProperty = attribute.Value;
                }
                else if (attribute.Name.Namespace == X || name.Contains("."))
                {
                    // x:Class, x:Key and the other attached properties (Grid.Row) are passed over
                }
                else if (type.GetEvent(name) is EventInfo e)
                {
                    var handler = _root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, _root, handler));
                }
                else if (type.GetProperty(name) is PropertyInfo property && property.CanWrite)
                {
                    SetProperty(target, property, attribute.Value, element);
                }
            }
            if (target is FrameworkTemplate template)
            {
                template.Content = element.Elements().First();
                template.Root = _root;
                return;
            }
            _ancestors.Add(target);
            foreach (var child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (name.Contains("."))
                {
                    var property = type.GetProperty(name.Substring(name.IndexOf('.') + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    var current = property?.GetValue(target);
                    if (current is IList || current is IDictionary)
                    {
                        foreach (var item in child.Elements())
                            Add(current, item);
                    }
                    else if (property != null && property.CanWrite)
                    {
                        property.SetValue(target, Create(child.Elements().First()));
                    }
                }
                else if (target is ResourceDictionary)
                {
                    Add(target, child);
                }
                else
                {
                    // The content property is picked from a fixed list of names here, whereas the
                    // platform reads it from the type's ContentPropertyAttribute.
                    var property = ContentProperties.Select(p => type.GetProperty(p)).First(p => p != null);
                    if (property.GetValue(target) is IList list)
                        Add(list, child);
                    else
                        property.SetValue(target, Create(child));
                }
            }
            _ancestors.Remove(target);
        }

        private void Add(object collection, XElement element)
        {
            var item = Create(element);
            if (collection is IDictionary dictionary)
                dictionary[(object)(string)element.Attribute(X + "Key") ?? (object)(string)element.Attribute(X + "Name") ?? ((Style)item).TargetType] = item;
            else
                ((IList)collection).Add(item);
        }

        private void SetProperty(object target, PropertyInfo property, string value, XElement element)
        {
            // Only {Binding and {StaticResource are recognised; other markup extensions the
            // platform understands, such as {TemplateBinding} or {x:Null}, fall through to plain
            // text conversion in this stub.
            if (value.StartsWith("{Binding"))
            {
                var binding = ParseBinding(value.Substring(8, value.Length - 9));
                var expression = new BindingExpression((FrameworkElement)target, property, binding);
                ((FrameworkElement)target).Bindings[property.Name] = expression;
                expression.Refresh();
            }
            else if (value.StartsWith("{StaticResource"))
            {
                property.SetValue(target, FindResource(value));
            }
            else if (property.PropertyType == typeof(Type))
            {
                var prefix = value.Contains(":") ? element.GetNamespaceOfPrefix(value.Split(':')[0]) : element.GetDefaultNamespace();
                property.SetValue(target, ResolveType(prefix + value.Split(':').Last()));
            }
            else
            {
                property.SetValue(target, BindingExpression.Coerce(value, property.PropertyType));
            }
        }

        /// <summary>Reads "Path, Mode=TwoWay, Converter={StaticResource K}".</summary>
        private Binding ParseBinding(string text)
        {
            var binding = new Binding();
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == ',' && depth == 0))
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (text[i] == '{')
                    depth++;
                else if (text[i] == '}')
                    depth--;
            }
            foreach (var part in parts.Where(p => p.Length > 0))
            {
                int equals = part.IndexOf('=');
                string key = equals < 0 ? "Path" : part.Substring(0, equals).Trim();
                string value = part.Substring(equals + 1).Trim();
                // Only Path, Mode and Converter are read; other keys the platform's Binding
                // accepts, such as ElementName, Source or ConverterParameter, are silently ignored
                // here.
                if (key == "Path")
                    binding.Path = value;
                else if (key == "Mode")
                    binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value);
                else if (key == "Converter")
                    binding.Converter = (IValueConverter)FindResource(value);
            }
            return binding;
        }

        /// <summary>Finds {StaticResource K} in the resources of the elements around it, then the application's.</summary>
        private object FindResource(string reference)
        {
            string key = reference.Trim('{', '}').Substring("StaticResource".Length).Trim();
            var scopes = _ancestors.AsEnumerable().Reverse()
                .Select(a => a is ResourceDictionary d ? d : a is FrameworkElement e ? e.Resources : (a as Application)?.Resources)
                .Append(Application.Current?.Resources);
            foreach (var scope in scopes.Where(s => s != null))
            {
                if (scope.TryGetValue(key, out var found))
                    return found;
            }
            throw new InvalidOperationException("No resource " + key);
        }

        private static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            // The ;assembly= part of a clr-namespace is dropped and every loaded assembly is
            // searched, whereas the platform looks only in the assembly it names.
            var namespaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : DefaultNamespaces;
            var found = namespaces
                .SelectMany(n => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n + "." + name.LocalName)))
                .FirstOrDefault(t => t != null);
            return found ?? throw new InvalidOperationException("Unknown element " + name);
        }
    }
}

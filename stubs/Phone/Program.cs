// The start: the stand-in phone's own part. It launches TileNotes on the stand-in SDK (stubs/WindowsPhone),
// prints the page, then takes one typed line per user action from standard input and prints the page again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WindowsPhone;

static class Program
{
    private const string Help = "lines: tap NAME|TEXT [N] | type NAME TEXT | select NAME ITEM|N | menu TEXT | back | answer ok|cancel | photo FILE|none | tiles | open N|URI";
    private static TileNotes.App _app;

    private static void Main()
    {
        Device.Install();
        bool running = Device.Act(() =>
        {
            _app = new TileNotes.App();
            PhoneApplicationService.Current.RaiseLaunching();
            return Open("/");
        });
        string line;
        while (running && (line = Console.ReadLine()) != null)
        {
            Print();
            Console.WriteLine("> " + line);
            var action = Parse(line.Trim());
            if (action != null)
                running = Device.Act(action);
        }
        if (running)
            Print();
        else
            Console.WriteLine("app closed");
    }

    /// <summary>The action a line asks for, or null (said why) when it names nothing on the page.</summary>
    private static Func<bool> Parse(string line)
    {
        var words = line.Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1] : "";
        var page = (PhoneApplicationPage)_app.RootFrame.Content;
        switch (words[0])
        {
            case "tap":
                var tapped = Find(rest);
                return tapped == null ? null : () => { Device.Tap(tapped); return true; };
            case "type":
                var parts = rest.Split(new[] { ' ' }, 2);
                var box = Find(parts[0]) as TextBox;
                string text = parts.Length > 1 ? parts[1].Replace("\\n", "\n") : "";
                return box == null ? null : () => { box.Text = text; return true; };
            case "select":
                var pick = rest.Split(new[] { ' ' }, 2);
                var list = Find(pick[0]) as ListBox;
                var items = list?.VisualChildren.Select(Text).ToList();
                int index = items == null || pick.Length < 2 ? -1 : int.TryParse(pick[1], out var n) ? n - 1 : items.IndexOf(pick[1]);
                if (index < 0 || index >= items.Count)
                    return Missing(rest);
                return () => { list.SelectedIndex = index; return true; };
            case "menu":
                var item = page.ApplicationBar != null && page.ApplicationBar.IsVisible
                    ? page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().FirstOrDefault(i => i.Text == rest)
                    : null;
                return item == null ? Missing(rest) : () => { item.RaiseClick(); return true; };
            case "back":
                return () => _app.RootFrame.BackKey();
            case "answer":
                Device.Answers.Enqueue(rest == "cancel" ? MessageBoxResult.Cancel : MessageBoxResult.OK);
                return null;
            case "photo":
                Device.PhotoToPick = rest == "none" ? null : rest;
                return null;
            case "tiles":
                int number = 1;
                foreach (var tile in ShellTile.ActiveTiles)
                {
                    var d = tile.Data;
                    Console.WriteLine("tile " + number++ + ": " + tile.NavigationUri + " front=" + d.BackgroundImage + " back=" + d.BackBackgroundImage + " title=\"" + d.Title + "\" backtitle=\"" + d.BackTitle + "\" backcontent=\"" + d.BackContent + "\"");
                }
                return null;
            case "open":
                var uri = int.TryParse(rest, out var t) ? ShellTile.ActiveTiles.ElementAtOrDefault(t - 1)?.NavigationUri.OriginalString : rest;
                return uri == null ? Missing(rest) : () => Open(uri);
            default:
                Console.WriteLine(Help);
                return null;
        }
    }

    private static Func<bool> Missing(string what)
    {
        Console.WriteLine("nothing on the page is " + what);
        return null;
    }

    /// <summary>Opens a page of the app; "/" is the start page that WMAppManifest.xml's DefaultTask names.</summary>
    private static bool Open(string uri)
    {
        if (uri == "/")
        {
            var manifest = XamlLoader.Read(typeof(TileNotes.App).Assembly, "/Properties/WMAppManifest.xml");
            uri = "/" + (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
        }
        _app.RootFrame.Navigate(new Uri(uri, UriKind.Relative));
        return true;
    }

    /// <summary>The shown element whose x:Name or text is <paramref name="target"/>; a number after it picks the n-th.</summary>
    private static FrameworkElement Find(string target)
    {
        var words = target.Split(' ');
        int n = 1;
        if (words.Length > 1 && int.TryParse(words.Last(), out n))
            target = string.Join(" ", words.Take(words.Length - 1));
        else
            n = 1;
        var found = Shown((FrameworkElement)_app.RootFrame.Content).Where(e => e.Name == target || Text(e) == target).ElementAtOrDefault(n - 1);
        if (found == null)
            Missing(target);
        return found;
    }

    private static IEnumerable<FrameworkElement> Shown(FrameworkElement element)
    {
        if (element.Visibility == Visibility.Collapsed)
            yield break;
        yield return element;
        foreach (var child in element.VisualChildren.SelectMany(Shown))
            yield return child;
    }

    private static string Text(FrameworkElement element)
    {
        return element is TextBlock block ? block.Text : element is TextBox box ? box.Text : (element as ContentControl)?.Content as string;
    }

    private static void Print()
    {
        var page = (PhoneApplicationPage)_app.RootFrame.Content;
        Console.WriteLine("--- " + _app.RootFrame.Source);
        Print(page, 0);
        if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
            Console.WriteLine("app bar: " + string.Join(" | ", page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Select(i => i.Text)));
    }

    private static void Print(FrameworkElement element, int depth)
    {
        string text = Text(element);
        string line = new string(' ', depth * 2) + element.GetType().Name
            + (element.Name != null ? " #" + element.Name : "")
            + (text != null ? " \"" + text.Replace("\n", "\\n") + "\"" : "")
            + (element is ToggleButton toggle && toggle.IsChecked == true ? " [checked]" : "")
            + (element is ListBox list && list.SelectedIndex >= 0 ? " [selected " + (list.SelectedIndex + 1) + "]" : "")
            + (element is Control control && control.VisualState != null ? " [state " + control.VisualState + "]" : "")
            + (element is Image image && image.Source != null ? " [picture]" : "");
        if (element.Visibility == Visibility.Collapsed)
        {
            Console.WriteLine(line + " (collapsed)");
            return;
        }
        Console.WriteLine(line);
        foreach (var child in element.VisualChildren)
            Print(child, depth + 1);
    }
}

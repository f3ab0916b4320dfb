// Stand-in for the phone: starts the app from its assembly, navigates to the page that its manifest names and
// prints the screen as text; then each line of input is one action of a person: type NAME TEXT, pick NAME TEXT,
// tap NAME, back. The app runs on one UI thread, drained after each action.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

public static class Phone
{
    public static void Main(string[] args)
    {
        Run(Assembly.LoadFrom(args[0]), Console.In);
    }

    public static void Run(Assembly app, TextReader input)
    {
        var ui = new UIThread();
        var before = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(ui);
        try
        {
            if (!ui.Run(() => Start(app)))
                return;
            var tile = ShellTile.ActiveTiles.First().data;
            Console.WriteLine($"tile: {tile.BackgroundImage} / back: {tile.BackTitle} on {tile.BackBackgroundImage}");
            for (string line; (line = input.ReadLine()) != null && line != "back";)
            {
                Console.WriteLine("> " + line);
                if (!ui.Run(() => Act(line.Split(' ', 3))))
                    return;
            }
            Console.WriteLine("> back");
            ui.Run(() =>
            {
                ((PhoneApplicationPage)PhoneApplicationFrame.First.Content).OnNavigatedFrom(new NavigationEventArgs());
                PhoneApplicationService.Current.Close();
            });
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(before);
        }
    }

    private static void Start(Assembly app)
    {
        PhoneApplicationFrame.First = null;
        Activator.CreateInstance(app.GetTypes().First(t => t.IsSubclassOf(typeof(Application))));
        PhoneApplicationService.Current.Launch();
        var manifest = XElement.Load(Path.Combine(Path.GetDirectoryName(app.Location), "Properties", "WMAppManifest.xml"));
        var page = (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
        PhoneApplicationFrame.First.Navigate(new Uri("/" + page, UriKind.Relative));
    }

    private static void Act(string[] action)
    {
        var element = action.Length > 1 ? ((FrameworkElement)PhoneApplicationFrame.First.Content).FindName(action[1]) : null;
        var text = action.Length > 2 ? action[2] : "";
        if (element == null)
            Console.WriteLine("nothing on the screen is named " + action.ElementAtOrDefault(1));
        else if (action[0] == "type")
            ((TextBox)element).Text = text;
        else if (action[0] == "pick")
        {
            var picker = (ListPicker)element;
            var index = picker.ItemsSource.Cast<object>().Select(item => Show(picker.ItemTemplate.LoadContent(item))).ToList().FindIndex(shown => shown.Contains(text));
            if (index < 0)
                Console.WriteLine("no item shows " + text);
            else
                picker.SelectedIndex = index;
        }
        else if (action[0] == "tap")
            ((Button)element).Tap();
        else
            Console.WriteLine("unknown action: " + action[0]);
    }

    private static string Show(object element)
    {
        switch (element)
        {
            case TextBlock block:
                return block.Text;
            case TextBox box:
                return $"{box.Name}: {box.Text}";
            case ListPicker picker:
                return $"{picker.Name}: {Show(picker.ItemTemplate.LoadContent(picker.ItemsSource.Cast<object>().ElementAt(picker.SelectedIndex)))}";
            case Button button:
                return $"[{button.Content}]" + (button.IsEnabled ? "" : " (disabled)");
            case PerformanceProgressBar bar:
                return "progress: " + (bar.IsIndeterminate ? "running" : "idle");
            case Panel panel:
                return string.Join(Environment.NewLine, panel.Children.Select(Show));
            case ContentControl control:
                return Show(control.Content);
        }
        return "";
    }

    // The app's UI thread: runs what is posted to it, and counts the async operations still pending.
    private class UIThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int pending;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref pending);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref pending);
            queue.Add(() => { });
        }

        // Runs the action, then what is queued until nothing is pending, and prints the screen. An exception
        // that escapes goes to Application.UnhandledException and ends the app.
        public bool Run(Action action)
        {
            try
            {
                action();
                while (pending > 0 || queue.Count > 0)
                    queue.Take()();
            }
            catch (Exception e)
            {
                Console.WriteLine("unhandled exception: " + e.GetBaseException().Message);
                Application.Current?.OnUnhandledException(e);
                return false;
            }
            Console.WriteLine(Show(Application.Current.RootVisual));
            Console.WriteLine();
            return true;
        }
    }
}

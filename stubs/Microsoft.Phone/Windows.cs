// Stand-in for the phone's Silverlight runtime (System.Windows and what lies under it): only the types and
// members that the app's code and XAML use. No layout, fonts, theme or drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public UIElement RootVisual { get; set; }
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// The event args carry nothing here, so handlers cannot read ExceptionObject or set
        /// Handled as Silverlight's args allow.
        /// </summary>
        internal void OnUnhandledException(Exception e)
        {
            UnhandledException?.Invoke(this, new ApplicationUnhandledExceptionEventArgs());
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            new Xaml(component).Fill(component, Xaml.Read(component.GetType().Assembly, resourceLocator), null);
        }
    }

    public class SilverlightHost
    {
        public HostSettings Settings { get; } = new HostSettings();
    }

    public class HostSettings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class UIElement
    {
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public string Name { get; set; }
        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();

        public object FindName(string name)
        {
            return names.TryGetValue(name, out var element) ? element : null;
        }
    }

    public class DataTemplate
    {
        internal Xaml xaml;
        internal XElement content;

        internal object LoadContent(object item)
        {
            return xaml.Create(content, item);
        }
    }

    public static class MessageBox
    {
        /// <summary>
        /// Writes the text to the console and returns at once; the phone shows a modal box and
        /// blocks until the user dismisses it.
        /// </summary>
        public static void Show(string messageBoxText)
        {
            Console.WriteLine("MessageBox: " + messageBoxText);
        }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class Button : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        internal void Tap()
        {
            if (IsEnabled)
                Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}

namespace System.IO.IsolatedStorage
{
    // The app's settings, kept in ApplicationSettings.xml in the app's output folder, or in the folder that the
    // ISOLATED_STORAGE environment variable names.
    public class IsolatedStorageSettings : Dictionary<string, object>
    {
        private static IsolatedStorageSettings applicationSettings;
        private string file;

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("ISOLATED_STORAGE") ?? Path.GetDirectoryName(Application.Current.GetType().Assembly.Location);
                var file = Path.Combine(folder, "ApplicationSettings.xml");
                if (applicationSettings?.file != file)
                {
                    applicationSettings = new IsolatedStorageSettings { file = file };
                    // Each value comes back as a string whatever type was saved, while the phone's
                    // settings store keeps each value's type across restarts.
                    if (File.Exists(file))
                        foreach (var setting in XElement.Load(file).Elements())
                            applicationSettings.Add((string)setting.Attribute("key"), setting.Value);
                }
                return applicationSettings;
            }
        }

        public bool Contains(string key)
        {
            return ContainsKey(key);
        }

        public void Save()
        {
            new XElement("settings", this.Select(s => new XElement("setting", new XAttribute("key", s.Key), s.Value))).Save(file);
        }
    }
}

// Stand-in for Microsoft.Phone and the phone toolkit (Microsoft.Phone.Controls, Microsoft.Phone.Shell): only the
// types and members that the app's code and XAML use.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        // The first frame that the app creates: the one the phone navigates.
        internal static PhoneApplicationFrame First;

        public PhoneApplicationFrame()
        {
            First = First ?? this;
        }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// Navigation here is synchronous: it sets Content and raises Navigated and OnNavigatedTo
        /// before returning. Silverlight's frame navigates asynchronously and keeps a back stack.
        /// </summary>
        public bool Navigate(Uri source)
        {
            var assembly = Application.Current.GetType().Assembly;
            var xaml = Xaml.Read(assembly, source);
            if (xaml == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return false;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType((string)xaml.Attribute(Xaml.X + "Class")));
            Content = page;
            var e = new NavigationEventArgs();
            Navigated?.Invoke(this, e);
            page.OnNavigatedTo(e);
            return true;
        }
    }

    public class PhoneApplicationPage : ContentControl
    {
        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class ListPicker : Control
    {
        private IEnumerable itemsSource;
        private int selectedIndex = -1;

        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate FullModeItemTemplate { get; set; }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                SelectedIndex = 0;
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }
    }

    public class PerformanceProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        /// <summary>
        /// This stub never raises Activated or Deactivated, and UserIdleDetectionMode has no
        /// effect; the phone raises these events when an app is resumed or sent away.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void Launch()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void Close()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ShellTile
    {
        internal StandardTileData data;

        // The app's own tile, the one its manifest's primary token names.
        public static ShellTile[] ActiveTiles { get; } = { new ShellTile() };

        public void Update(StandardTileData data)
        {
            this.data = data;
        }
    }

    public class StandardTileData
    {
        public Uri BackgroundImage { get; set; }
        public string BackTitle { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }
}

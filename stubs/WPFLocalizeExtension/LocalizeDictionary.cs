// Stand-in for WPFLocalizeExtension's LocalizeDictionary: holds the current UI culture, announces its
// changes, and looks localized values up in the WPF resources the program has loaded.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;

namespace WPFLocalizeExtension.Engine
{
    public sealed class LocalizeDictionary : INotifyPropertyChanged
    {
        private static readonly Lazy<LocalizeDictionary> instance =
            new Lazy<LocalizeDictionary>(() => new LocalizeDictionary());

        private CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

        private LocalizeDictionary()
        {
        }

        public static LocalizeDictionary Instance => instance.Value;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The culture the program shows; setting a different one raises PropertyChanged("Culture").</summary>
        public CultureInfo Culture
        {
            get => culture;
            set
            {
                CultureInfo newCulture = value ?? CultureInfo.InvariantCulture;
                if (Equals(culture, newCulture))
                {
                    return;
                }

                culture = newCulture;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
            }
        }

        /// <summary>
        /// Looks key up in the resources of the main window and the application (the callers pass no
        /// target). The program loads the dictionary of its current language there, so culture only
        /// documents which language the caller expects. Returns null when the key is not found.
        /// </summary>
        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            Application application = Application.Current;
            if (application == null)
            {
                return null;
            }

            return application.CheckAccess()
                ? FindInApplication(application, key)
                : application.Dispatcher.Invoke(() => FindInApplication(application, key));
        }

        private static object FindInApplication(Application application, string key)
        {
            return application.MainWindow?.TryFindResource(key) ?? application.TryFindResource(key);
        }
    }
}

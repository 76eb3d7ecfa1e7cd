using System;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Base of the settings views hosted in a page. The view carries its own copy of the theme
    /// and the language dictionary in its resources, so it can be styled before it is shown.
    /// </summary>
    public class BaseUserControl : UserControl
    {
        private ResourceDictionary _themeDictionary;

        public void ApplyDeviceContentSettings(DeviceContentSettings settings)
        {
            if (settings == null)
                return;
            LoadThemeResources(settings.Theme);
            LoadLanguageResources(settings.Language);
        }

        /// <summary>
        /// Same theme files as MainWindow.SetMainWindowThemeStyle; a theme with none keeps the
        /// current one.
        /// </summary>
        protected void LoadThemeResources(ThemeStyle theme)
        {
            string file;
            if (theme == ThemeStyle.ROG)
                file = "Theme_ROG.xaml";
            else if (theme == ThemeStyle.Standard)
                file = "Theme_STD.xaml";
            else if (theme == ThemeStyle.ProArt)
                file = "Theme_ProArt.xaml";
            else
                return;
            var dictionary = new ResourceDictionary { Source = new Uri("..\\Themes\\" + file, UriKind.Relative) };
            if (_themeDictionary != null)
                Resources.MergedDictionaries.Remove(_themeDictionary);
            Resources.MergedDictionaries.Insert(0, dictionary);
            _themeDictionary = dictionary;
        }

        /// <summary>
        /// The settings take the code from DeviceStatus.DeviceLanguageCode, whose dictionary is
        /// DeviceStatus.DeviceLanguageDictionary; it is loaded here if nothing has loaded it yet.
        /// </summary>
        protected void LoadLanguageResources(uint languageCode)
        {
            if (DeviceStatus.DeviceLanguageDictionary == null)
                new LanguageManager().GetResourceDictionary();
            LanguageManager.ApplyLanguageDictionary(Resources.MergedDictionaries, DeviceStatus.DeviceLanguageDictionary);
        }
    }
}

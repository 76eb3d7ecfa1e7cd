/*
 * WPF page base that, on construction, merges a device language dictionary into its own resources
 * and holds a settable reference to the owning window.
 */
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    public class BasePage : Page
    {
        private MainWindow _parentWindow;
        LanguageManager languageManager = new LanguageManager();
        public BasePage() 
        {
            // Base constructors run first, so the dictionary is merged before any derived page's
            // constructor body executes.
            Initiate();
        }

        public void Initiate()
        {
            SetLanguageDictionary();
        }

        public void GetLanguageDictionary()
        {
            this.languageManager.GetDisplayLanguageCode();
        }

        public void SetLanguageDictionary()
        {
            languageManager.GetResourceDictionary();
            // The merge targets this page's own Resources, so each page instance applies the
            // dictionary separately.
            LanguageManager.ApplyLanguageDictionary(Resources.MergedDictionaries, DeviceStatus.DeviceLanguageDictionary);
        }

        public MainWindow parentWindow
        {
            get { return _parentWindow; }
            set { _parentWindow = value; }
        }
    }
}

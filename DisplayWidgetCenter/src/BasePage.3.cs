/*
 * Base for pages: the constructor merges the shared device language dictionary into the page's
 * resources, and the class holds an optional parent window reference.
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
            Initiate();
        }

        #region  LanguageManager

        public void Initiate()
        {
            SetLanguageDictionary();
        }

        public void GetLanguageDictionary()
        {
            languageManager.GetDisplayLanguageCode();
        }

        public void SetLanguageDictionary()
        {
            // Called first; the merge then adds whatever DeviceStatus.DeviceLanguageDictionary
            // holds.
            languageManager.GetResourceDictionary();
            this.Resources.MergedDictionaries.Add(DeviceStatus.DeviceLanguageDictionary);

        }

        #endregion

        public MainWindow parentWindow
        {
            get
            {
                return _parentWindow;
            }
            set
            {
                _parentWindow = value;
            }
        }

    }
}

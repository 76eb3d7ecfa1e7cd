/*
 * Gives pages a shared base that, when constructed, has its LanguageManager prepare resources and
 * then merges the static DeviceStatus.DeviceLanguageDictionary into the page's resources, and that
 * stores a MainWindow reference.
 */
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    public class BasePage : Page
    {
        private MainWindow _parentWindow;
        private LanguageManager languageManager = new LanguageManager();
        public BasePage() 
        {
            Initiate();
        }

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
            // Runs before the shared dictionary is read on the next line.
            languageManager.GetResourceDictionary();
            // Each call appends another entry, so calling Initiate again merges the same
            // dictionary again.
            this.Resources.MergedDictionaries.Add(DeviceStatus.DeviceLanguageDictionary);
        }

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

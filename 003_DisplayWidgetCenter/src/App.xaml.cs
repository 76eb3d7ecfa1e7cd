using System.Windows;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The application; its generated Main starts it.
    /// </summary>
    public partial class App : Application
    {
    }
}

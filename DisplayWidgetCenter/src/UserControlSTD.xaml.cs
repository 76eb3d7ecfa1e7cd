using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The Standard theme's busy indicator, shown in place of UserControl1 (ROG) and
    /// UserControlProArt.
    /// </summary>
    public partial class UserControlSTD : UserControl
    {
        public UserControlSTD()
        {
            InitializeComponent();
        }
    }
}

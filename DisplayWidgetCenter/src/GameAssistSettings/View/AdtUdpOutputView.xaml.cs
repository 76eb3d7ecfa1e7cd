/*
 * Code-behind for the ADT UDP output view. Its handler marks text input handled, discarding it,
 * unless every typed character is a digit.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;

namespace DisplayWidgetCenter.GameAssistSettings.View
{
    public partial class AdtUdpOutputView : System.Windows.Controls.UserControl
    {
        public AdtUdpOutputView()
        {
            InitializeComponent();
        }

        private void AdtUdpPortTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(char.IsDigit);
        }
    }
}

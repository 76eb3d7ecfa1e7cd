using System.Windows.Controls;

namespace DisplayWidgetCenter.CustomComponent
{
    /// <summary>
    /// A button placed in the custom layout editor (the add-screen arrows); its look comes from
    /// the view's styles and its image from Content.
    /// </summary>
    public class ImageButton : Button
    {
    }
}

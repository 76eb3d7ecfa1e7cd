/*
 * Three independent booleans for the Ctrl, Alt and Shift modifiers, all false by default.
 */
namespace DisplayWidgetCenter
{
    public class ModifierKeyGroup
    {
        public bool Ctrl { get; set; }

        public bool Alt { get; set; }

        public bool Shift { get; set; }
    }
}

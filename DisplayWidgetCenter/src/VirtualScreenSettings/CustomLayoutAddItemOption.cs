/*
 * An immutable pair of an add-item kind and its label, offered as one choice when the user picks
 * what to add to the layout.
 */
namespace DisplayWidgetCenter.VirtualScreenSettings
{
    public sealed class CustomLayoutAddItemOption
    {
        internal CustomLayoutAddItemOption(CustomLayoutAddItemKind kind, string displayName)
        {
            Kind = kind;
            DisplayName = displayName;
        }

        public CustomLayoutAddItemKind Kind { get; }
        public string DisplayName { get; }

        /// <summary>
        /// Returns the label, so a control that shows an item's string form displays its name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}

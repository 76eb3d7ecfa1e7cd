/*
 * Extends the WPF RadioButton with dependency properties for its label text, paired True/False
 * colors for text, background, border, icon, language and highlight, an icon type, and an icon
 * position. Because each value is a dependency property, XAML can set it, bind to it, or drive it
 * from styles and triggers. The constructor loads the companion XAML through InitializeComponent.
 * Every color property is typed string, so a value assigned in code must be a string rather than a
 * Brush or Color. No registration supplies a default value or a change callback, so nothing in
 * this class reacts when a value changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter.CustomComponent
{
    /// <summary>
    /// Positions have the explicit values 0, 1 and 2. Because ButtonIconPosition registers no
    /// default, an unset button reports Left, the member whose value is 0.
    /// </summary>
    public enum RadioButtonIconPosition
    { 
        Left = 0,

        Right = 1,

        None = 2,
    }

    /// <summary>
    /// CustomRadioButton.xaml 的交互逻辑
    /// </summary>
    public partial class CustomRadioButton : RadioButton
    {
        /// <summary>
        /// Each registration name must match its CLR wrapper exactly, here "ButtonText", because
        /// XAML and bindings locate the property by that name. The empty PropertyMetadata gives no
        /// default and no callback, so an unset string property reads null.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
        DependencyProperty.Register("ButtonText", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        /// <summary>
        /// True and False colors are separate properties with no link between them, so setting one
        /// never updates its partner.
        /// </summary>
        public static readonly DependencyProperty ButtonTextTrueColorProperty =
        DependencyProperty.Register("ButtonTextTrueColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonTextFalseColorProperty =
        DependencyProperty.Register("ButtonTextFalseColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonBackgroundTrueColorProperty =
        DependencyProperty.Register("ButtonBackgroundTrueColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonBackgroundFalseColorProperty =
        DependencyProperty.Register("ButtonBackgroundFalseColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonBorderTrueColorProperty =
        DependencyProperty.Register("ButtonBorderTrueColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonBorderFalseColorProperty =
        DependencyProperty.Register("ButtonBorderFalseColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonIconTypeProperty =
        DependencyProperty.Register("ButtonIconType", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        /// <summary>
        /// This is the only property of a value type. With no default in its metadata, WPF supplies
        /// default(RadioButtonIconPosition), which is Left.
        /// </summary>
        public static readonly DependencyProperty ButtonIconPositionProperty =
        DependencyProperty.Register("ButtonIconPosition", typeof(RadioButtonIconPosition), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonIconTrueColorProperty =
        DependencyProperty.Register("ButtonIconTrueColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonIconFalseColorProperty =
        DependencyProperty.Register("ButtonIconFalseColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonLanguageTrueColorProperty =
        DependencyProperty.Register("ButtonLanguageTrueColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonLanguageFalseColorProperty =
        DependencyProperty.Register("ButtonLanguageFalseColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonHighlightTrueColorProperty =
        DependencyProperty.Register("ButtonHighlightTrueColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        public static readonly DependencyProperty ButtonHighlightFalseColorProperty =
        DependencyProperty.Register("ButtonHighlightFalseColor", typeof(string), typeof(CustomRadioButton), new PropertyMetadata());

        /// <summary>
        /// InitializeComponent comes from the generated half of this partial class and builds the
        /// XAML-defined content. Elements named in that XAML are not available before it runs.
        /// </summary>
        public CustomRadioButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. XAML parsing and bindings call
        /// SetValue directly and skip these accessors, so logic added to a setter would not run on
        /// those paths.
        /// </summary>
        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public string ButtonTextTrueColor
        {
            get => (string)GetValue(ButtonTextTrueColorProperty);
            set => SetValue(ButtonTextTrueColorProperty, value);
        }

        public string ButtonTextFalseColor
        {
            get => (string)GetValue(ButtonTextFalseColorProperty);
            set => SetValue(ButtonTextFalseColorProperty, value);
        }

        public string ButtonBackgroundTrueColor
        {
            get => (string)GetValue(ButtonBackgroundTrueColorProperty);
            set => SetValue(ButtonBackgroundTrueColorProperty, value);
        }

        public string ButtonBackgroundFalseColor
        {
            get => (string)GetValue(ButtonBackgroundFalseColorProperty);
            set => SetValue(ButtonBackgroundFalseColorProperty, value);
        }

        public string ButtonBorderTrueColor        
        {
            get => (string)GetValue(ButtonBorderTrueColorProperty);
            set => SetValue(ButtonBorderTrueColorProperty, value);
        }

        public string ButtonBorderFalseColor
        {
            get => (string)GetValue(ButtonBorderFalseColorProperty);
            set => SetValue(ButtonBorderFalseColorProperty, value);
        }

        public string ButtonIconType
        {
            get => (string)GetValue(ButtonIconTypeProperty);
            set => SetValue(ButtonIconTypeProperty, value);
        }

        /// <summary>
        /// The cast cannot fail on an unset value, since the metadata default for this enum is Left
        /// rather than null.
        /// </summary>
        public RadioButtonIconPosition ButtonIconPosition
        {
            get => (RadioButtonIconPosition)GetValue(ButtonIconPositionProperty);
            set => SetValue(ButtonIconPositionProperty, value);
        }

        public string ButtonIconTrueColor
        {
            get => (string)GetValue(ButtonIconTrueColorProperty);
            set => SetValue(ButtonIconTrueColorProperty, value);
        }

        public string ButtonIconFalseColor
        {
            get => (string)GetValue(ButtonIconFalseColorProperty);
            set => SetValue(ButtonIconFalseColorProperty, value);
        }

        public string ButtonLanguageTrueColor
        {
            get => (string)GetValue(ButtonLanguageTrueColorProperty);
            set => SetValue(ButtonLanguageTrueColorProperty, value);
        }

        public string ButtonLanguageFalseColor
        {
            get => (string)GetValue(ButtonLanguageFalseColorProperty);
            set => SetValue(ButtonLanguageFalseColorProperty, value);
        }

        public string ButtonHighlightTrueColor       
        {
            get => (string)GetValue(ButtonHighlightTrueColorProperty);
            set => SetValue(ButtonHighlightTrueColorProperty, value);
        }

        public string ButtonHighlightFalseColor
        {
            get => (string)GetValue(ButtonHighlightFalseColorProperty);
            set => SetValue(ButtonHighlightFalseColorProperty, value);
        }
    }
}

/*
 * Swaps the image shown by a radio button as its state changes. The constructor makes an Image the
 * button's content and hooks the check and mouse events, and the icon properties call back when
 * they change. Every path ends in UpdateIcon, which picks one source from the current state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DisplayWidgetCenter.CustomComponent
{
    /// <summary>
    /// A tab radio button that shows an icon: IconSource normally, CheckedIconSource while
    /// checked, MouseOverIconSource while the pointer is over it (each falls back to IconSource).
    /// </summary>
    public class EnhancedRadioButton : RadioButton
    {
        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.Register(nameof(IconSource), typeof(ImageSource), typeof(EnhancedRadioButton), new PropertyMetadata(null, OnIconChanged));

        public static readonly DependencyProperty CheckedIconSourceProperty =
            DependencyProperty.Register(nameof(CheckedIconSource), typeof(ImageSource), typeof(EnhancedRadioButton), new PropertyMetadata(null, OnIconChanged));

        public static readonly DependencyProperty MouseOverIconSourceProperty =
            DependencyProperty.Register(nameof(MouseOverIconSource), typeof(ImageSource), typeof(EnhancedRadioButton), new PropertyMetadata(null, OnIconChanged));

        /// <summary>
        /// Uniform stretch keeps the icon's aspect ratio inside the button.
        /// </summary>
        private readonly Image _icon = new Image { Stretch = Stretch.Uniform };

        public EnhancedRadioButton()
        {
            // Content is replaced by the icon here, so assigning Content later drops the icon.
            Content = _icon;
            Checked += (_, __) => UpdateIcon();
            Unchecked += (_, __) => UpdateIcon();
            MouseEnter += (_, __) => UpdateIcon();
            MouseLeave += (_, __) => UpdateIcon();
        }

        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public ImageSource CheckedIconSource
        {
            get => (ImageSource)GetValue(CheckedIconSourceProperty);
            set => SetValue(CheckedIconSourceProperty, value);
        }

        public ImageSource MouseOverIconSource
        {
            get => (ImageSource)GetValue(MouseOverIconSourceProperty);
            set => SetValue(MouseOverIconSourceProperty, value);
        }

        /// <summary>
        /// One change callback serves all three icon properties, so setting any of them in XAML or
        /// in code refreshes the image at once.
        /// </summary>
        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((EnhancedRadioButton)d).UpdateIcon();

        private void UpdateIcon()
        {
            ImageSource source = null;
            // IsChecked is nullable, and the indeterminate state (null) counts as unchecked.
            // Checked wins over mouse-over, so hovering a checked button keeps the checked icon.
            if (IsChecked == true)
                source = CheckedIconSource;
            else if (IsMouseOver)
                source = MouseOverIconSource;
            // For example, a checked button with no CheckedIconSource shows IconSource, and so
            // does a hovered button with no MouseOverIconSource.
            _icon.Source = source ?? IconSource;
        }
    }
}

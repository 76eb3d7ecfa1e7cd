/*
 * Shows a themed dialog whose body is either a plain fallback message or an embedded FlowDocument
 * in a RichTextBox, with clickable hyperlinks. The constructor stores the requested size, applies
 * language resources and the device theme, and shows the message; a caller may then call
 * LoadEmbeddedDocument to swap the message for a document. Document styling reuses the foreground
 * that the theme gave NoFileLabel, so the theme must already be applied when a document is loaded.
 * Preview mouse handlers walk from the text under the pointer up to an enclosing Hyperlink to set
 * a hand cursor and open the link through the shell.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Serilog;

namespace DisplayWidgetCenter
{
    public partial class EULABaseWindow : Window
    {
        // 설정한 크기값 유지
        private double mainHeight;
        private double mainWidth;

        /// <summary>
        /// The height and width are used only by the Standard and ProArt themes, and the fields are
        /// set before SetThemeStyle reads them. SetThemeStyle and SetMessage touch named XAML
        /// elements, so they must run after InitializeComponent. isEULA only decides whether the
        /// title row is shown.
        /// </summary>
        public EULABaseWindow(bool isEULA, double height, double width, string title, string message)
        {
            mainHeight = height;
            mainWidth = width;

            InitializeComponent();

            SetLanguageDictionary();

            SetThemeStyle();

            // The message stays visible as the fallback until LoadEmbeddedDocument succeeds.
            SetMessage(message);

            // Preview events see the click before the RichTextBox handles it, so a link click can
            // be consumed here.
            ContentRTB.PreviewMouseLeftButtonUp += ContentRTB_PreviewMouseLeftButtonUp;
            ContentRTB.PreviewMouseMove += ContentRTB_PreviewMouseMove;

            if (isEULA)
            {
                TitleString.Visibility = Visibility.Visible;
                TitleText.Text = title;
            }
            else
            {
                // Hidden rather than Collapsed keeps the title row's space in the layout.
                TitleString.Visibility = Visibility.Hidden;
            }
        }

        private void SetMessage(string message)
        {
            NoFileLabel.Visibility = Visibility.Visible;
            NoFileText.Text = message;
        }

        /// <summary>
        /// componentUri must name a XAML resource whose root is a FlowDocument. A load or cast
        /// failure is swallowed and leaves the message showing. If styling throws, the document is
        /// already assigned, but the visibility swap below is skipped.
        /// </summary>
        public void LoadEmbeddedDocument(Uri componentUri)
        {
            try
            {
                ContentRTB.Document = (System.Windows.Documents.FlowDocument)System.Windows.Application.LoadComponent(componentUri);
                ApplyDocumentStyling();

                NoFileLabel.Visibility = Visibility.Collapsed;
                ContentRTB.Visibility = Visibility.Visible;
            }
            catch
            {
                // keep fallback text when embedded document loading fails
            }
        }

        /// <summary>
        /// A fixed 820-unit page and column width gives a single column at that width, whatever the
        /// window size. The text colour comes from NoFileLabel, which SetThemeStyle set, so
        /// document text matches the theme.
        /// </summary>
        private void ApplyDocumentStyling()
        {
            ContentRTB.Document.PageWidth = 820;
            ContentRTB.Document.PagePadding = new Thickness(0);
            ContentRTB.Document.ColumnWidth = 820;

            var range = new TextRange(ContentRTB.Document.ContentStart, ContentRTB.Document.ContentEnd);
            range.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, NoFileLabel.Foreground);
            range.ApplyPropertyValue(System.Windows.Documents.TextElement.FontFamilyProperty, new FontFamily("Segoe UI"));
            range.ApplyPropertyValue(System.Windows.Documents.TextElement.FontSizeProperty, 14.0);
            range.ApplyPropertyValue(System.Windows.Documents.TextElement.FontWeightProperty, FontWeights.Normal);

            // Only top-level lists and their items get an explicit foreground here; lists nested
            // inside list items are not visited.
            foreach (var block in ContentRTB.Document.Blocks)
            {
                if (block is System.Windows.Documents.List list)
                {
                    list.Foreground = NoFileLabel.Foreground;
                    foreach (System.Windows.Documents.ListItem item in list.ListItems)
                    {
                        item.Foreground = NoFileLabel.Foreground;
                    }
                }
            }

            // Links are styled after the whole-range pass so that their colour overrides the
            // foreground applied to the range above.
            foreach (var hyperlink in EnumerateHyperlinks(ContentRTB.Document.Blocks))
            {
                hyperlink.Foreground = LinkBrush;
                hyperlink.TextDecorations = TextDecorations.Underline;
            }
        }

        /// <summary>
        /// The same link blue is used in every theme.
        /// </summary>
        private static readonly Brush LinkBrush = new SolidColorBrush(Color.FromRgb(0x33, 0x91, 0xFF));

        /// <summary>
        /// Descends into paragraphs and into the blocks of list items, including nested lists.
        /// Other block types, such as sections or tables, are skipped, so links inside them are not
        /// found. Results are produced lazily through yield.
        /// </summary>
        private static IEnumerable<Hyperlink> EnumerateHyperlinks(System.Collections.Generic.IEnumerable<System.Windows.Documents.Block> blocks)
        {
            foreach (var block in blocks)
            {
                if (block is System.Windows.Documents.Paragraph paragraph)
                {
                    foreach (var hyperlink in EnumerateHyperlinks(paragraph.Inlines))
                    {
                        yield return hyperlink;
                    }

                    continue;
                }

                if (block is System.Windows.Documents.List list)
                {
                    foreach (var item in list.ListItems)
                    {
                        foreach (var hyperlink in EnumerateHyperlinks(item.Blocks))
                        {
                            yield return hyperlink;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hyperlink derives from Span, so the continue stops a found link from being searched
        /// again as a span. Links nested in other spans, such as Bold or Italic, are still reached.
        /// </summary>
        private static IEnumerable<Hyperlink> EnumerateHyperlinks(System.Collections.Generic.IEnumerable<Inline> inlines)
        {
            foreach (var inline in inlines)
            {
                if (inline is Hyperlink hyperlink)
                {
                    yield return hyperlink;
                    continue;
                }

                if (inline is Span span)
                {
                    foreach (var nested in EnumerateHyperlinks(span.Inlines))
                    {
                        yield return nested;
                    }
                }
            }
        }

        private void ContentRTB_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With snapToText true, the nearest text position is used. A null position falls
            // through to a null hyperlink.
            var position = ContentRTB.GetPositionFromPoint(e.GetPosition(ContentRTB), true);
            var hyperlink = FindAncestorHyperlink(position?.Parent);
            // A link without NavigateUri is left to the RichTextBox's normal handling.
            if (hyperlink?.NavigateUri == null)
            {
                return;
            }

            NavigateTo(hyperlink.NavigateUri);
            // Marking the event handled keeps the RichTextBox from processing this mouse-up any
            // further.
            e.Handled = true;
        }

        private void ContentRTB_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var position = ContentRTB.GetPositionFromPoint(e.GetPosition(ContentRTB), true);
            var hyperlink = FindAncestorHyperlink(position?.Parent);
            // Setting the cursor to null restores the default cursor once the pointer leaves a
            // link.
            ContentRTB.Cursor = hyperlink != null ? System.Windows.Input.Cursors.Hand : null;
        }

        /// <summary>
        /// Climbs the logical parents of text elements, for example from a Run to a Hyperlink. The
        /// climb stops at the FlowDocument or at any parent that is not a TextElement, and returns
        /// null there.
        /// </summary>
        private static Hyperlink FindAncestorHyperlink(DependencyObject element)
        {
            while (element != null && !(element is System.Windows.Documents.FlowDocument))
            {
                if (element is Hyperlink hyperlink)
                {
                    return hyperlink;
                }

                element = (element as System.Windows.Documents.TextElement)?.Parent;
            }

            return null;
        }

        private void NavigateTo(Uri uri)
        {
            try
            {
                // A file URI is passed as its local path, and any other URI as its absolute
                // string. With UseShellExecute, the shell's default handler opens it. Failures are
                // logged, not rethrown.
                var target = uri.IsFile ? uri.LocalPath : uri.AbsoluteUri;
                Process.Start(new ProcessStartInfo
                {
                    FileName = target,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::NavigateTo] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Replaces whatever content the button had from XAML or resources.
        /// </summary>
        public void SetConfirmText(string text)
        {
            ButtonConfirm.Content = text;
        }
        
        /// <summary>
        /// Handles three themes; any other value leaves the XAML defaults. Async ignores the stored
        /// size and uses a fixed 500×900, square corners, a dark palette and visible corner
        /// elements. Standard and ProArt use the stored size with 5-unit rounded corners.
        /// </summary>
        private void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.Async)
            {
                this.Height = 500;
                this.Width = 900;

                this.BackBorder.Height = 500;
                this.BackBorder.Width = 900;

                this.WindowBorder.CornerRadius = new CornerRadius(0, 0, 0, 0);
                this.WindowBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5b5b5b"));

                this.WindowGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#181818"));

                this.NoFileLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                this.TitleString.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                this.ButtonConfirm.Width = 136;
                this.ButtonConfirm.Height = 32;

                this.CornerUL.Visibility = Visibility.Visible;
                this.CornerUR.Visibility = Visibility.Visible;
                this.CornerDL.Visibility = Visibility.Visible;
                this.CornerDR.Visibility = Visibility.Visible;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // For example, with height 600 and width 800, the window and BackBorder both
                // become 600 high and 800 wide.
                this.Height = mainHeight;
                this.Width = mainWidth;

                this.BackBorder.Height = mainHeight;
                this.BackBorder.Width = mainWidth;

                this.WindowBorder.CornerRadius = new CornerRadius(5, 5, 5, 5);
                this.WindowBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                this.WindowGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                this.NoFileLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                this.TitleString.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                this.ButtonConfirm.Width = 132;
                this.ButtonConfirm.Height = 36;

                this.CornerUL.Visibility = Visibility.Hidden;
                this.CornerUR.Visibility = Visibility.Hidden;
                this.CornerDL.Visibility = Visibility.Hidden;
                this.CornerDR.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                this.Height = mainHeight;
                this.Width = mainWidth;

                this.BackBorder.Height = mainHeight;
                this.BackBorder.Width = mainWidth;

                this.WindowBorder.CornerRadius = new CornerRadius(5, 5, 5, 5);
                this.WindowBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333845"));

                this.WindowGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#23272f"));

                this.NoFileLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                this.TitleString.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));

                this.ButtonConfirm.Width = 132;
                this.ButtonConfirm.Height = 36;

                this.CornerUL.Visibility = Visibility.Hidden;
                this.CornerUR.Visibility = Visibility.Hidden;
                this.CornerDL.Visibility = Visibility.Hidden;
                this.CornerDR.Visibility = Visibility.Hidden;
            }
        }

        private void SetLanguageDictionary()
        {
            // Hands the window's merged dictionaries and the device language dictionary to
            // LanguageManager.
            LanguageManager.ApplyLanguageDictionary(this.Resources.MergedDictionaries, DeviceStatus.DeviceLanguageDictionary);
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult.
            this.Close();
        }

    }
}

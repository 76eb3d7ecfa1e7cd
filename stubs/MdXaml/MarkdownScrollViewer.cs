// Stand-in for MdXaml's MarkdownScrollViewer: a control holding a ScrollViewer that shows Markdown
// text in a wrapping TextBlock. Only links [text](url) and **strong** text are rendered; everything else is shown as
// written. Clicking a link hands its address to OnHyperLinkClicked.
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MdXaml
{
    /// <summary>
    /// Derives from ContentControl and shows a wrapping TextBlock inside a ScrollViewer, whereas
    /// MdXaml's MarkdownScrollViewer is a FlowDocumentScrollViewer that renders the Markdown into a
    /// FlowDocument; members that depend on that flow document are not available here.
    /// </summary>
    public class MarkdownScrollViewer : ContentControl
    {
        public static readonly DependencyProperty MarkdownProperty = DependencyProperty.Register(
            nameof(Markdown), typeof(string), typeof(MarkdownScrollViewer),
            new PropertyMetadata(string.Empty, (d, e) => ((MarkdownScrollViewer)d).Render()));

        private static readonly Regex InlinePattern = new Regex(@"\[(?<text>[^\]]*)\]\((?<url>[^)\s]*)\)|\*\*(?<strong>.+?)\*\*");

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register(
            nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(MarkdownScrollViewer),
            new PropertyMetadata(ScrollBarVisibility.Auto,
                (d, e) => ((MarkdownScrollViewer)d).scrollViewer.VerticalScrollBarVisibility = (ScrollBarVisibility)e.NewValue));

        private readonly TextBlock textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly ScrollViewer scrollViewer;

        public MarkdownScrollViewer()
        {
            scrollViewer = new ScrollViewer
            {
                Content = textBlock,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            Content = scrollViewer;
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            set => SetValue(VerticalScrollBarVisibilityProperty, value);
        }

        public string Markdown
        {
            get => (string)GetValue(MarkdownProperty);
            set => SetValue(MarkdownProperty, value);
        }

        /// <summary>Called with a link's address when the user clicks it.</summary>
        public Action<string> OnHyperLinkClicked { get; set; }

        private void Render()
        {
            textBlock.Inlines.Clear();
            string text = Markdown ?? string.Empty;
            int position = 0;
            foreach (Match match in InlinePattern.Matches(text))
            {
                if (match.Index > position)
                {
                    textBlock.Inlines.Add(new Run(text.Substring(position, match.Index - position)));
                }

                if (match.Groups["strong"].Success)
                {
                    textBlock.Inlines.Add(new Bold(new Run(match.Groups["strong"].Value)));
                }
                else
                {
                    string url = match.Groups["url"].Value;
                    var link = new Hyperlink(new Run(match.Groups["text"].Value));
                    link.Click += (sender, e) => OnHyperLinkClicked?.Invoke(url);
                    textBlock.Inlines.Add(link);
                }

                position = match.Index + match.Length;
            }

            if (position < text.Length)
            {
                textBlock.Inlines.Add(new Run(text.Substring(position)));
            }
        }
    }
}

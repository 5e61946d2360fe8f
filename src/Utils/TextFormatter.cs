/*
 * Provides a FormattedText attached property that turns its string into TextBlock inlines by
 * parsing it as XAML, so the text may carry inline markup.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace BB2Replayer.Utils
{
    public static class TextFormatter
    {
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.RegisterAttached("FormattedText", typeof(string), typeof(TextFormatter),
            new FrameworkPropertyMetadata(string.Empty,FrameworkPropertyMetadataOptions.AffectsMeasure,FormattedTextPropertyChanged));

        public static void SetFormattedText(DependencyObject textBlock, string value)
        {
            textBlock.SetValue(FormattedTextProperty, value);
        }

        public static string GetFormattedText(DependencyObject textBlock)
        {
            return (string)textBlock.GetValue(FormattedTextProperty);
        }

        private static void FormattedTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only TextBlocks are rendered; on other elements the value is stored but ignored.
            TextBlock textBlock = d as TextBlock;

            if (textBlock == null)
            {
                return;
            }

            // Null becomes empty, which gives an empty Span. Once wrapped, the value must be
            // well-formed XAML inline content: a bare ampersand or angle bracket makes parsing
            // fail.
            string text = (string)e.NewValue ?? string.Empty;

            // The presentation namespace lets XamlReader resolve element names, and xml:space
            // preserve keeps spaces and line breaks.
            text = string.Format("<Span xml:space=\"preserve\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">{0}</Span>", text);
            // The inlines are cleared before parsing, so a failed parse leaves the TextBlock empty
            // rather than showing stale text.
            textBlock.Inlines.Clear();

            using (XmlReader reader = XmlReader.Create(new StringReader(text)))
            {
                try
                {
                    Span span = (Span)XamlReader.Load(reader);
                    textBlock.Inlines.Add(span);
                }
                catch (Exception ex)
                {
                    var logger = (Application.Current as App).MainWindowInstance.Logger;
                    UiUtils.ErrorMessage(logger, "Could not format text: " + ex.Message + "\n--------------------\n" + text);
                    FileUtils.SaveExceptionLog(logger, ex, text);
                }
            }
        }
    }
}

/*
 * Static WPF helpers for message boxes that also write to a Logger, for finding or raising an open
 * window by its exact type, for searching the visual tree, and for building themed TextBlocks. The
 * grid builders each append one Auto-height row at index RowDefinitions.Count and place their text
 * blocks in columns 0 to 2. A caller therefore fills a three-column comparison table top to bottom
 * simply by calling them in order, with headers first. Every text block looks up the "Theme"
 * resource from the running Application, so these builders only work once that resource is loaded.
 */
using BB2Replayer.UI;
using BB2Replayer.ValueConverters;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace BB2Replayer.Utils
{
    class UiUtils
    {
        /// <summary>
        /// Left and right margin, in device-independent pixels, given to the middle column's text
        /// so the left and right values stand apart from the label between them.
        /// </summary>
        private static int gridCenterHorizontalMargin = 30;

        /// <summary>
        /// Writes the message to the log before showing the box, because MessageBox.Show is modal
        /// and blocks this thread until the user clicks OK.
        /// </summary>
        public static void InfoMessage(Logger logger, string caption, string message)
        {
            logger.Log(message);
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ErrorMessage(Logger logger, string errorMessage)
        {
            logger.Error(errorMessage);
            MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Returns the button the user picked, so callers compare the result with
        /// MessageBoxResult.Yes or MessageBoxResult.No.
        /// </summary>
        public static MessageBoxResult YesNo(string title, string question)
        {
            return MessageBox.Show(question, title, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Same as YesNo, but the user can also cancel, and callers must handle
        /// MessageBoxResult.Cancel as a third outcome.
        /// </summary>
        public static MessageBoxResult YesNoCancel(string title, string question)
        {
            return MessageBox.Show(question, title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        /// <summary>
        /// Logs at once and returns without waiting for the user. A new thread only posts the box
        /// to the UI dispatcher at Background priority, so the box appears after pending
        /// higher-priority UI work and the caller is never blocked by it.
        /// </summary>
        public static void AsyncMessageBox(Logger logger, string text, string header)
        {
            logger.Log(text);
            System.Threading.Thread thread = new System.Threading.Thread((_) =>
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    MessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Information);
                }));
            });
            thread.Start();
        }

        /// <summary>
        /// Same pattern as AsyncMessageBox, but the text is logged as an error and shown with the
        /// error icon.
        /// </summary>
        public static void AsyncErrorMessage(Logger logger, string text, string header)
        {
            logger.Error(text);
            System.Threading.Thread thread = new System.Threading.Thread((_) =>
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    MessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Error);
                }));
            });
            thread.Start();
        }

        /// <summary>
        /// Matches on the exact runtime type, so a window of a subclass of T is not found. It
        /// returns the first match in Application.Current.Windows, or null when none is open.
        /// </summary>
        public static Window GetOpenWindow<T>() where T : Window
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(T))
                {
                    return window;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps at most one window of type T alive. An existing one of exactly type T is brought
        /// forward and returned. Otherwise a new T is built with its parameterless constructor,
        /// which the new() constraint guarantees, and is shown.
        /// </summary>
        public static Window ActivateWindow<T>() where T : Window, new()
        {
            // First check if we already have a window of the given type
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(T))
                {
                    window.Activate();
                    // Show makes a window visible again if it was hidden rather than closed;
                    // Activate alone only gives focus to a visible window.
                    window.Show();
                    return window;
                }
            }

            // It didn't exist so create a new one
            Window newWindow = Activator.CreateInstance<T>();
            newWindow.Show();
            return newWindow;
        }

        /// <summary>
        /// Walks the tree depth first and lazily: each matching child is yielded before its own
        /// descendants, and the children of non-matching nodes are still searched. A null root
        /// yields nothing.
        /// </summary>
        public static IEnumerable<T> GetVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }
                    foreach (T childOfChild in GetVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the shared "Theme" style, then sets background, weight, margin and padding
        /// as local values, which take precedence over the style's setters. FindResource throws if
        /// the key is not found.
        /// </summary>
        public static TextBlock CreateTextBlock(string text = "")
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Style = (Style)Application.Current.FindResource("Theme");
            textBlock.Background = new SolidColorBrush(Colors.Transparent);
            textBlock.Text = text;
            textBlock.FontWeight = FontWeights.Normal;
            textBlock.Margin = new Thickness(0);
            textBlock.Padding = new Thickness(0);
            return textBlock;
        }

        /// <summary>
        /// Unlike CreateTextBlock, this leaves margin and padding to the style and fixes the font
        /// to Consolas at size 18, so digits in stacked rows line up.
        /// </summary>
        public static TextBlock CreateMonospaceTextBlock(string text = "")
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Style = (Style)Application.Current.FindResource("Theme");
            textBlock.Background = new SolidColorBrush(Colors.Transparent);
            textBlock.FontFamily = new FontFamily("Consolas");
            textBlock.FontSize = 18;
            textBlock.FontWeight = FontWeights.Normal;
            textBlock.Text = text;
            return textBlock;
        }

        public static TextBlock CreateMonoSpaceTextBlockFloatNumberBindingRedGreen(string binding)
        {
            TextBlock textBlock = UiUtils.CreateMonospaceTextBlock();
            // The three format sections cover positive, negative and zero values: 1.5 shows as
            // "+1.50", -0.25 as "-0.25" and 0 as " 0.00". The leading space keeps zero as wide as
            // the signed values in a monospace font.
            textBlock.SetBinding(TextBlock.TextProperty, new Binding(binding) { StringFormat = "+0.00;-0.00; 0.00" });
            // The colour binds to the same path as the text and is converted from the number
            // itself.
            textBlock.SetBinding(TextBlock.ForegroundProperty, new Binding(binding) { Converter = new NumberToRedGreenConverter() } );
            return textBlock;
        }

        public static TextBlock CreateMonoSpaceTextBlockNumberBinding(string binding)
        {
            TextBlock textBlock = UiUtils.CreateMonospaceTextBlock();
            // No StringFormat, so the bound value is shown with its default string form.
            textBlock.SetBinding(TextBlock.TextProperty, binding);
            return textBlock;
        }

        /// <summary>
        /// Adds a bold-by-default title row spanning all three columns. When a binding path is
        /// given, the binding replaces the static text as the source of the Text property.
        /// </summary>
        public static void AddGridHeader(Grid parent, string text, string binding = "", bool bold = true)
        {
            int gridRow = parent.RowDefinitions.Count;
            parent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TextBlock tb = UiUtils.CreateMonospaceTextBlock(text);
            Grid.SetColumnSpan(tb, 3);
            Grid.SetRow(tb, gridRow);
            tb.TextAlignment = TextAlignment.Center;
            if(bold)
            {
                tb.FontWeight = FontWeights.Bold;
            }
            if(!String.IsNullOrEmpty(binding))
            {
                tb.SetBinding(TextBlock.TextProperty, binding);
            }
            parent.Children.Add(tb);
        }

        /// <summary>
        /// The alignments here (right, centred with margins, left) match those in
        /// AddGridNumberComparisonControls, so each header sits over its column of values.
        /// </summary>
        public static void AddGridNumberComparisonControlHeaders(Grid parent, string leftText, string middleText, string rightText)
        {
            int gridRow = parent.RowDefinitions.Count;
            parent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            TextBlock tbLeft = UiUtils.CreateMonospaceTextBlock(leftText);
            Grid.SetColumn(tbLeft, 0);
            Grid.SetRow(tbLeft, gridRow);
            tbLeft.TextAlignment = TextAlignment.Right;
            tbLeft.FontWeight = FontWeights.Bold;
            parent.Children.Add(tbLeft);

            TextBlock tbMiddle = UiUtils.CreateMonospaceTextBlock(middleText);
            Grid.SetColumn(tbMiddle, 1);
            Grid.SetRow(tbMiddle, gridRow);
            tbMiddle.TextAlignment = TextAlignment.Center;
            tbMiddle.FontWeight = FontWeights.Bold;
            tbMiddle.Margin = new Thickness(gridCenterHorizontalMargin, 0, gridCenterHorizontalMargin, 0);
            parent.Children.Add(tbMiddle);

            TextBlock tbRight = UiUtils.CreateMonospaceTextBlock(rightText);
            Grid.SetColumn(tbRight, 2);
            Grid.SetRow(tbRight, gridRow);
            tbRight.TextAlignment = TextAlignment.Left;
            tbRight.FontWeight = FontWeights.Bold;
            parent.Children.Add(tbRight);
        }

        /// <summary>
        /// Adds one data row comparing two bound values around a label. With floatNumbers set, both
        /// sides get the signed two-decimal format and red/green colouring; otherwise they show the
        /// raw bound value. It returns the three blocks in column order, left, middle and right, so
        /// the caller can adjust them afterwards.
        /// </summary>
        public static List<TextBlock> AddGridNumberComparisonControls(Grid parent, bool floatNumbers, string bindingLeft, string text, string bindingRight, string bindingMiddle = "")
        {
            int gridRow = parent.RowDefinitions.Count;
            parent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            TextBlock tbLeft = floatNumbers ? UiUtils.CreateMonoSpaceTextBlockFloatNumberBindingRedGreen(bindingLeft) : UiUtils.CreateMonoSpaceTextBlockNumberBinding(bindingLeft);

            Grid.SetColumn(tbLeft, 0);
            Grid.SetRow(tbLeft, gridRow);
            tbLeft.TextAlignment = TextAlignment.Right;
            parent.Children.Add(tbLeft);

            TextBlock tbMiddle = UiUtils.CreateMonospaceTextBlock(text);
            Grid.SetColumn(tbMiddle, 1);
            Grid.SetRow(tbMiddle, gridRow);
            tbMiddle.TextAlignment = TextAlignment.Center;
            tbMiddle.FontWeight = FontWeights.Bold;
            tbMiddle.Margin = new Thickness(gridCenterHorizontalMargin, 0, gridCenterHorizontalMargin, 0);
            // A binding for the middle cell replaces the fixed label, for rows whose label depends
            // on the data.
            if(!String.IsNullOrEmpty(bindingMiddle))
            {
                tbMiddle.SetBinding(TextBlock.TextProperty, bindingMiddle);
            }
            parent.Children.Add(tbMiddle);

            TextBlock tbRight = floatNumbers ? UiUtils.CreateMonoSpaceTextBlockFloatNumberBindingRedGreen(bindingRight) : UiUtils.CreateMonoSpaceTextBlockNumberBinding(bindingRight);
            Grid.SetColumn(tbRight, 2);
            Grid.SetRow(tbRight, gridRow);
            tbRight.TextAlignment = TextAlignment.Left;
            parent.Children.Add(tbRight);

            return new List<TextBlock> { tbLeft, tbMiddle, tbRight };
        }
    }

}

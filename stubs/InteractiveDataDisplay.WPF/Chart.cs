// Stand-in for InteractiveDataDisplay.WPF's Chart, which NuGet does not serve here: a content
// control that shows its Title above its content. Only what the replayer uses is here.
using System.Windows;
using System.Windows.Controls;

namespace InteractiveDataDisplay.WPF
{
    public class Chart : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(object), typeof(Chart));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Chart()
        {
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            // A transparent background so that a click on the empty plot area reaches the chart.
            panel.SetValue(Panel.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
            var title = new FrameworkElementFactory(typeof(ContentPresenter));
            title.SetValue(DockPanel.DockProperty, Dock.Top);
            title.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(TitleProperty));
            panel.AppendChild(title);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(Chart)) { VisualTree = panel };
        }
    }
}

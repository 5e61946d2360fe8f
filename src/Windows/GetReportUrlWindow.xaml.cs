using System;
using System.Windows;
using System.Windows.Input;
using BB2Replayer.Database;

namespace BB2Replayer.Windows
{
    /// <summary>
    /// Shows the address of a report on the server named in the settings. Opened from the menu the
    /// report type and id can be typed in; SetReport fixes them.
    /// </summary>
    public partial class GetReportUrlWindow : Window
    {
        public GetReportUrlWindow()
        {
            this.InitializeComponent();
            ReportTypeBox.ItemsSource = Enum.GetValues(typeof(ReportType));
        }

        public void SetReport(ReportType type, string id)
        {
            ReportTypeBox.SelectedItem = type;
            ReportIdBox.Text = id;
            ReportTypeBox.IsEnabled = false;
            ReportIdBox.IsReadOnly = true;
        }

        private void Report_Changed(object sender, RoutedEventArgs e)
        {
            if (ReportTypeBox.SelectedItem == null)
            {
                return;
            }
            var settings = (Application.Current as App).Settings;
            var report = new Report { Type = (ReportType)ReportTypeBox.SelectedItem, Id = ReportIdBox.Text };
            UrlBox.Text = "http://" + settings.GetServerIP() + ":" + settings.GetPort() + "/" + report.GetReportKey();
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void Always_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}

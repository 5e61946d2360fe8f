/*
 * Edits a staging copy of the application settings, bound as the DataContext, and commits it by
 * assigning it to app.Settings.Current on OK, on Apply, or on Yes when closing with changes.
 * Unsaved changes are found by comparing the copy with the current settings, and the same
 * comparison disables Apply when they match. Cancel reloads the copy from the current settings
 * before closing, so the closing check finds no difference and does not prompt.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BB2Replayer.Storage;
using BB2Replayer.Utils;

namespace BB2Replayer
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
		private SettingsObject Staging { get; set; } = new SettingsObject();

		/// <summary>
		/// Starts true so content that grows before any user scroll keeps following the bottom.
		/// </summary>
		private bool AutoScroll = true;

		public SettingsWindow()
        {
            InitializeComponent();

			App app = Application.Current as App;
			Staging.Set(app.Settings.Current);
			DataContext = Staging;
		}

		private void _scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// update existing text and then scroll to bottom
			ScrollViewer tmpScrollViewer = (ScrollViewer)sender;

			if (e.ExtentHeightChange == 0)
			{   // Content unchanged : user scroll event
				if (tmpScrollViewer.VerticalOffset == tmpScrollViewer.ScrollableHeight)
				{   // Scroll bar is in bottom
					// Set auto scroll mode
					AutoScroll = true;
				}
				else
				{   // Scroll bar isn't in bottom
					// Unset auto scroll mode 
					AutoScroll = false;
				}
			}

			// Content scroll event : auto scroll eventgs
			if (AutoScroll && e.ExtentHeightChange != 0)
			{   
				// Content changed and auto scroll mode set
				// Autoscroll
				tmpScrollViewer.ScrollToVerticalOffset(tmpScrollViewer.ExtentHeight);
			}
		}

		private void ClickDataDirSelect(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
			dialog.RootFolder = Environment.SpecialFolder.MyComputer;
			// The dialog opens on the staged directory, and DataDir changes only when the user
			// confirms with OK.
			dialog.SelectedPath = Staging.DataDir;
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				Staging.DataDir = dialog.SelectedPath;
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			App app = Application.Current as App;
			if (!Staging.Equals(app.Settings.Current))
			{
				var result = UiUtils.YesNoCancel("Unsaved changes", "There are unsaved changes to settings, do you wish to save them before closing?");
				// Any other result leaves e.Cancel unset, so the window closes.
				switch (result)
				{
					case MessageBoxResult.Yes:
						// Saving here does not call Close; returning without cancelling lets the
						// pending close go ahead.
						app.MainWindowInstance.Logger.SetStatusBusy("Applying settings...");
						app.Settings.Current = Staging;
						app.MainWindowInstance.Logger.SetStatusReady();
						return;
					case MessageBoxResult.No:
						return;
					case MessageBoxResult.Cancel:
						e.Cancel = true;
						return;
				}
			}
		}

		private void ExitCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.Close();
		}

		private void OKCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void OKCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			App app = Application.Current as App;
			// Status is marked busy around the assignment so the main window shows work in
			// progress while the settings are applied.
			app.MainWindowInstance.Logger.SetStatusBusy("Applying settings...");
			app.Settings.Current = Staging;
			app.MainWindowInstance.Logger.SetStatusReady();
			this.Close();
		}

		private void ApplyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			App app = Application.Current as App;
			// Apply is enabled only while the staged copy differs from the current settings, and
			// WPF reruns this check whenever it requeries commands.
			if (Staging.Equals(app.Settings.Current))
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = true;
		}

		private void ApplyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			App app = Application.Current as App;
			app.MainWindowInstance.Logger.SetStatusBusy("Applying settings...");
			app.Settings.Current = Staging;
			app.MainWindowInstance.Logger.SetStatusReady();
		}

		private void CancelCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void CancelCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			App app = Application.Current as App;
			// Resetting the copy first makes Window_Closing find no unsaved changes, so Cancel
			// closes without the prompt.
			Staging.Set(app.Settings.Current);
			this.Close();
		}
	}
}

/*
 * Shows a replay in a window whose DataContext is a ReplayViewModel it creates, and to which
 * SetReplayParser hands the parser. After loading, it watches the event log's items to select the
 * first entry, forwards each selection change to the view model, and recomputes the pitch cell
 * size from the window height on load and on resize.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BB2Replayer.Utils;
using BB2Replayer.ViewModel;
using System.Windows.Markup;
using BB2Replayer.Replay;
using BB2Replayer.Replay.EventEntries;

namespace BB2Replayer
{
    /// <summary>
    /// Interaction logic for ReplayWindow.xaml
    /// </summary>
    public partial class ReplayWindow : Window
    {
        public ViewModel.ReplayViewModel ViewModel { get; private set; }

        public ReplayWindow()
        {
            InitializeComponent();
            ViewModel = new ViewModel.ReplayViewModel();
            DataContext = ViewModel;
        }
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			((INotifyCollectionChanged)EventLogListView.Items).CollectionChanged += ListView_CollectionChanged;
			Window_SizeChanged(sender, e);
		}
		/// <summary>
		/// Finds the ListView that owns the changed collection by scanning the window's visual
		/// children. When items arrive or reset and nothing is selected, it selects the first item,
		/// which raises that list's SelectionChanged event.
		/// </summary>
		private void ListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ListView listView = null;
			ItemCollection itemCollection = sender as ItemCollection;
			foreach (ListView _listView in UiUtils.GetVisualChildren<ListView>(this))
			{
				if (itemCollection == _listView.Items)
				{
					listView = _listView;
					break;
				}
			}

			if (listView == null)
			{
				UiUtils.ErrorMessage(ViewModel.Logger, "Failed to find parent listView of collection changed event");
				return;
			}

			if (e.Action != NotifyCollectionChangedAction.Remove && itemCollection.Count > 0 && listView.SelectedIndex < 0)
			{
				listView.SelectedIndex = 0;
			}
		}
		public void SetReplayParser(Replay.ReplayParser parser)
		{
			ViewModel.Parser = parser;
		}

		private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.Close();
		}

		private void Always_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}
		private void Button_Click(object sender, RoutedEventArgs e)
		{
		}

		private void Window_SizeChanged(object sender, RoutedEventArgs e)
		{
			double totalBorderThickness = PitchItemsControl.Margin.Top
										+ PitchItemsControl.Margin.Bottom
										+ PitchItemsControl.Padding.Top
										+ PitchItemsControl.Padding.Bottom;

			// The cast truncates the available height before the integer division by PitchRows, so
			// the size rounds down. For example, 700 high with a 20 menu and 8 of margin and
			// padding leaves 672, which over 14 rows gives 48.
			ViewModel.Pitch.PitchCellSize = (int)(MainDockPanel.ActualHeight - MainMenu.ActualHeight - totalBorderThickness) / ViewModel.Pitch.PitchRows;
		}

		private void Border_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Walks up from the clicked element to the nearest Border, and only a Border named
			// PitchCellBorder has its Tag reported.
			DependencyObject obj = (DependencyObject)e.OriginalSource;
			while (obj != null && !(obj is Border))
			{
				obj = VisualTreeHelper.GetParent(obj);
			}
			if (obj == null)
			{
				return;
			}

			Border border = obj as Border;
			if (border.Name != "PitchCellBorder")
			{
				return;
			}

			UiUtils.ErrorMessage(ViewModel.Logger, "Border tag = " + border.Tag);
		}

		private void EventLogSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListView lview = sender as ListView;
			EventEntry entry = lview.SelectedItem as EventEntry;

			ViewModel.SetCurrentEvent(entry);
		}
	}
}

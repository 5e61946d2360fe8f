/*
 * Starts the application. The constructor builds the shared logger, settings, database manager and
 * main window on the UI thread, then hands the slow start-up work to a separate thread. That
 * thread queues the main window, and optionally a log window, onto the dispatcher. It then opens
 * the database and only afterwards creates the server connection, which starts synchronizing with
 * the main window's callback. Unhandled dispatcher exceptions are reported through the logger.
 */
using System;
using System.Threading;
using System.Windows;

namespace BB2Replayer {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application {
        public Windows.MainWindow MainWindowInstance { get; private set; }
        public Storage.Settings Settings { get; private set; }
        public Storage.Connection Connection { get; private set; }
        public Database.DatabaseManager DatabaseManager { get; private set; }
        public bool ShuttingDown { get; set; } = false;

        private BB2Replayer.UI.Logger Logger { get; set; }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            // Reports the exception's message and stack trace through the logger-backed error
            // message helper.
            Utils.UiUtils.ErrorMessage(Logger, "An unhandled exception occurred! " + Environment.NewLine + Environment.NewLine + e.Exception.Message + Environment.NewLine + Environment.NewLine + e.Exception.StackTrace);
        }

        void InitThreadFunction() {
            // This method runs off the UI thread, so window work is queued to the dispatcher at
            // Background priority rather than done here.
            Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => {
                MainWindowInstance.Show();
            }));

            if (Settings.Current.ShowLogOnStartup) {
                Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => {
                    Windows.LogWindow LogWindowInstance = new Windows.LogWindow();
                    LogWindowInstance.SetLogger(Logger);
                    LogWindowInstance.Show();
                }));
            }

            Logger.SetStatusBusy("Opening database...");
            // Must finish before the connection is constructed below, since the connection is
            // given this database manager.
            DatabaseManager.Open();

            Logger.SetStatusBusy("Initializing server connection...");
            Connection = new Storage.Connection(Logger, DatabaseManager, Settings);
            Connection.Synchronize(MainWindowInstance.Synchronize_Callback);
        }

        public App() {
            // Makes number and date formatting on the UI thread independent of the machine's
            // regional settings.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            
            Logger = new UI.Logger();
            Settings = new Storage.Settings(Logger);
            Logger.SetStatusBusy("Starting application...");

            DatabaseManager = new Database.DatabaseManager(Logger, Settings);
            MainWindowInstance = new Windows.MainWindow(Logger);

            ThreadPool.GetMaxThreads(out _, out int MaxIOThreads);
            Logger.Log("Logical processing cores: " + Environment.ProcessorCount.ToString());

            // Initialization
            new Thread(new ThreadStart(InitThreadFunction)).Start();
        }
    }
}

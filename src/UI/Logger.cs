/*
 * Collects log lines and status changes from any thread into lock-guarded queues, then moves them
 * onto the UI-bound collection and status properties from a dispatcher timer. Log and its Header,
 * Error and Bold variants feed the entry queue, while SetStatusBusy and SetStatusReady feed the
 * status queue. A busy update can shorten the timer so the next tick comes almost at once. Status
 * colours are read from the Settings property when a status entry is dispatched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using System.Text;

namespace BB2Replayer.UI {
    public class Logger : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string PropertyText) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyText));
        }

        public Storage.Settings Settings { get; set; }

        /// <summary>
        /// Guards both queues. Every enqueue and the timer's drain take it, so producers on other
        /// threads and the UI tick don't interleave.
        /// </summary>
        private object queueLock = new object();
        private List<LogEntry> entryQueue = new List<LogEntry>();
        private List<StatusEntry> statusQueue = new List<StatusEntry>();
        public ObservableCollection<LogEntry> Entries { get; private set; } = new ObservableCollection<LogEntry>();

        private TimeSpan timerInterval = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// A parameterless DispatcherTimer ticks on the dispatcher of the thread that constructs
        /// the logger, which is where Entries and the status properties are updated.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        private string _statusText = "Ready";
        private string _statusColor = "Red";

        public Logger() {
            timer.Interval = timerInterval;
            timer.Tick += QueueDispatchTimerFunction;
            timer.Start();
        }

        /// <summary>
        /// Locks this logger, then the other. It flushes the other's pending entries into its own
        /// collection and empties its queue, then queues every entry the other holds here for the
        /// next tick.
        /// </summary>
        internal void Merge(Logger other) {
            lock (queueLock) {
                lock (other.queueLock) {
                    foreach (LogEntry entry in other.entryQueue) {
                        other.Entries.Add(entry);
                    }
                    other.entryQueue.Clear();

                    foreach (LogEntry entry in other.Entries) {
                        entryQueue.Add(entry);
                    }
                }
            }
        }

        /// <summary>
        /// A timed function that is called periodically and dispatches the entries in the queue
        /// to the view model and then clears the queue.
        /// </summary>
        void QueueDispatchTimerFunction(object sender, EventArgs e) {
            // A forced busy update drops the interval to 1 ms; restoring it here keeps that to a
            // single fast tick.
            timer.Interval = timerInterval; // Make sure the interval is back to normal

            // Consume the entry queue and add them to the observable collection
            lock (queueLock) {
                foreach (LogEntry entry in entryQueue) {
                    Entries.Add(entry);
                }
                entryQueue.Clear();

                // Process the status queue
                foreach (StatusEntry entry in statusQueue) {
                    switch (entry.Type) {
                        case StatusEntryType.Busy:
                            // A busy status takes the theme's fail colour and a ready one the
                            // background colour; any other type throws from inside the tick.
                            StatusColor = Settings.Theme.Fail;
                            break;
                        case StatusEntryType.Ready:
                            StatusColor = Settings.Theme.Background;
                            break;
                        default:
                            throw new Exception("Unexpected status entry type " + entry.Type.ToString());
                    }
                    StatusText = entry.Text;
                    // StatusReady is computed from StatusText, so its change is announced by hand
                    // for each applied entry.
                    OnPropertyChanged("StatusReady");
                }
                statusQueue.Clear();
            }
        }

        public string GetEntriesStringDump() {
            StringBuilder sb = new StringBuilder();
            // ToList snapshots the collection before the loop. Each line has the timestamp, the
            // type left-aligned in six characters and then the text; for example, Error becomes
            // "[Error ]".
            foreach (LogEntry entry in Entries.ToList()) {
                sb.Append(string.Format("[{0}][{1,-6}] {2}\n", entry.Timestamp, entry.Type, entry.Text));
            }
            return sb.ToString();
        }

        public string StatusText {
            get { return _statusText; }
            private set {
                _statusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        public string StatusColor {
            get { return _statusColor; }
            private set {
                _statusColor = value;
                OnPropertyChanged("StatusColor");
            }
        }

        /// <summary>
        /// True whenever the shown text is exactly "Ready", which is the text SetStatusReady
        /// queues.
        /// </summary>
        public bool StatusReady { get { return StatusText == "Ready" ? true : false; } }

        public void SetStatusReady(string str = "") {
            if (!string.IsNullOrWhiteSpace(str)) {
                Header("Status ready: " + str);
            } else {
                Header("Status ready");
            }

            StatusEntry entry = new StatusEntry() { Text = "Ready", Type = StatusEntryType.Ready };
            lock (queueLock) {
                statusQueue.Add(entry);
            }
        }

        public void SetStatusBusy(string str, bool forceUpdateGUI = true, bool logText = true) {
            if (logText) {
                Header("Status busy: " + str);
            }

            StatusEntry entry = new StatusEntry() { Text = str, Type = StatusEntryType.Busy };
            lock (queueLock) {
                statusQueue.Add(entry);
            }

            // Reduce timer interval to leverage the status text label
            if (forceUpdateGUI) {
                // Restarting with a 1 ms interval makes the queued status appear almost
                // immediately instead of after up to 200 ms.
                timer.Stop();
                timer.Interval = System.TimeSpan.FromMilliseconds(1);
                timer.Start();
            }
        }

        public void Clear() {
            // Cleared through the dispatcher at Background priority, so the collection changes on
            // the UI thread; entries still waiting in the queue are not removed.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                Entries.Clear();
            }));
        }

        string TimeStamp() { return DateTime.Now.ToString("HH:mm:ss"); }
        string TimeStampMs() { return DateTime.Now.ToString("HH:mm:ss.fff"); }

        public void Log(string text, LogEntryType type = LogEntryType.Normal, string fontWeight = "Normal", ThemeColour fontColor = ThemeColour.Foreground) {
            lock (queueLock) {
                // The value passed counts displayed plus pending entries, so with 5 in Entries and
                // 2 queued the new entry gets 7, following the queued ones.
                LogEntry entry = new LogEntry(Entries.Count + entryQueue.Count) {
                    Timestamp = TimeStampMs(),
                    Text = text,
                    FontWeight = fontWeight,
                    ThemeCol = fontColor,
                    Type = type
                };
                entryQueue.Add(entry);
            }
        }

        public void Format(string formatStr, params object[] arguments) {
            Log(string.Format(formatStr, arguments));
        }

        public void Header(string text) {
            Log(text, LogEntryType.Header, "Bold", ThemeColour.Highlight);
        }

        public void Error(string text) {
            Log(text, LogEntryType.Error, "Bold", ThemeColour.Fail);
        }

        public void Bold(string text) {
            Log(text, LogEntryType.Bold, "Bold", ThemeColour.Foreground);
        }
    }
}

/*
 * The view model behind a search bar. It holds the bar's bound state (input text, results,
 * selection, size, opacity and brushes) and builds a DictionaryModel index on a background task.
 * Once the user pauses typing, it reruns SearchModel.SearchList against that index. Three static
 * timers debounce work: Typing restarts the typing timer, and writes to watched .ini files restart
 * the settings or files timer, whose handlers reread settings.ini or rebuild the index. Submit
 * opens the chosen result, runs a built-in command or opens a full-search grid window. Failures
 * appear as a selected tag appended to the input text.
 */
namespace ConjureApplication {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Timers;
    using System.Threading.Tasks;
    using System.ComponentModel;

    using Ionic.Zip;
    using Microsoft.VisualBasic.FileIO;

    using System.Drawing;

    public class ConjureViewModel : INotifyPropertyChanged {
        /// <summary>
        /// The index that all searches read. It stays null until the constructor's background task
        /// has built it.
        /// </summary>
        private DictionaryModel _dm;

        /// <summary>
        /// These brushes are public fields, not properties, so assigning them raises no
        /// PropertyChanged. SetSettings has no key for the two bookmark brushes, so those keep the
        /// constructor's colours.
        /// </summary>
        public SolidColorBrush ColorOfBar;
        public SolidColorBrush ColorOfFileType;
        public SolidColorBrush ColorOfDirType;
        public SolidColorBrush ColorOfIEFav;
        public SolidColorBrush ColorOfFFBmark;
        public SolidColorBrush ColorOfChromeBmark;
        public SolidColorBrush ColorOfCommand;

        /// <summary>
        /// Configured in the constructor to watch the executable's folder for .ini writes, which
        /// drive the settings and index reloads.
        /// </summary>
        FileSystemWatcher _settingsWatcher = new FileSystemWatcher();
        /// <summary>
        /// Shows the busy icon while the first index is built, then the ready icon and the item
        /// count with build time.
        /// </summary>
        public System.Windows.Forms.NotifyIcon trayIcon = new System.Windows.Forms.NotifyIcon();
        

        /// <summary>
        /// The setter only notifies the binding; the caller must call Typing afterwards for the
        /// results to follow.
        /// </summary>
        public string Input {
            get { return _input; }
            set {
                _input = value;
                OnPropertyChanged("Input");
            }
        }
        private string _input;

        /// <summary>
        /// StoppedTyping replaces this collection whole instead of editing it, so the setter's
        /// notification is what refreshes the list.
        /// </summary>
        public ObservableCollection<SearchResult> Results {
            get { return _results; }
            set {
                _results = value;
                OnPropertyChanged("Results");
            }
        }
        private ObservableCollection<SearchResult> _results = new ObservableCollection<SearchResult>();

        /// <summary>
        /// A value of -1 means no row is selected, and Submit then falls back to the first result.
        /// </summary>
        public int SelectedResultIndex {
            get { return _selectedResultIndex; }
            set {
                _selectedResultIndex = value;
                OnPropertyChanged("SelectedResultIndex");
            }
        }
        private int _selectedResultIndex;

        /// <summary>
        /// Caps how many matches StoppedTyping requests. It defaults to 10 and can be overridden by
        /// Number_Of_Results.
        /// </summary>
        public int NumberOfResults {
            get { return _numberOfResults; }
            set {
                _numberOfResults = value;
                OnPropertyChanged("NumberOfResults");
            }
        }
        private int _numberOfResults;

        /// <summary>
        /// Setting the width also derives LeftWidth and notifies both. For example, 800 gives a
        /// LeftWidth of 800 - 292 = 492.
        /// </summary>
        public int WidthOfBar {
            get { return _widthOfBar; }
            set {
                _widthOfBar = value;
                OnPropertyChanged("WidthOfBar");
                // The backing field is written directly, so LeftWidth's own setter is bypassed and
                // the two notifications stay explicit.
                _leftWidth = WidthOfBar - 292;
                OnPropertyChanged("LeftWidth");
            }
        }
        private int _widthOfBar;

        /// <summary>
        /// Can be set on its own, but the next WidthOfBar assignment overwrites it.
        /// </summary>
        public int LeftWidth {
            get { return _leftWidth; }
            set {
                _leftWidth = value;
                OnPropertyChanged("LeftWidth");
            }
        }
        private int _leftWidth;

        /// <summary>
        /// Together with InputSelectionLength, this is set by SetInputWithSelection so the appended
        /// status tag appears selected.
        /// </summary>
        public int InputSelectionStart {
            get { return _inputSelectionStart; }
            set {
                _inputSelectionStart = value;
                OnPropertyChanged("InputSelectionStart");
            }
        }
        private int _inputSelectionStart;

        public int InputSelectionLength {
            get { return _inputSelectionLength; }
            set {
                _inputSelectionLength = value;
                OnPropertyChanged("InputSelectionLength");
            }
        }
        private int _inputSelectionLength;

        public double OpacityOfBar {
            get { return _opacityOfBar; }
            set {
                _opacityOfBar = value;
                OnPropertyChanged("OpacityOfBar");
            }
        }
        private double _opacityOfBar;

        /// <summary>
        /// Stored as read from settings, for example "Control+Space"; this class does not parse it.
        /// </summary>
        public string HotKeys {
            get { return _hotKeys; }
            set {
                _hotKeys = value;
                OnPropertyChanged("HotKeys");
            }
        }
        private string _hotKeys;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Picks the selected path, or the first result when nothing is selected. With no results,
        /// the indexer throws ArgumentOutOfRangeException and p becomes "".
        /// </summary>
        public void Submit() {
            string p;
            try {
                if (SelectedResultIndex == -1) {
                    p = Results[0].FilePath;
                }
                else {
                    p = Results[SelectedResultIndex].FilePath;
                }
            }
            catch (ArgumentOutOfRangeException) {
                p = "";
            }

            // These two pseudo-paths are command entries in the result list and are handled before
            // any modifier keys are checked.
            if (p == "Configure/Settings") {
                try {
                    Process.Start("ConjureConfigure.exe");
                }
                catch (System.ComponentModel.Win32Exception) {
                    // Clears the input and selects the tag, so the next keystroke replaces the
                    // message.
                    SetInputWithSelection("", " <cannot find ConjureConfigure.exe> ");
                }
                return;
            }
            else if (p == "Exit/Quit") {
                Application.Current.Shutdown();
                return;
            }

            try {
                // Ctrl+Alt runs a full search on the raw input and ignores p. Ctrl alone opens the
                // containing folder. No modifier opens the path itself through the shell.
                if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Alt)) {
                    FullSearch(Input);
                }
                else if (Keyboard.Modifiers == ModifierKeys.Control) {
                    Process.Start(Path.GetDirectoryName(p));
                }
                else {
                    Process.Start(p);
                }
            }
            catch (System.ComponentModel.Win32Exception) {
                SetInputWithSelection(p, " <cannot be accessed> ");
            }
            catch (System.InvalidOperationException) {
                SetInputWithSelection(p, " <invalid operation> ");
            }
            catch (System.ArgumentException) {
                SetInputWithSelection(p, " <invalid path> ");
            }
            catch (System.NotSupportedException) {
                SetInputWithSelection(p, " <not supported> ");
            }
            catch (System.UnauthorizedAccessException) {
                SetInputWithSelection(p, " <unathorized access> ");
            }
            catch (System.NullReferenceException) {
                // The full search needs the index, which is null until the first indexing ends.
                SetInputWithSelection(p, " <still indexing> ");
            }
        }

        /// <summary>
        /// Opens a new tool window on each call. Passing the index's own count as the limit asks
        /// SearchList for every match instead of the top NumberOfResults.
        /// </summary>
        public void FullSearch(string searchString) {

            var fullSearchWindow = new Window();
            var fullSearchGrid = new DataGrid();
            var fullSearchResults = new ObservableCollection<SearchResult>(SearchModel.SearchList(searchString, _dm.Search, _dm.Search.Count));

            // The columns are built by hand. Each Binding names a SearchResult property, so
            // renaming one of those properties leaves an empty column without a compile error.
            fullSearchGrid.AutoGenerateColumns = false;
            fullSearchGrid.ItemsSource = fullSearchResults;


            var tbcName = new DataGridTextColumn();
            tbcName.Header = "Name";
            tbcName.Binding = new Binding("FileName");
            fullSearchGrid.Columns.Add(tbcName);

            var tbcPath = new DataGridTextColumn();
            tbcPath.Header = "Path";
            tbcPath.Binding = new Binding("FilePath");
            fullSearchGrid.Columns.Add(tbcPath);

            var tbcType = new DataGridTextColumn();
            tbcType.Header = "Type";
            tbcType.Binding = new Binding("FileType");
            fullSearchGrid.Columns.Add(tbcType);

            var tbcModDate = new DataGridTextColumn();
            tbcModDate.Header = "Date Modified";
            tbcModDate.Binding = new Binding("DateModified");
            fullSearchGrid.Columns.Add(tbcModDate);

            // Preview events let these handlers run before the grid's own handling of the same key
            // or mouse input.
            fullSearchGrid.PreviewMouseDoubleClick += FullSearchDblClick;
            fullSearchGrid.PreviewKeyDown += FullSearchGridKeys;
            fullSearchGrid.PreviewMouseDown += FullSearchGridMouse;
            fullSearchWindow.PreviewKeyDown += FullSearchWindowKeys;


            fullSearchGrid.IsReadOnly = true;
            fullSearchGrid.HeadersVisibility = DataGridHeadersVisibility.Column;

            // The window is pinned near the top-left and sized to its content, capped just inside
            // the primary screen.
            fullSearchWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            fullSearchWindow.Left = 10;
            fullSearchWindow.Top = 10;
            fullSearchWindow.SizeToContent = SizeToContent.WidthAndHeight;
            fullSearchWindow.MaxHeight = SystemParameters.PrimaryScreenHeight - 100;
            fullSearchWindow.MaxWidth = SystemParameters.PrimaryScreenWidth - 40;
            // The title holds the search string, which the F5 handler reads back to rerun the same
            // search.
            fullSearchWindow.Title = searchString;
            fullSearchWindow.WindowStyle = WindowStyle.ToolWindow;
            fullSearchWindow.ResizeMode = ResizeMode.NoResize;

            // The icon is loaded from a relative URI, so it depends on icon-ready.ico resolving
            // from the application's location.
            IconBitmapDecoder ibd = new IconBitmapDecoder(new Uri("icon-ready.ico", UriKind.Relative), BitmapCreateOptions.None, BitmapCacheOption.Default);
            fullSearchWindow.Icon = ibd.Frames[0];

            fullSearchWindow.Content = fullSearchGrid;
            fullSearchWindow.Show();
            fullSearchWindow.Activate();

        }

        /// <summary>
        /// Opens every selected item. The first failure ends the loop, the exception is swallowed,
        /// and any later items stay unopened.
        /// </summary>
        private void FullSearchDblClick(object sender, MouseEventArgs e) {
            try {
                var grid = sender as DataGrid;
                foreach (SearchResult item in grid.SelectedItems) {
                    Process.Start(item.FilePath);
                }
            }
            catch (Exception) {}
        }

        /// <summary>
        /// F5 closes this window and opens a new one for the same text, which queries the index as
        /// it is now.
        /// </summary>
        private void FullSearchWindowKeys(object sender, KeyEventArgs e) {
            if (e.Key == Key.F5) {
                var window = sender as Window;
                string search = window.Title;
                window.Close();
                FullSearch(search);
            }
        }

        /// <summary>
        /// A mouse press over a row, with at least one row selected, starts dragging all selected
        /// paths as a file drop list. TryFindFromPoint returns null off a row, for example on a
        /// header, so no drag starts there.
        /// </summary>
        private void FullSearchGridMouse(object sender, MouseEventArgs e) {
            var grid = sender as DataGrid;
            var row = TryFindPoint.TryFindFromPoint<DataGridRow>(grid, e.GetPosition(grid));
            if (grid.SelectedItems.Count > 0 && row != null) {
                try {
                    var filenames = new StringCollection();
                    var data = new DataObject();
                    foreach (SearchResult item in grid.SelectedItems) {
                        filenames.Add(item.FilePath);
                    }
                    data.SetFileDropList(filenames);
                    // DoDragDrop blocks until the drop completes or is cancelled.
                    DragDrop.DoDragDrop(grid, data, DragDropEffects.All);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Enter opens the selection, Ctrl+Delete sends it to the Recycle Bin after a confirmation,
        /// and Ctrl+Alt+Z zips it onto the desktop.
        /// </summary>
        private void FullSearchGridKeys(object sender, KeyEventArgs e) {
            try {
                var grid = sender as DataGrid;
                if (e.Key == Key.Return) {
                    foreach (SearchResult item in grid.SelectedItems) {
                        Process.Start(item.FilePath);
                    }
                }
                else if (e.Key == Key.Delete && Keyboard.Modifiers == ModifierKeys.Control) {
                    var confirmation = MessageBox.Show("CAUTION! Do you really want to delete the selected item(s)?", "Confirm deletion", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (confirmation == MessageBoxResult.Yes) {
                        // This is the collection FullSearch assigned as ItemsSource, so removing
                        // from it removes rows.
                        var searchResults = grid.ItemsSource as ObservableCollection<SearchResult>;
                        bool error = false;
                        // Removals are collected and applied after the loop. Removing a row while
                        // enumerating SelectedItems would change that collection mid-loop.
                        var toRemove = new List<SearchResult>();
                        foreach (SearchResult item in grid.SelectedItems) {
                            try {
                                if (File.Exists(item.FilePath)) {
                                    // The user has already confirmed, so only error dialogs are
                                    // shown, and a cancel in the shell dialog is ignored rather
                                    // than thrown.
                                    FileSystem.DeleteFile(item.FilePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
                                    // Reached only after the delete call returns, so items whose
                                    // delete threw stay in the grid.
                                    toRemove.Add(searchResults.First(x => x.FilePath == item.FilePath));
                                }
                                else if (Directory.Exists(item.FilePath)) {
                                    FileSystem.DeleteDirectory(item.FilePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
                                    toRemove.Add(searchResults.First(x => x.FilePath == item.FilePath));
                                }
                            }
                            catch (Exception) {
                                error = true;
                            }
                        }
                        foreach (var item in toRemove) {
                            searchResults.Remove(item);
                        }
                        // Any number of failures is reported with one message after the loop.
                        if (error) {
                            MessageBox.Show("One or more files could not be deleted.");
                        }
                    }
                }
                else if (e.Key == Key.Z && Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Alt)) {
                    // The name comes from the current time to the second, on a 12-hour clock with
                    // an AM/PM marker. If that file already exists, for example after two presses
                    // in the same second, nothing is written.
                    var fn = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), string.Format("cz-{0:yyyy-MM-dd_hh-mm-ss-tt}.zip", DateTime.Now));
                    if (!File.Exists(fn)) {
                        var zip = new ZipFile(fn);
                        bool error = false;
                        foreach (SearchResult item in grid.SelectedItems) {
                            try {
                                // An empty directory name puts every file at the archive root. A
                                // failing add, such as two files sharing a name, only sets the
                                // error flag.
                                zip.AddFile(item.FilePath, "");
                            }
                            catch (Exception) {
                                error = true;
                            }
                        }
                        // Saved even when some adds failed, so the archive holds the files that
                        // were added.
                        zip.Save();
                        if (error) {
                            MessageBox.Show("One or more files could not be added.");
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// System.Timers timers raise Elapsed on pool threads, which is why their handlers marshal
        /// UI work through the dispatcher. Being static, they are shared by all instances.
        /// </summary>
        private static Timer _typingTimer = new Timer();
        private static Timer _settingsTimer = new Timer();
        private static Timer _filesTimer = new Timer();

        /// <summary>
        /// The order is: wire the timers, set the defaults, let SetSettings override them, start
        /// the watcher, then build the index in the background. Until the build ends, the typing
        /// timer keeps its default interval.
        /// </summary>
        public ConjureViewModel() {
            _typingTimer.Elapsed += new ElapsedEventHandler(StoppedTyping);

            // A burst of change events within 200 ms collapses into one settings reload. The files
            // timer below waits 1000 ms before rebuilding the index.
            _settingsTimer.Interval = 200;
            _settingsTimer.Elapsed += new ElapsedEventHandler(RefreshSettings);

            _filesTimer.Interval = 1000;
            _filesTimer.Elapsed += new ElapsedEventHandler(RefreshFiles);

            // Starting with an empty string gives the first search a non-null input.
            Input = "";

            trayIcon.Icon = new Icon("icon-busy.ico");
            trayIcon.Visible = true;
            trayIcon.Text = "Indexing, please wait.";

            // Defaults are assigned before SetSettings, so missing keys or unparseable values keep
            // these values.
            NumberOfResults = 10;
            WidthOfBar = 800;
            OpacityOfBar = 0.85;
            HotKeys = "Control+Space";
            ColorOfBar = (SolidColorBrush)new BrushConverter().ConvertFrom("#395949");
            ColorOfFileType = (SolidColorBrush)new BrushConverter().ConvertFrom("#C7AC7A");
            ColorOfDirType = (SolidColorBrush)new BrushConverter().ConvertFrom("#98E5BC");
            ColorOfIEFav = (SolidColorBrush)new BrushConverter().ConvertFrom("#86DDFA");
            ColorOfFFBmark = (SolidColorBrush)new BrushConverter().ConvertFrom("#E26E26");
            ColorOfChromeBmark = (SolidColorBrush)new BrushConverter().ConvertFrom("#EBB91D");
            ColorOfCommand = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFF");

            SetSettings();

            try {
                // Subdirectories are included so that writes under settings\ are seen. An invalid
                // path raises ArgumentException, which leaves the watcher off, so settings are
                // then read only once.
                _settingsWatcher.Path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                _settingsWatcher.Filter = "*.ini";
                _settingsWatcher.NotifyFilter = NotifyFilters.LastWrite;
                _settingsWatcher.IncludeSubdirectories = true;
                _settingsWatcher.Changed += new FileSystemEventHandler(SettingsFileModified);
                _settingsWatcher.EnableRaisingEvents = true;
            }
            catch (ArgumentException) {}
            var performanceClock = new Stopwatch();
            // The continuation takes the typing interval from the finished index, stops the clock,
            // and updates the tray icon on the dispatcher.
            var mainTask = new Task(() => {
                _dm = new DictionaryModel();
            });
            mainTask.ContinueWith((task) => {
                SetTypingTimer();
                performanceClock.Stop();
                Application.Current.Dispatcher.Invoke((Action)delegate {
                    trayIcon.Icon = new Icon("icon-ready.ico");
                    trayIcon.Text = "Ready, " + _dm.Search.Count + " items indexed in " + performanceClock.Elapsed.ToString(@"m\:ss\.fffff");
                }); 
            });
            // The clock starts before the task, so the reported time covers the whole build.
            performanceClock.Start();
            mainTask.Start();

        }

        //call this after input has been changed to update search results
        public void Typing() {
            // Restarting the countdown means StoppedTyping fires only once input pauses for a full
            // interval.
            _typingTimer.Stop();
            _typingTimer.Start();
        }

        /// <summary>
        /// Runs on a pool thread. Stopping the timer first makes each pause produce a single
        /// search. Only the assignment to Results goes through the dispatcher.
        /// </summary>
        private void StoppedTyping(object sender, EventArgs e) {
            _typingTimer.Stop();
            try {
                var results = SearchModel.SearchList(Input, _dm.Search, NumberOfResults);
                Application.Current.Dispatcher.Invoke((Action)delegate {
                    Results = new ObservableCollection<SearchResult>(results);
                });
            }
            catch (NullReferenceException) {
                //would end up here if the dictionary was busy, nothing to do really
            }
            catch (InvalidOperationException) {
                //also ends up here when dictionary busy
            }
        }

        /// <summary>
        /// Same restart-to-debounce pattern as Typing, for the settings timer; FilesChanged does
        /// the same for the files timer.
        /// </summary>
        private void SettingsChanged() {
            _settingsTimer.Stop();
            _settingsTimer.Start();
        }

        private void FilesChanged() {
            _filesTimer.Stop();
            _filesTimer.Start();
        }

        /// <summary>
        /// SetSettings runs on the dispatcher because it sets bound properties and creates WPF
        /// brushes, which belong to the thread that creates them.
        /// </summary>
        private void RefreshSettings(object sender, EventArgs e) {
            _settingsTimer.Stop();
            Application.Current.Dispatcher.Invoke((Action)delegate {
                SetSettings();
            });
        }

        /// <summary>
        /// Rebuilds the existing index in place on a background task. Unlike the first build, the
        /// tray icon is not switched to busy; only its text is updated when the build ends.
        /// </summary>
        private void RefreshFiles(object sender, EventArgs e) {
            _filesTimer.Stop();
            var performanceClock = new Stopwatch();
            var mainTask = new Task(() => {
                _dm.Build();
            });
            mainTask.ContinueWith((task) => {
                SetTypingTimer();
                performanceClock.Stop();
                Application.Current.Dispatcher.Invoke((Action)delegate {
                    trayIcon.Text = "Ready, " + _dm.Search.Count + " items indexed in " + performanceClock.Elapsed.ToString(@"m\:ss\.fffff");
                });
            });
            performanceClock.Start();
            mainTask.Start();
        }

        /// <summary>
        /// e.Name is relative to the watched folder, hence the settings\ prefix. A write to any
        /// other .ini file shows its name in a message box.
        /// </summary>
        private void SettingsFileModified(object sender, FileSystemEventArgs e) {
            
            if (e.Name == "settings\\settings.ini") {
                SettingsChanged();
            } else if (e.Name == "settings\\included_directories.ini"||e.Name == "settings\\excluded_directories.ini") {
                FilesChanged();
            } else {
                MessageBox.Show(e.Name);
            }
        }

        /// <summary>
        /// The typing delay comes from the index, so it is set only after a build completes.
        /// </summary>
        private void SetTypingTimer() {
            Application.Current.Dispatcher.Invoke((Action)delegate {
                _typingTimer.Interval = _dm.TypingInterval;
            });
        }

        /// <summary>
        /// Reads settings.ini beside the executable. An IOException gives an empty list, which
        /// keeps the current values. Lines without '=' and unknown keys are ignored, and a later
        /// duplicate key wins.
        /// </summary>
        private void SetSettings() {
            string[] lines;
            try {
                lines = File.ReadAllLines(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\settings\settings.ini");
            } catch (IOException) {
                lines = new string[0];
            }
            foreach (var line in lines) {
                // All spaces are removed before splitting. For example, "Search_Bar_Width = 1000"
                // yields WidthOfBar 1000 and LeftWidth 708. Only the text between the first and
                // second '=' is used as the value.
                var setting = line.Replace(" ", "").Split('=');
                if (setting.Length > 1) {
                    if (setting[0] == "Number_Of_Results") {
                        try {
                            NumberOfResults = Convert.ToInt32(setting[1]);
                        }
                        catch (FormatException) {}
                    }
                    else if (setting[0] == "Search_Bar_Width") {
                        try {
                            WidthOfBar = Convert.ToInt32(setting[1]);
                        }
                        catch (FormatException) { }
                    }
                    else if (setting[0] == "Search_Bar_Opacity") {
                        try {
                            // The invariant culture makes "0.85" parse the same whatever the
                            // system's decimal separator is.
                            OpacityOfBar = Convert.ToDouble(setting[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (FormatException) { }
                    }
                    else if (setting[0] == "Hot_Keys") {
                        HotKeys = setting[1];
                    }
                    else if (setting[0] == "Search_Bar_Color") {
                        try {
                            // The text goes to BrushConverter, for example "#395949". A value that
                            // raises FormatException keeps the previous brush.
                            ColorOfBar = (SolidColorBrush)new BrushConverter().ConvertFrom(setting[1]);
                        }
                        catch (FormatException) { }
                    }
                    else if (setting[0] == "File_Type_Color") {
                        try {
                            ColorOfFileType = (SolidColorBrush)new BrushConverter().ConvertFrom(setting[1]);
                        }
                        catch (FormatException) { }
                    }
                    else if (setting[0] == "Directory_Type_Color") {
                        try {
                            ColorOfDirType = (SolidColorBrush)new BrushConverter().ConvertFrom(setting[1]);
                        }
                        catch (FormatException) { }
                    }
                    else if (setting[0] == "IE_Favorite_Color") {
                        try {
                            ColorOfIEFav = (SolidColorBrush)new BrushConverter().ConvertFrom(setting[1]);
                        }
                        catch (FormatException) { }
                    }
                    else if (setting[0] == "Conjure_Command_Colors") {
                        try {
                            ColorOfCommand = (SolidColorBrush)new BrushConverter().ConvertFrom(setting[1]);
                        }
                        catch (FormatException) { }
                    }
                }
            }
        }

        /// <summary>
        /// The selection covers exactly the appended part. For example, "C:\a.txt" (8 characters)
        /// plus " &lt;invalid path&gt; " (16 characters) gives start 8 and length 16.
        /// </summary>
        private void SetInputWithSelection(string Unselected, string Selected) {
            Input = Unselected + Selected;
            InputSelectionStart = Unselected.Length;
            InputSelectionLength = Input.Length - Unselected.Length;
        }

        /// <summary>
        /// Has no confirmation of its own. AllDialogs lets the shell show its confirmation and
        /// progress, and the item goes to the Recycle Bin. Results is not refreshed afterwards.
        /// </summary>
        public void UnconfirmedDelete() {
            string p = Results[SelectedResultIndex].FilePath;
            try {
                if (File.Exists(p)) {
                    FileSystem.DeleteFile(p, UIOption.AllDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
                } else if (Directory.Exists(p)) {
                    FileSystem.DeleteDirectory(p, UIOption.AllDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
                } else {
                    SetInputWithSelection(p, " <cannot delete> ");
                }
            }
            catch (IOException) {
                SetInputWithSelection(p, " <cannot delete> ");
            }
            catch (System.ComponentModel.Win32Exception) {
                SetInputWithSelection(p, " <cannot be accessed> ");
            }
            catch (System.InvalidOperationException) {
                SetInputWithSelection(p, " <invalid operation> ");
            }
            catch (System.ArgumentException) {
                SetInputWithSelection(p, " <invalid path> ");
            }
            catch (System.NotSupportedException) {
                SetInputWithSelection(p, " <not supported> ");
            }
            catch (System.UnauthorizedAccessException) {
                SetInputWithSelection(p, " <unathorized access> ");
            }
        }

        public void UnconfirmedRename() {
            string p = Results[SelectedResultIndex].FilePath;
            string oldName, newName;
            string[] splits;
            try {
                // The old name is the text after the last backslash, and it prefills the rename
                // box.
                splits = p.Split('\\');
                oldName = splits[splits.Length-1];
            }
            catch (Exception) {
                SetInputWithSelection(p, " <invalid operation> ");
                return;
            }
            // InputBox returns an empty string on Cancel, so cancelling or clearing the box skips
            // the rename.
            newName = Microsoft.VisualBasic.Interaction.InputBox("Rename " + p, "Rename", oldName, -1, -1);
            if (newName != "") {
                try {
                    if (File.Exists(p)) {
                        // RenameFile and RenameDirectory take a bare new name; a name containing a
                        // path or invalid characters raises ArgumentException, which shows as an
                        // invalid path.
                        FileSystem.RenameFile(p, newName);
                    } else if (Directory.Exists(p)) {
                        FileSystem.RenameDirectory(p, newName);
                    } else {
                        SetInputWithSelection(p, " <cannot rename> ");
                    }
                }
                catch (IOException) {
                    // The new name is taken, or the item is in use.
                    SetInputWithSelection(p, " <cannot rename> ");
                }
                catch (System.ComponentModel.Win32Exception) {
                    SetInputWithSelection(p, " <cannot be accessed> ");
                }
                catch (System.InvalidOperationException) {
                    SetInputWithSelection(p, " <invalid operation> ");
                }
                catch (System.ArgumentException) {
                    SetInputWithSelection(p, " <invalid path> ");
                }
                catch (System.NotSupportedException) {
                    SetInputWithSelection(p, " <not supported> ");
                }
                catch (System.UnauthorizedAccessException) {
                    SetInputWithSelection(p, " <unathorized access> ");
                }
            }
        }

    }
}

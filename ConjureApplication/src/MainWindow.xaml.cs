/*
 * Runs the search bar window: the constructor creates the view model, gives it to the TypeBrush
 * converter, subscribes to its changes and binds it. Once the window handle exists,
 * OnSourceInitialized installs WndProc as a message hook and registers the hot key built from the
 * view model's HotKeys text. A hot key message shows the bar again with its input selected. Keys
 * in the input become view model calls, and _messageShown lets Enter tell whether Submit put a
 * message into the input before the bar hides. Closing unregisters the hot key and disposes the
 * tray icon.
 */
namespace ConjureApplication
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Interop;

    /// <summary>
    /// The search bar. It registers the global hot key that brings it back, passes keys to the
    /// view model and shows the messages that the view model selects in the input.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The same id is used by RegisterHotKey and OnClosed, so each unregisters whatever
        /// combination was registered last.
        /// </summary>
        private const int HotKeyId = 1;
        private readonly ConjureViewModel _viewModel;
        /// <summary>
        /// Stays zero until OnSourceInitialized, and ViewModelChanged checks for zero so that a
        /// HotKeys change made before then does not register anything.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Cleared before Submit and set by ViewModelChanged when the view model selects text in
        /// the input; if it is set afterwards, Enter leaves the bar open.
        /// </summary>
        private bool _messageShown;

        public MainWindow()
        {
            InitializeComponent();
            _viewModel = new ConjureViewModel();
            ((FileTypeBrushConverter)Resources["TypeBrush"]).ViewModel = _viewModel;
            _viewModel.PropertyChanged += ViewModelChanged;
            DataContext = _viewModel;
            // Background is set here and again on each hot key press rather than bound, so a
            // changed ColorOfBar shows only the next time the bar is called up.
            Background = _viewModel.ColorOfBar;
            Loaded += (sender, e) => InputBox.Focus();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The handle exists only from this point, which is why the hook and the hot key are
            // set up here and not in the constructor.
            _handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(_handle).AddHook(WndProc);
            RegisterHotKey();
        }

        protected override void OnClosed(EventArgs e)
        {
            HotKeyWinApi.UnregisterHotKey(_handle, HotKeyId);
            _viewModel.trayIcon.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Registers HotKeys, such as "Control+Space": the names before the last '+' are
        /// modifiers, the last is the key. One that does not parse keeps the hot key in force.
        /// </summary>
        private void RegisterHotKey()
        {
            // "Control+Space" splits into ["Control", "Space"], giving Control as the modifier and
            // Space as the key; a single name such as "F1" gives no modifiers.
            var names = _viewModel.HotKeys.Split('+');
            var modifiers = ModifierKeys.None;
            System.Windows.Forms.Keys key;
            try
            {
                foreach (var name in names.Take(names.Length - 1))
                {
                    // Names are parsed ignoring case and ORed together; an unknown name, or the
                    // empty name left by a trailing '+', throws ArgumentException.
                    modifiers |= (ModifierKeys)Enum.Parse(typeof(ModifierKeys), name, true);
                }
                key = (System.Windows.Forms.Keys)Enum.Parse(typeof(System.Windows.Forms.Keys), names[names.Length - 1], true);
            }
            catch (ArgumentException)
            {
                // Returning before the unregister call keeps the earlier combination in force.
                return;
            }
            // The earlier combination under HotKeyId is dropped first, so only the new one stays
            // registered.
            HotKeyWinApi.UnregisterHotKey(_handle, HotKeyId);
            HotKeyWinApi.RegisterHotKey(_handle, HotKeyId, modifiers, key);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Other messages are left with handled false, so WPF processes them as usual.
            if (msg == HotKeyWinApi.WmHotKey)
            {
                Background = _viewModel.ColorOfBar;
                Show();
                Activate();
                InputBox.Focus();
                InputBox.SelectAll();
                handled = true;
            }
            return IntPtr.Zero;
        }

        private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "InputSelectionLength")
            {
                _messageShown = true;
                // The view model picks the span, for example the part of a message that the user
                // should retype.
                InputBox.Select(_viewModel.InputSelectionStart, _viewModel.InputSelectionLength);
            }
            else if (e.PropertyName == "HotKeys" && _handle != IntPtr.Zero)
            {
                // Re-registers as soon as the setting changes, while the window is running.
                RegisterHotKey();
            }
        }

        private void InputBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Each text change, typed or set by code, is passed on to the view model.
            _viewModel.Typing();
        }

        private void InputBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports the key as Key.System and the real key in SystemKey.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            // The index can be -1 or past the end, so selected guards the actions that need a
            // result row.
            int index = _viewModel.SelectedResultIndex;
            bool selected = index >= 0 && index < _viewModel.Results.Count;
            // Set here for every key and reset in the final else, so any key without its own
            // branch still reaches the text box.
            e.Handled = true;
            if (key == Key.Enter)
            {
                _messageShown = false;
                _viewModel.Submit();
                if (!_messageShown)
                {
                    Hide();
                }
            }
            else if (key == Key.Down && index < _viewModel.Results.Count - 1)
            {
                // With 3 results, Down moves 0 to 1 to 2 and then stops; at the last row the
                // condition fails and the key falls through to the text box.
                _viewModel.SelectedResultIndex = index + 1;
            }
            else if (key == Key.Up && index > 0)
            {
                _viewModel.SelectedResultIndex = index - 1;
            }
            else if (key == Key.Escape)
            {
                Hide();
            }
            else if (key == Key.Delete && Keyboard.Modifiers == ModifierKeys.Control && selected)
            {
                // Modifiers must equal exactly Control, so Ctrl+Shift+Delete is left to the text
                // box.
                _viewModel.UnconfirmedDelete();
            }
            else if (key == Key.F2 && selected)
            {
                _viewModel.UnconfirmedRename();
            }
            else
            {
                e.Handled = false;
            }
        }
    }

    /// <summary>
    /// Colours a result's type by its kind, with the view model's brushes as they are when the
    /// row is drawn.
    /// </summary>
    public class FileTypeBrushConverter : IValueConverter
    {
        public ConjureViewModel ViewModel { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string becomes null and gets the file-type brush.
            switch (value as string)
            {
                case "directory":
                    return ViewModel.ColorOfDirType;
                case "internet explorer favorite":
                    return ViewModel.ColorOfIEFav;
                case "google chrome bookmark":
                    return ViewModel.ColorOfChromeBmark;
                case "mozilla firefox bookmark":
                    return ViewModel.ColorOfFFBmark;
                case "conjure command":
                    return ViewModel.ColorOfCommand;
                default:
                    return ViewModel.ColorOfFileType;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter only works one way, from type to brush.
            throw new NotSupportedException();
        }
    }
}

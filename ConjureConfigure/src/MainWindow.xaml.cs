/*
 * Builds the settings window on a SetupViewModel and sends each button click to the matching view
 * model method.
 */
namespace ConjureConfigure
{
    using System.Windows;

    /// <summary>
    /// The settings window. Its buttons call the view model; everything else is bound.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The view model is created by the field initializer, before InitializeComponent, and it
        /// reads the settings files when it is constructed.
        /// </summary>
        private readonly SetupViewModel _viewModel = new SetupViewModel();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = _viewModel;
        }

        private void AddIncluded_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IncludeDirectory();
        }

        private void RemoveIncluded_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RemoveIncludedDirectory();
        }

        private void AddExcluded_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ExcludeDirectory();
        }

        private void RemoveExcluded_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RemoveExcludedDirectory();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Save();
        }
    }
}

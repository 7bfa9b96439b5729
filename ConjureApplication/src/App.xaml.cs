using System;
using System.Windows;

namespace ConjureApplication
{
    /// <summary>
    /// The WPF application. DictionaryModel reaches its dispatcher through Application.Current.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Makes the App first, so that Application.Current exists when the bar window makes its
        /// ConjureViewModel, then runs it with the bar.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.Run(new MainWindow());
        }
    }
}

using System.Windows;

namespace ConjureApplication
{
    /// <summary>
    /// The WPF application. DictionaryModel reaches its dispatcher through Application.Current.
    /// </summary>
    public class App : Application
    {
    }
}

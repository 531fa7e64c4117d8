// Stand-in for MahApps.Metro, which no registry here serves: MetroWindow is a plain WPF Window,
// without the Metro look, so that MainWindow.xaml compiles and opens as it is written.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}

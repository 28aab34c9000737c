using System.Windows;

namespace ES601_HEMS_Unzip
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}

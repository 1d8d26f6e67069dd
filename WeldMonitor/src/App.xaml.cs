using System.Windows;

namespace WeldMonitor
{
    public partial class App : Application
    {
    }
}

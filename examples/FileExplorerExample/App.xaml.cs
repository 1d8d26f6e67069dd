using System.Windows;

namespace FileExplorerExample
{
    public partial class App : Application
    {
    }
}

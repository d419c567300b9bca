using System.Windows;

namespace TicketPrinterTool
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The window is opened through StartupUri in App.xaml, so nothing is needed here.
        /// </summary>
        public App()
        {
        }
    }
}

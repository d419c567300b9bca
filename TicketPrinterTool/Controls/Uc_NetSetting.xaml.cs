/*
 * Code-behind for a WPF user control with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_NetSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_NetSetting : UserControl
    {
        public Uc_NetSetting()
        {
            InitializeComponent();
        }
    }
}

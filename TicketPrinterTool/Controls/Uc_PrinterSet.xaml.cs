/*
 * WPF user control code-behind whose constructor only builds the layout declared in XAML.
 */
using System.Windows.Controls;

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_PrinterSet.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_PrinterSet : UserControl
    {
        public Uc_PrinterSet()
        {
            InitializeComponent();
        }
    }
}

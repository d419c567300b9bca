using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_DriverTest.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_DriverTest : UserControl
    {
        public Uc_DriverTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 准备打印的内容
        /// </summary>
        public event PrintPageEventHandler TransfEventDriverTest;

        /// <summary>
        /// 列出已安装的打印机，选中默认打印机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            cb_Printers.Items.Clear();
            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                cb_Printers.Items.Add(printerName);
            }
            cb_Printers.SelectedItem = new PrinterSettings().PrinterName;
        }

        /// <summary>
        /// 通过所选打印机的驱动打印一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Print_Click(object sender, RoutedEventArgs e)
        {
            string printerName = cb_Printers.SelectedItem as string;
            if (printerName != null)
            {
                PrintDocument printDocument = new PrintDocument();
                printDocument.PrinterSettings.PrinterName = printerName;
                printDocument.PrintPage += TransfEventDriverTest;
                printDocument.Print();
            }
        }
    }
}

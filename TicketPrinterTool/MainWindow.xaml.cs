using System.ComponentModel;
using System.Windows;

namespace TicketPrinterTool
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 关闭前保存发送记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            uc_Homepage.WriteXmlUserRecords();
        }
    }
}

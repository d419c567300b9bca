using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Tool;

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_ProgramUpgrade.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_ProgramUpgrade : UserControl
    {
        public Uc_ProgramUpgrade()
        {
            InitializeComponent();
        }

        #region 订阅发布事件
        public delegate void DelegateProgramUpgrade(byte[] command);
        public event DelegateProgramUpgrade TransfEventProgramUpgrade;

        /// <summary>
        /// 显示打印机返回的升级信息，可由非UI线程调用
        /// </summary>
        public void CommandReceivers(object obj, FuncEnum funcEnum)
        {
            if (funcEnum.Equals(FuncEnum.Upgrade) && obj is string)
            {
                string str = obj as string;
                this.Dispatcher.Invoke(() =>
                {
                    txt_Report.AppendText(str + "\r\n");
                    txt_Report.ScrollToEnd();
                });
            }
        }
        #endregion

        /// <summary>
        /// 选择升级文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_SelectFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Bin Files|*.bin";
            if (openFileDialog.ShowDialog() == true)
            {
                txt_FilePath.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Upgrade_Click(object sender, RoutedEventArgs e)
        {
            string filePath = txt_FilePath.Text;
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                HandyControl.Controls.MessageBox.Show("请选择升级文件。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            byte[] data = FileHelper.FileToByteArr(filePath);
            if (data != null)
            {
                TransfEventProgramUpgrade(data);
            }
        }

        /// <summary>
        /// 拖入文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void UserControl_PreviewDrop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null && files.Length > 0)
            {
                txt_FilePath.Text = files[0];
            }
            e.Handled = true;
        }
    }
}

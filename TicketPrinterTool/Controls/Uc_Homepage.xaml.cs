/*
 * Hosts a printer tool's home page: it builds child panels into grids on demand, tracks the chosen
 * connection type and sends byte commands from those panels to a single UsbHelper. Choosing USB in
 * the connection combo box creates the helper, subscribes to its events and starts initialisation
 * on a thread pool task. The result goes through UsbInitCallback to ShowState, which either paints
 * the status and printer list or tears the helper down. The send handlers act only when
 * connectType is "0" and a helper exists; otherwise they warn or do nothing. The More Settings
 * handler stores the last requested function in _funEnum, which the reporting handler reads to
 * decide whether incoming bytes are upgrade progress.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Tool;
using HandyControl.Controls;
using MessageBox = HandyControl.Controls.MessageBox;
using System.Linq;
using System.Threading.Tasks;

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_Homepage.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_Homepage : UserControl
    {
        /// <summary>
        /// Null until USB is chosen; ShowState disposes it and sets it back to null when
        /// initialisation gives no printer, so the next InitUSB builds a fresh one.
        /// </summary>
        UsbHelper usbHelper = null;
        Uc_SendReceivesData uc_SendReceivesData = null;
        Uc_CommandButton uc_CommandButton = null;
        Uc_PrinterSet uc_PrinterSet = null;
        Uc_MoreSetting uc_MoreSetting = null;
        /// <summary>
        /// Holds the selected index of the connection combo box as text ("0" USB, "1" Bluetooth,
        /// "2" serial, "3" network); it stays null until that combo box first raises
        /// SelectionChanged.
        /// </summary>
        private string connectType { get; set; }
        /// <summary>
        /// Last function requested from More Settings; UsbHelper_TransfEventReporting reads it, and
        /// it is passed back to that page along with query answers.
        /// </summary>
        private FuncEnum _funEnum { get; set; }
        public Uc_Homepage()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised again when the control re-enters the visual tree, so the
            // children count stops the same panel being added twice and the null check stops its
            // event being subscribed twice.
            if (this.grid_CommandButton.Children.Count <= 0)
            {
                if (uc_CommandButton == null)
                {
                    uc_CommandButton = new Uc_CommandButton();
                    uc_CommandButton.TransfEventCommandButton += Uc_CommandButton_TransfEventCommandButton;
                }
                this.grid_CommandButton.Children.Add(uc_CommandButton);
            }

            if (tab_Home != null)
            {
                this.tab_Home.SelectionChanged += Tab_Home_SelectionChanged;

                if (this.grid_Send_Receives_Data.Children.Count <= 0)
                {
                    if (uc_SendReceivesData == null)
                    {
                        uc_SendReceivesData = new Uc_SendReceivesData();
                        uc_SendReceivesData.TransfEventSendReceivesData += Uc_SendReceivesData_TransfEventSendReceivesData;
                    }
                    this.grid_Send_Receives_Data.Children.Add(uc_SendReceivesData);
                }
            }

        }

        /// <summary>
        /// When isReturnValue is true the command bytes are ignored and TestConnect decides which
        /// message box appears; otherwise the bytes are written with false as Writer's second
        /// argument. Only the USB connection type is handled; for other types nothing happens.
        /// </summary>
        private void Uc_CommandButton_TransfEventCommandButton(byte[] command, bool isReturnValue)
        {
            if (this.connectType.Equals("0"))//USB
            {
                if (usbHelper != null)
                {
                    if (isReturnValue)
                    {
                        var model = usbHelper.TestConnect();
                        if (model != null && model.isConnect)
                        {
                            MessageBox.Show("通讯测试成功！", "提示", System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        else
                        {
                            MessageBox.Show("通讯测试失败！", "提示", System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                    else
                    {
                        usbHelper.Writer(command, false);
                    }
                }
                else
                {
                    Growl.Warning("请连接打印机后再尝试使用该功能", "");
                }
            }


        }
        /// <summary>
        /// Writes raw bytes from the send/receive panel to the printer, passing true to Writer
        /// where the command-button path passes false.
        /// </summary>
        private void Uc_SendReceivesData_TransfEventSendReceivesData(byte[] data)
        {
            if (this.connectType.Equals("0"))//USB
            {
                if (usbHelper != null)
                {
                    UsbParaModel usbParaModel = new UsbParaModel();
                    usbParaModel.ShowDataReceived = true;
                    usbHelper.Writer(data, true);
                }
                else
                {
                    Growl.Warning("请连接打印机后再尝试使用该功能", "");
                }
            }

        }
        /// <summary>
        /// Builds the printer-settings and more-settings panels only when their tab is first
        /// selected, then reuses the same instances; index 0 needs no work because its panels are
        /// added in UserControl_Loaded.
        /// </summary>
        private void Tab_Home_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tab_Home != null && tab_Home.SelectedItem != null)
            {
                if (tab_Home.SelectedIndex == 1)//打印机设置
                {
                    if (this.grid_PrinterSet.Children.Count <= 0)
                    {
                        if (uc_PrinterSet == null)
                        {
                            uc_PrinterSet = new Uc_PrinterSet();
                        }

                        this.grid_PrinterSet.Children.Add(uc_PrinterSet);
                    }
                }
                else if (tab_Home.SelectedIndex == 2)//更多功能
                {
                    if (this.grid_MoreSet.Children.Count <= 0)
                    {
                        if (uc_MoreSetting == null)
                        {
                            uc_MoreSetting = new Uc_MoreSetting();
                            uc_MoreSetting.TransfEventMoreSetting += Uc_MoreSetting_TransfEventMoreSetting;
                        }
                        this.grid_MoreSet.Children.Add(uc_MoreSetting);
                    }
                }
            }
        }

   
        /// <summary>
        /// Records funcEnum before anything else so that later reporting data and query answers can
        /// be matched to it.
        /// </summary>
        private void Uc_MoreSetting_TransfEventMoreSetting(byte[] command, FuncEnum funcEnum)
        {
            _funEnum = funcEnum;
            if (this.connectType.Equals("0"))//USB
            {
                if (usbHelper != null)
                {
                    // Command type, Bluetooth name and DPI are queries whose answer goes back to
                    // the More Settings page. Every other action is written without waiting for a
                    // reply.
                    // The 读取命令类型 button sends the same query tagged Default.
                    if (funcEnum.Equals(FuncEnum.AutoSelect) || (command != null && command.SequenceEqual(new byte[] { 0x1F, 0x1B, 0x1F, 0xFF })))
                    {
                         var model = usbHelper.SelectCommandType_POS();
                        if (model != null && !string.IsNullOrWhiteSpace(model.commandType))
                        {
                            // The answer is applied through the dispatcher because the combo box
                            // belongs to the UI thread; commandType is parsed as a number and used
                            // directly as the index, so "2" selects the third item.
                            this.Dispatcher.Invoke(() =>
                            {
                                uc_MoreSetting.cb_CommandType.SelectedIndex = Convert.ToInt32(model.commandType);

                            });
                        }
                    }
                    else if (funcEnum.Equals(FuncEnum.SelectBluetoothName))
                    {
                        var model = usbHelper.SelectBluetoothName(command);
                        if (model != null && !string.IsNullOrWhiteSpace(model.BluetoothName))
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                uc_MoreSetting.CommandReceivers(model.BluetoothName, _funEnum);

                            });
                        }
                    }
                    else if (funcEnum.Equals(FuncEnum.SelectDPI))
                    {
                        var model = usbHelper.SelectDPI(command);
                        // Unlike the other two queries, the DPI answer is forwarded even when its
                        // text is empty.
                        if (model != null )
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                uc_MoreSetting.CommandReceivers(model.dpi, _funEnum);

                            });
                        }
                    }
                    else
                    {
                        usbHelper.Writer(command, false);
                    }
                }
                else
                {
                    // A failed AutoSelect stays silent, while every other function warns that no
                    // printer is connected.
                    if (!_funEnum.Equals(FuncEnum.AutoSelect))
                    {
                        Growl.Warning("请连接打印机后再尝试使用该功能", "");
                    }
                }
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox cb = sender as System.Windows.Controls.ComboBox;
            if (cb != null&&this.grid_Connection!=null)
            {
                // Every Grid under grid_Connection is collapsed first, so at most one connection
                // grid is visible afterwards; a SelectedIndex outside 0 to 3 leaves them all
                // hidden.
                foreach (UIElement child in this.grid_Connection.Children)
                {
                    if (child is Grid)
                    {
                        child.Visibility = Visibility.Collapsed;
                    }
                }
                if(cb.SelectedIndex==0)//USB
                {
                    this.grid_usb.Visibility = Visibility.Visible;
                    // Selecting USB starts initialisation every time, even when a helper already
                    // exists.
                    InitUSB();
                }
                else if (cb.SelectedIndex == 1)//蓝牙
                {
                    this.grid_bt.Visibility = Visibility.Visible;
                }
                else if (cb.SelectedIndex == 2)//串口
                {
                    this.grid_com.Visibility = Visibility.Visible;
                }
                else if (cb.SelectedIndex == 3)//网络
                {
                    this.grid_net.Visibility = Visibility.Visible;
                }
                // Stored after the grids are switched; a cleared selection gives "-1", which no
                // send handler acts on.
                this.connectType = cb.SelectedIndex.ToString();
            }
        }
        /// <summary>
        /// 初始化USB
        /// </summary>
        private async void InitUSB()
        {
            // Being async void, the caller does not wait; because the task is awaited, an
            // exception thrown inside it is caught here and logged instead of escaping.
            try
            {
                // The helper and its two subscriptions are created on the UI thread once per
                // helper; ShowState removes them before discarding it.
                if (usbHelper == null)
                {
                    usbHelper = new UsbHelper();//初始化USB操作类
                    usbHelper.TransfEventShowUSB += UsbHelper_TransfEventShowUSB;
                    usbHelper.TransfEventReporting += UsbHelper_TransfEventReporting;
                }
                await Task.Run(() => {

                    Console.WriteLine("开始：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"));
                    int type = 1;
                    // Runs the helper's initialisation off the UI thread with type 1 and
                    // UsbInitCallback as its callback.
                    usbHelper.InitUSB(type, UsbInitCallback, null);
                });
            }
            catch (Exception EXP)
            {
                LogManager.WriteException_log("【程序异常】", EXP.Message);
            }
        }
        /// <summary>
        /// USB初始化回调
        /// </summary>
        /// <param name="result"></param>
        public void UsbInitCallback(PrinterInfoUsbModel result)
        {
            // ShowState dispatches to the UI thread itself, so this callback can be raised from
            // the initialisation thread.
            Console.WriteLine("结束：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"));
            ShowState(result);
        }

        /// <summary>
        /// 打开端口后的回调数据
        /// </summary>
        /// <param name="data"></param>
        private void UsbHelper_TransfEventReporting(byte[] data)
        {
            

            // Acts only while the last More Settings function is Upgrade; other incoming data is
            // ignored here.
            if (_funEnum.Equals(FuncEnum.Upgrade))
            {
                int index = 0;
                var array = new byte[] { 0x53, 0x53, 0x53, 0x55, 0x50, 0x44, 0x41, 0x54, 0x45, 0x3A };
                // Searches for the 10-byte marker; IsContains returns where it starts through
                // index.
                if (Tool.BytesContainHelper.IsContains(data, array,out index))
                {
                    if (index >= 0)
                    {
                        // Keeps everything after the marker: with 30 bytes and the marker at 4, it
                        // skips 14 and takes the remaining 16.
                        var report = data.Skip(index + 10).Take(data.Length - (index + 10)).ToArray();
                        var lineEnd = new byte[] { 13, 10 };
                     
                        // index is reused to hold where the lineEnd pair starts inside report.
                        if (Tool.BytesContainHelper.IsContains(report, lineEnd,out index))
                        {
                            // An index of 0 means an empty line, so nothing is forwarded;
                            // otherwise only the bytes before lineEnd are decoded with
                            // Encoding.Default and handed to More Settings.
                            if (index > 0)
                            {
                                string reportText = System.Text.Encoding.Default.GetString(report.Take(index).ToArray());
                                if(uc_MoreSetting!=null)
                                {
                                    uc_MoreSetting.CommandReceivers(reportText, _funEnum);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 显示USB
        /// </summary>
        /// <param name="printerTestResultModel"></param>
        private void UsbHelper_TransfEventShowUSB(PrinterTestResultModel printerTestResultModel)
        {
            // Passes bytes read from the printer to the send/receive panel for display.
            if (printerTestResultModel != null && printerTestResultModel.data != null)
            {
                uc_SendReceivesData.ShowReceivesData(printerTestResultModel.data);
            }

        }
        /// <summary>
        /// 显示连接状态
        /// </summary>
        /// <param name="printerInfoUsbModel"></param>
        /// <param name="bRestart"></param>
        public void ShowState(PrinterInfoUsbModel printerInfoUsbModel, bool bRestart = false)
        {
            // The whole body runs on the application dispatcher because the callback can arrive
            // from the initialisation thread.
            Application.Current.Dispatcher.Invoke(() =>
            {

                if (printerInfoUsbModel != null)
                {
                    // With bRestart the status display is left unchanged and initialisation starts
                    // again, but the printer list is still refreshed from the given model.
                    if (bRestart)
                    {
                        InitUSB();
                    }
                    else
                    {
                        this.ell_state.Fill = new SolidColorBrush(Colors.Green);
                        this.tb_State.Text = "已连接";
                    }

                    GetPrintList(printerInfoUsbModel);

                }
                else
                {
                    this.ell_state.Fill = new SolidColorBrush(Colors.Red);
                    this.tb_State.Text = "未连接";
                    // A null model means no printer; the handlers are removed before Dispose so
                    // the discarded helper no longer raises into this page.
                    if (usbHelper != null)
                    {
                        usbHelper.TransfEventShowUSB -= UsbHelper_TransfEventShowUSB;
                        usbHelper.TransfEventReporting -= UsbHelper_TransfEventReporting;
                        usbHelper.Dispose();
                        usbHelper = null;
                    }
                    this.grid_USBList.ItemsSource = null;
                }

            });
        }
        /// <summary>
        /// 写入XML数据和命令
        /// </summary>
        public void WriteXmlUserRecords()
        {
            // Does nothing if the send/receive panel was never created; otherwise that panel saves
            // its current records through its own WriteXml.
            if (uc_SendReceivesData != null)
            {
                var userRecords = uc_SendReceivesData.GetUserRecords();
                uc_SendReceivesData.WriteXml(userRecords);
            }
        }

        /// <summary>
        /// 获取打印机列表
        /// </summary>
        /// <param name="printerInfoUsbModel"></param>
        private void GetPrintList(PrinterInfoUsbModel printerInfoUsbModel)
        {
            // Builds a one-row table from the reported printer's name and USB port, so the list
            // shows only this single printer.
            System.Data.DataTable dt = new System.Data.DataTable();

            dt.Columns.Add("打印机名称");
            dt.Columns.Add("USB端口");
            DataRow newRow = dt.NewRow();

            newRow[0] = printerInfoUsbModel.Name;
            newRow[1] = printerInfoUsbModel.UsbPort;

            dt.Rows.Add(newRow);
            // Columns and ItemsSource are cleared before binding so each call starts the grid
            // empty, then the only row is selected.
            this.grid_USBList.Columns.Clear();
            this.grid_USBList.ItemsSource = null;
            this.grid_USBList.ItemsSource = dt.DefaultView;
            this.grid_USBList.SelectedIndex = 0;
        }
    }
}

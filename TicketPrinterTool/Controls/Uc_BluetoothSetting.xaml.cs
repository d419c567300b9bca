/*
 * Lets the user read and change the printer's Bluetooth name. When the control loads, it raises
 * TransfEventBluetoothSetting on a background task with a fixed query command tagged
 * SelectBluetoothName. A non-empty string later passed to CommandReceivers with that same tag is
 * shown in the name box. The set button encodes the name one character at a time as GB2312 or
 * ASCII bytes, trims it to 30 bytes, and raises a set command made of a fixed header, one length
 * byte and the name bytes.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Tool;
using System.Net.NetworkInformation;
using HandyControl.Controls;

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_BluetoothSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_BluetoothSetting : UserControl
    {
        public Uc_BluetoothSetting()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Subscribers get the raw command bytes and a tag that says which request the bytes belong
        /// to.
        /// </summary>
        public delegate void DelegateBluetoothSetting(byte[] command, FuncEnum funcEnum);
        public event DelegateBluetoothSetting TransfEventBluetoothSetting;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Requests the current name on load, so the box is filled before the user edits it.
            ReadCommandType(FuncEnum.SelectBluetoothName);
        }
        /// <summary>
        /// 读取命令
        /// </summary>
        private void ReadCommandType(FuncEnum funcEnum)
        {
            // The event is raised on a thread-pool task, so the subscriber runs off the UI thread.
            Task task = new Task(() =>
            {
                byte[] command = new byte[] { 0x1F, 0x1B, 0x1F, 0x1D };
                TransfEventBluetoothSetting(command, funcEnum);
            });
            task.Start();
        }
        /// <summary>
        /// 接收返回来的命令
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="funcEnum"></param>
        public void CommandReceivers(object obj, FuncEnum funcEnum)
        {
            // Only replies tagged SelectBluetoothName are handled. A null, non-string, empty or
            // whitespace reply leaves the box unchanged.
            if (funcEnum.Equals(FuncEnum.SelectBluetoothName))
            {
                if (obj != null && obj is string)
                {
                    string str = obj as string;
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        // Dispatcher.Invoke moves the update onto the UI thread, because a reply
                        // may arrive from a worker thread.
                        this.Dispatcher.Invoke(() =>
                        {
                            txt_BTName.Text = str;
                            Tool.RefreshControl.DoEvents();
                        });
                    }
                }
            }
        }
        /// <summary>
        /// 设置蓝牙
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Set_Click(object sender, RoutedEventArgs e)
        {
            string s = txt_BTName.Text;
            if (!string.IsNullOrWhiteSpace(s))
            {
                string str = "";
                //匹配字符串中是否包含了汉字
                for (int i = 0; i < s.Length; i++)
                {
                    // A character counts as Chinese if it lies in U+4E00 to U+9FA5 or if IsHanZi
                    // finds it two bytes wide. Chinese characters become GB2312 hex and all others
                    // ASCII hex, with a space after each, and StrToHexByte then parses the whole
                    // string.
                    System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex("^[\u4E00-\u9FA5]{0,}$");
                    if (rx.IsMatch(s[i].ToString()) || IsHanZi(s[i].ToString()))//汉字转16进制数
                    {
                        str += String2HexHelper.StringToHexString(s[i].ToString(), Encoding.GetEncoding("GB2312")) + " ";
                    }
                    else
                    {
                        str += String2HexHelper.StringToHexString(s[i].ToString(), Encoding.ASCII) + " ";
                    }
                }
                if (str.Contains("\r\n")) { str = str.Replace("\r\n", ""); }
                byte[] nameBytes = String2HexHelper.StrToHexByte(str);
                byte[] sentBytes = null;
                // The printer takes at most 30 name bytes. A name of 16 Chinese characters is 32
                // bytes, so only the first 30 are sent; a two-byte character cut at byte 30 (an odd
                // count of bytes from 0x80 up) is left out whole.
                if (nameBytes.Length > 30)//总共支持30个字节
                {
                    // Example: "ABC" plus 14 Chinese characters is 31 bytes. The first 30 hold 27
                    // bytes from 0x80 up, an odd count, so 29 bytes are sent.
                    int count = nameBytes.Take(30).Count(b => b >= 0x80) % 2 == 0 ? 30 : 29;
                    sentBytes = nameBytes.Take(count).ToArray();
                }
                else
                {
                    sentBytes = nameBytes;
                }
                byte[] header = new byte[]
                {
                    0x1F,0x1B,0x1F,0x1C,(byte)sentBytes.Length
                };
                byte[] command = header.Concat(sentBytes).ToArray();
                TransfEventBluetoothSetting(command, FuncEnum.Default);
            }
        }
        private static bool IsHanZi(string ch)
        {
            //判断是否汉字
            byte[] bytes = Encoding.Default.GetBytes(ch);
            // The test uses the system's default encoding, so the result depends on the machine's
            // code page.
            if (bytes.Length == 2)
            {
                return true;
            }
            return false;
        }
    }
}

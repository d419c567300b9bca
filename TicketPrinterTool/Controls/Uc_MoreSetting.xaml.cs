/*
 * Shows a printer settings panel whose combo boxes and buttons turn user choices into printer
 * command bytes, which it raises upward through TransfEventMoreSetting. When it loads, it fills
 * the combo boxes from key/value dictionaries, picks defaults, and sends a command-type query on a
 * background task. A combo box change is dispatched by control name to a builder that produces a
 * short command starting with 1F 1B 1F. Buttons open modal HandyControl popups that host
 * sub-controls, and those sub-controls' commands are forwarded upward. Replies that come back
 * through CommandReceivers are routed by their FuncEnum tag to the stored sub-control of the
 * matching kind.
 */
using HandyControl.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Tool;
using TicketPrinterTool;
using ComboBox = System.Windows.Controls.ComboBox;

namespace TicketPrinterTool
{
    /// <summary>
    /// Tag carried with every outgoing command. Default marks plain settings, AutoSelect marks the
    /// command-type query sent at load, and Upgrade, SelectBluetoothName and SelectDPI are the tags
    /// CommandReceivers uses to route replies back to a sub-control.
    /// </summary>
    public enum FuncEnum
    {
        Default,Upgrade, AutoSelect,SelectBluetoothName,
        SelectDPI
    }
}

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_MoreSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_MoreSetting : UserControl
    {
        /// <summary>
        /// Subscribers get the raw command bytes and a tag naming the feature that produced them.
        /// The tag is the value later passed back into CommandReceivers.
        /// </summary>
        public delegate void DelegateMoreSetting(byte[] command, FuncEnum funcEnum);
        /// <summary>
        /// Raised directly by every forwarding path in this control, including from the background
        /// task in ReadCommandType.
        /// </summary>
        public event DelegateMoreSetting TransfEventMoreSetting;

        /// <summary>
        /// Holds only the most recently opened popup; each button click replaces it.
        /// </summary>
        private PopupWindow window = null;
        /// <summary>
        /// Sub-control references are kept so CommandReceivers can pass replies to them. Opening
        /// the popup again replaces the instance, so only the latest one receives replies, even
        /// after its window has closed.
        /// </summary>
        private Uc_ProgramUpgrade uc_ProgramUpgrade = null;
        private Uc_LogoDownLoad uc_LogoDownLoad = null;
        private Uc_BluetoothSetting uc_BluetoothSetting = null;

        
        public Uc_MoreSetting()
        {
            InitializeComponent();
        }

        private void btn_NetSetting_Click(object sender, RoutedEventArgs e)
        {
            Uc_NetSetting uc = new Uc_NetSetting();

            window = new PopupWindow()
            {
                PopupElement = uc,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                AllowsTransparency = true,
                WindowStyle = WindowStyle.None,
                MinWidth = 700,
                MinHeight = 380,
                Title = "Net Settings",
                ShowCancel = true,
                OverridesDefaultStyle = true,

            };
            // ShowDialog is modal, so the click handler does not return until the popup closes.
            // The net settings control is not stored, so no reply is routed to it.
            window.ShowDialog();
        }
        private void btn_BluetoothSetting_Click(object sender, RoutedEventArgs e)
        {
            uc_BluetoothSetting = new Uc_BluetoothSetting();
            // Subscribed before the dialog is shown so commands issued while it is open reach the
            // host.
            uc_BluetoothSetting.TransfEventBluetoothSetting += Uc_BluetoothSetting_TransfEventBluetoothSetting;

            window = new PopupWindow()
            {
                PopupElement = uc_BluetoothSetting,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                AllowsTransparency = true,
                WindowStyle = WindowStyle.None,
                MinWidth = 700,
                MinHeight = 180,
                Title = "Bluetooth Settings",
                ShowCancel = true,
                OverridesDefaultStyle = true,

            };
            window.ShowDialog();
        }

        /// <summary>
        /// Passes the sub-control's own tag through unchanged, e.g. SelectBluetoothName, so a reply
        /// can be routed back to it.
        /// </summary>
        private void Uc_BluetoothSetting_TransfEventBluetoothSetting(byte[] command, FuncEnum funcEnum)
        {
            TransfEventMoreSetting(command, funcEnum);
        }

        private void btn_LogoDownLoad_Click(object sender, RoutedEventArgs e)
        {
            uc_LogoDownLoad = new Uc_LogoDownLoad();
            uc_LogoDownLoad.TransfEventNVLogo += Uc_LogoDownLoad_TransfEventNVLogo;

            window = new PopupWindow()
            {
                PopupElement = uc_LogoDownLoad,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                AllowsTransparency = true,
                WindowStyle = WindowStyle.None,
                MinWidth = 700,
                MinHeight = 380,
                Title = "LOGO DownLoad",
                ShowCancel = true,
                OverridesDefaultStyle = true,

            };
            window.ShowDialog();
        }

        /// <summary>
        /// Forwards logo commands with the tag the logo control chose, such as SelectDPI.
        /// </summary>
        private void Uc_LogoDownLoad_TransfEventNVLogo(byte[] command, FuncEnum funcEnum)
        {
            TransfEventMoreSetting(command, funcEnum);
        }

        /// <summary>
        /// Sets every ItemsSource and default index before any user input. The first selection on
        /// each combo removes nothing, so comboBox_SelectionChanged ignores it and no setting
        /// commands are sent on load. The command-type query is issued last.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetBarcodeType();
            SetBarcodeLineHeight();
            SetBaudRate();
            SetDefaultDensity();
            SetPrintWidth();
            SetCloseCuttingPaper();
            SetDefaultCodepage();
            SetUSBSettings();
            SetUSBModeSettings();
            SetLanguageSetting();
            SetCommandTypeSetting();
            ReadCommandType(FuncEnum.AutoSelect);
        }

        private void SetBarcodeType()
        {
            // Keys 65 to 73 are the barcode type codes handed to BarcodeHelper; values are only
            // display labels.
            Dictionary<int, string> dic = new Dictionary<int, string>();

            dic.Add(65, "UPC_A");
            dic.Add(66, "UPC_E");
            dic.Add(67, "EAN(JAN)13");
            dic.Add(68, "EAN(JAN)8");
            dic.Add(69, "CODE39");
            dic.Add(70, "ITF");
            dic.Add(71, "CODABAR");
            dic.Add(72, "CODE93");
            dic.Add(73, "CODE128");

            // Items bind as KeyValuePair entries, so SelectedValue yields the int Key and the
            // combo shows the Value.
            this.cb_BarcodeType.ItemsSource = dic;
            this.cb_BarcodeType.DisplayMemberPath = "Value";
            this.cb_BarcodeType.SelectedValuePath = "Key";
            this.cb_BarcodeType.SelectedIndex = 0;
        }
        private void SetBarcodeLineHeight()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            // Keys 1 to 255, added in order, so index i holds key i+1.
            for (int i = 1; i < 256; i++)
            {
                dic.Add(i, i.ToString());
            }

            this.cb_BarcodeLineHeight.ItemsSource = dic;
            this.cb_BarcodeLineHeight.DisplayMemberPath = "Value";
            this.cb_BarcodeLineHeight.SelectedValuePath = "Key";
            // Index 129 selects key 130 as the default barcode height.
            this.cb_BarcodeLineHeight.SelectedIndex = 129;
        }
        private void SetBaudRate()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            // The key sent to the printer is the index 0 to 4, not the rate itself; 115200 is sent
            // as 4.
            dic.Add(0, "9600");
            dic.Add(1, "19200");
            dic.Add(2, "38400");
            dic.Add(3, "57600");
            dic.Add(4, "115200");

            this.cb_BaudRate.ItemsSource = dic;
            this.cb_BaudRate.DisplayMemberPath = "Value";
            this.cb_BaudRate.SelectedValuePath = "Key";
            // Index 4 selects key 4, shown as 115200.
            this.cb_BaudRate.SelectedIndex = 4;
        }
        private void SetDefaultDensity()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            // Keys 1 to 8; index 7 selects density 8.
            for (int i = 1; i < 9; i++)
            {
                dic.Add(i, i.ToString());
            }


            this.cb_DefaultDensitySettings.ItemsSource = dic;
            this.cb_DefaultDensitySettings.DisplayMemberPath = "Value";
            this.cb_DefaultDensitySettings.SelectedValuePath = "Key";
            this.cb_DefaultDensitySettings.SelectedIndex = 7;
        }
        private void SetPrintWidth()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            // Keys are device codes and do not follow width order: 72, 76 and 80mm use 0 to 2,
            // while 48 to 68mm use 3 to 7. Items display in insertion order, narrowest first.
            dic.Add(3, "48mm");
            dic.Add(4, "52mm");
            dic.Add(5, "56mm");
            dic.Add(6, "64mm");
            dic.Add(7, "68mm");
            dic.Add(0, "72mm");
            dic.Add(1, "76mm");
            dic.Add(2, "80mm");


            this.cb_PrintWidthSettings.ItemsSource = dic;
            this.cb_PrintWidthSettings.DisplayMemberPath = "Value";
            this.cb_PrintWidthSettings.SelectedValuePath = "Key";
            // Index 5 is the sixth entry, "72mm", whose key is 0.
            this.cb_PrintWidthSettings.SelectedIndex = 5;
        }
        private void SetCloseCuttingPaper()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            // Three lid-close behaviours, keys 0 to 2: no cut, cut without paper feed, and cut
            // with paper feed.
            dic.Add(0, "合盖不切纸");
            dic.Add(1, "合盖切纸不走纸");
            dic.Add(2, "合盖切纸并走纸");

            this.cb_CloseCuttingPaperSetting.ItemsSource = dic;
            this.cb_CloseCuttingPaperSetting.DisplayMemberPath = "Value";
            this.cb_CloseCuttingPaperSetting.SelectedValuePath = "Key";
            this.cb_CloseCuttingPaperSetting.SelectedIndex = 0;
        }
        private void SetDefaultCodepage()
        {
            // Uses the shared PrinterConst.codePageDic; its keys become the parameter byte of the
            // codepage command.
            this.cb_DefaultCodepageSettings.ItemsSource = PrinterConst.codePageDic;
            this.cb_DefaultCodepageSettings.DisplayMemberPath = "Value";
            this.cb_DefaultCodepageSettings.SelectedValuePath = "Key";
            this.cb_DefaultCodepageSettings.SelectedIndex = 0;
        }
        private void SetUSBSettings()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            // Key 1 is fixed USB and key 0 is random USB. Index 0 therefore selects key 1.
            dic.Add(1, "固定USB");
            dic.Add(0, "随机USB");

            this.cb_USBSettings.ItemsSource = dic;
            this.cb_USBSettings.DisplayMemberPath = "Value";
            this.cb_USBSettings.SelectedValuePath = "Key";
            this.cb_USBSettings.SelectedIndex = 0;
        }
        private void SetUSBModeSettings()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            dic.Add(0, "USB Printing");
            dic.Add(1, "Virtual COM");

            this.cb_USBModeSettings.ItemsSource = dic;
            this.cb_USBModeSettings.DisplayMemberPath = "Value";
            this.cb_USBModeSettings.SelectedValuePath = "Key";
            this.cb_USBModeSettings.SelectedIndex = 0;
        }
        private void SetLanguageSetting()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            // Language choices produce no command bytes in comboBox_SelectionChanged.
            dic.Add(0, "中文简体");
            dic.Add(1, "中文繁体");
            dic.Add(2, "英文");

            this.cb_LanguageSetting.ItemsSource = dic;
            this.cb_LanguageSetting.DisplayMemberPath = "Value";
            this.cb_LanguageSetting.SelectedValuePath = "Key";
            this.cb_LanguageSetting.SelectedIndex = 0;
        }
        private void SetCommandTypeSetting()
        {
            // No SelectedIndex is set, so this combo starts empty. Its first user choice removes
            // nothing and sends no command; later changes do.
            Dictionary<int, string> dic = new Dictionary<int, string>();

            dic.Add(0, "标签模式");
            dic.Add(1, "票据模式");

            this.cb_CommandType.ItemsSource = dic;
            this.cb_CommandType.DisplayMemberPath = "Value";
            this.cb_CommandType.SelectedValuePath = "Key";
        }

        /// <summary>
        /// 参数选择
        /// </summary>
        /// <param name="sender">当前控件</param>
        /// <param name="e">事件参数</param>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the routed event handled so the selection change does not bubble to handlers
            // in parent elements.
            e.Handled = true;
            //校验控件
            if (sender is ComboBox sendObj
                && e.RemovedItems.Count > 0)
            {
                // Stays null unless a branch builds bytes. The language branch and unmatched names
                // still raise the event with null.
                byte[] data = null;

                // Dispatch relies on the x:Name strings, so renaming a combo in XAML silently
                // drops its command.
                if (sendObj.Name.Equals("cb_BarcodeType"))
                {
                    // A barcode command needs both type and height, so a change to either combo
                    // reads the other one's current value.
                    int lineHeight = Convert.ToInt32(this.cb_BarcodeLineHeight.SelectedValue);
                    // The unboxing cast works because SelectedValue is the int dictionary Key.
                    int barcodeType = (int)sendObj.SelectedValue;

                    BarcodeHelper barcodeHelper = new BarcodeHelper();
                    //条码类型
                    data = barcodeHelper.GetBarcodeData(barcodeType, lineHeight);
                }
                else if (sendObj.Name.Equals("cb_BarcodeLineHeight"))
                {
                    //条码高度
                    int lineHeight = Convert.ToInt32(sendObj.SelectedValue);
                    int barcodeType = (int)this.cb_BarcodeType.SelectedValue;
                    BarcodeHelper barcodeHelper = new BarcodeHelper();
                    data = barcodeHelper.GetBarcodeData(barcodeType, lineHeight);
                }
                else if (sendObj.Name.Equals("cb_BaudRate"))
                {
                    int BaudRateNO = Convert.ToInt32(sendObj.SelectedValue);
                    data = GetBaudRate(BaudRateNO);
                }
                else if (sendObj.Name.Equals("cb_ReprintSettings"))
                {
                    // For this combo, SelectedValue is treated as a ComboBoxItem whose Content
                    // text decides on or off. Anything else gives null data.
                    var typeItem = (sendObj.SelectedValue as ComboBoxItem);
                    if (typeItem != null)
                    {
                        string type = typeItem.Content.ToString();
                        data = GetReprintSettings(type);
                    }
                }
                else if (sendObj.Name.Equals("cb_DefaultDensitySettings"))
                {
                    int density = Convert.ToInt32(sendObj.SelectedValue);
                    data = GetDefaultDensitySettings(density);
                }
                else if (sendObj.Name.Equals("cb_CuttingAlarm"))
                {
                    // Same ComboBoxItem pattern as the reprint setting; only the Content "OFF"
                    // disables the alarm.
                    var typeItem = (sendObj.SelectedValue as ComboBoxItem);
                    if (typeItem != null)
                    {
                        string type = typeItem.Content.ToString();
                        data = GetCuttingAlarm(type);
                    }
                }
                else if (sendObj.Name.Equals("cb_PrintWidthSettings"))
                {
                    int widthNO = Convert.ToInt32(sendObj.SelectedValue);
                    data = GetPrintWidthSettings(widthNO);
                }
                else if (sendObj.Name.Equals("cb_CloseCuttingPaperSetting"))
                {
                    int type = Convert.ToInt32(sendObj.SelectedValue);
                    data = GetCloseCuttingPaperSetting(type);
                }
                else if (sendObj.Name.Equals("cb_USBSettings"))
                {
                    int type = Convert.ToInt32(sendObj.SelectedValue);
                    data = GetUSBSettings(type);
                }
                else if (sendObj.Name.Equals("cb_USBModeSettings"))
                {
                    int type = Convert.ToInt32(sendObj.SelectedValue);
                    data = GetUSBModeSettings(type);
                }
                else if (sendObj.Name.Equals("cb_DefaultCodepageSettings"))
                {
                    int type = Convert.ToInt32(sendObj.SelectedValue);
                    data = GetDefaultCodepageSettings(type);
                }
                else if (sendObj.Name.Equals("cb_LanguageSetting"))
                {
                    
                }
                else if (sendObj.Name.Equals("cb_CommandType"))
                {
                    int type = Convert.ToInt32(sendObj.SelectedValue);
                    data = GetCommandTypeSettings(type);
                }
                // Raised for every change that passed the check above, tagged Default.
                TransfEventMoreSetting(data,FuncEnum.Default);

            }
        }

        /// <summary>
        /// Format is prefix 1F 1B 1F, function byte 09, then the key. Example: key 4 (115200) gives
        /// 1F 1B 1F 09 04.
        /// </summary>
        private byte[] GetBaudRate(int BaudRateNO)
        {
            // 1F 1B 1F 09 n
            byte[] data = { 0x1F, 0x1B, 0x1F, 0x09, (byte)BaudRateNO };

            return data;
        }
        /// <summary>
        /// Any text other than exactly "OFF" yields parameter 01 (on); "OFF" yields 00.
        /// </summary>
        private byte[] GetReprintSettings(string type)
        {
            // 1F 1B 1F 17 n
            byte[] data = { 0x1F, 0x1B, 0x1F, 0x17, 0x01 };

            if (type.Equals("OFF"))
            {
                data = new byte[] { 0x1F, 0x1B, 0x1F, 0x17, 0x00 };
            }

            return data;
        }
        /// <summary>
        /// Density key 8 gives 1F 1B 1F 07 08; keys 1 to 8 fit a byte without truncation.
        /// </summary>
        private byte[] GetDefaultDensitySettings(int density)
        {
            // 1F 1B 1F 07 n
            byte[] data = { 0x1F, 0x1B, 0x1F, 0x07, (byte)density };
            return data;
        }

        /// <summary>
        /// 获取切刀报警设置
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private byte[] GetCuttingAlarm(string type)
        {
            // 1F 1B 1F 0F 01
            byte[] data = { 0x1F, 0x1B, 0x1F, 0x0F, 0x01 };

            if (type.Equals("OFF"))
            {
                data = new byte[] { 0x1F, 0x1B, 0x1F, 0x0F, 0x00 };
            }

            return data;
        }
        /// <summary>
        /// Example: "72mm" has key 0, giving 1F 1B 1F 19 00; "48mm" gives parameter 03.
        /// </summary>
        private byte[] GetPrintWidthSettings(int widthNO)
        {
            // 1F 1B 1F 19 n
            byte[] data = { 0x1F, 0x1B, 0x1F, 0x19, (byte)widthNO };

            return data;
        }
        /// <summary>
        /// Two fixed bytes 01 02 precede the mode; "cut and feed" (key 2) gives 1F 1B 1F FC 01 02
        /// 02.
        /// </summary>
        private byte[] GetCloseCuttingPaperSetting(int type)
        {
            // 1F 1B 1F FC 01 02 n
            byte[] data = { 0x1F, 0x1B, 0x1F, 0xFC, 0x01, 0x02, (byte)type };

            return data;
        }
        /// <summary>
        /// Seven header and mode bytes plus a trailing 00; "Virtual COM" gives 1F 1B 1F B8 13 14 01
        /// 00.
        /// </summary>
        private byte[] GetUSBModeSettings(int type)
        {
            // 1F 1B 1F B8 13 14 n 0x00
            byte[] data = { 0x1F, 0x1B, 0x1F, 0xB8, 0x13, 0x14, (byte)type, 0x00 };

            return data;
        }
        /// <summary>
        /// Fixed USB (key 1) gives 1F 1B 1F FB 01 02 01.
        /// </summary>
        private byte[] GetUSBSettings(int type)
        {
            // 1F 1B 1F FB 01 02 n
            byte[] data = { 0x1F, 0x1B, 0x1F, 0xFB, 0x01, 0x02, (byte)type };

            return data;
        }
        /// <summary>
        /// The codepage key is cast to byte, so a key above 255 would keep only its low 8 bits.
        /// Fixed bytes 0A 00 follow the parameter.
        /// </summary>
        private byte[] GetDefaultCodepageSettings(int type)
        {
            // 1F 1B 1F FF n 0A 00
            byte[] data = { 0x1F, 0x1B, 0x1F, 0xFF, (byte)type, 0x0A, 0x00 };

            return data;
        }
        /// <summary>
        /// Key 0 (label mode) gives 1F 1B 1F FC and key 1 (receipt mode) gives 1F 1B 1F FE. Any
        /// other value returns null.
        /// </summary>
        private byte[] GetCommandTypeSettings(int type)
        {
            byte[] data = null;
            if (type == 0)
            {
                data = new byte[] { 0x1F, 0x1B, 0x1F, 0xFC };
            }
            else if (type == 1)
            {
                data = new byte[] { 0x1F, 0x1B, 0x1F, 0xFE };
            }
            return data;
        }

        /// <summary>
        /// A cancelled dialog yields a null path, ReadFileData then returns null, and nothing is
        /// sent.
        /// </summary>
        private void btn_SendFile_Click(object sender, RoutedEventArgs e)
        {
            string filepath = SelectFileWpf();
            byte[] data = ReadFileData(filepath);
            if (data != null)
            {
                TransfEventMoreSetting(data, FuncEnum.Default);
            }
            
        }
        private string SelectFileWpf()
        {
            // Only .bin and .txt files are offered, matching the two branches in ReadFileData.
            var openFileDialog = new OpenFileDialog() { Filter = "Bin Files |*.bin|TXT Files |*.txt" };

            if (openFileDialog.ShowDialog() == true)
            {
                return openFileDialog.FileName;
            }
            else
            {
                return null;
            }
        }
        private byte[] ReadFileData(string filepath)
        {
            byte[] data = null;
            // File.Exists returns false for a null path, so a cancelled selection falls through to
            // null.
            if (File.Exists(filepath))
            {
                string extension = Path.GetExtension(filepath);
                // The extension comparison is case-sensitive, so ".BIN" or ".TXT" match neither
                // branch and return null.
                if (extension.Equals(".bin"))
                {
                    try
                    {
                        // buffer字节缓冲区
                        FileStream rStream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.None);
                        // The array is sized from the stream length, then filled one ReadByte call
                        // per byte. FileShare.None makes the open fail if the file is in use,
                        // which lands in the catch.
                        data = new byte[rStream.Length];
                        //读取数据并转换为byte[]
                        for (long i = 0; i < rStream.Length; i++)
                        {
                            data[i] = (byte)rStream.ReadByte();
                        }
                        rStream.Close();
                    }
                    catch (Exception ex)
                    {
                        // On failure the user gets a warning and null is returned, so
                        // btn_SendFile_Click sends nothing.
                        data = null;
                        HandyControl.Controls.MessageBox.Show("读取文件失败：" + ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else if(extension.Equals(".txt"))
                {
                    // Text is sent as bytes in one of two ways: text that already passes as hex is
                    // used directly, otherwise each character is encoded.
                    var text = FileHelper.ReadTxt(filepath);
                    string hexText = "";

                    if (FileHelper.IsHexString(text))
                    {
                        // Only CRLF pairs are stripped before the hex text is converted.
                        text = text.Replace("\r\n", "");
                        hexText = text;
                    }
                    else 
                    {
                        // Characters in the CJK range U+4E00 to U+9FA5, or accepted by
                        // CheckZH_CNHelper, are encoded as GB2312 hex; all others are encoded as
                        // ASCII hex.
                        for (int i = 0; i < text.Length; i++)
                        {
                            Regex regex = new Regex("^[一-龥]$");
                            string character = text[i].ToString();
                            if (regex.IsMatch(character) || CheckZH_CNHelper.IsHanZi(character))
                            {
                                hexText += String2HexHelper.StringToHexString(character, Encoding.GetEncoding("GB2312"));
                            }
                            else
                            {
                                hexText += String2HexHelper.StringToHexString(character, Encoding.ASCII);
                            }
                        }
                    }
                    // Converts the accumulated hex text into the final bytes.
                    data = String2HexHelper.strToToHexByte(hexText);
                }
            }

            return data;
        }

        private void btn_ReadCommandType_Click(object sender, RoutedEventArgs e)
        {
            // A manual query is tagged Default, while the load-time query is tagged AutoSelect.
            ReadCommandType(FuncEnum.Default);
        }

        /// <summary>
        /// Sends the 4-byte query 1F 1B 1F FF, with no parameter. The task runs on a thread-pool
        /// thread, so subscribers receive this event off the UI thread and must marshal before
        /// touching UI elements.
        /// </summary>
        private void ReadCommandType(FuncEnum funcEnum)
        {
            Task task = new Task(() =>
            {
                byte[] data = { 0x1F, 0x1B, 0x1F, 0xFF };
                TransfEventMoreSetting(data, funcEnum);
            });
            task.Start();
            
        }

        private void btn_Upgrade_Click(object sender, RoutedEventArgs e)
        {
            uc_ProgramUpgrade = new Uc_ProgramUpgrade();
            // The upgrade control's event carries only bytes; the Upgrade tag is added in the
            // forwarding handler.
            uc_ProgramUpgrade.TransfEventProgramUpgrade += Uc_ProgramUpgrade_TransfEventProgramUpgrade;

            window = new PopupWindow()
            {
                PopupElement = uc_ProgramUpgrade,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                AllowsTransparency = true,
                WindowStyle = WindowStyle.None,
                MinWidth = 700,
                MinHeight = 380,
                Title = "Program Upgrade",
                ShowCancel = true,
                OverridesDefaultStyle = true,
                AllowDrop = true

            };
            window.ShowDialog();
        }

        private void Uc_ProgramUpgrade_TransfEventProgramUpgrade(byte[] command)
        {
            // Tags upgrade traffic Upgrade so CommandReceivers can route the printer's replies
            // back to the upgrade control.
            TransfEventMoreSetting(command, FuncEnum.Upgrade);
        }
        /// <summary>
        /// Called by the host with a reply and the tag it was sent under. Replies are routed to the
        /// matching stored sub-control; the null checks skip delivery when that popup was never
        /// opened. Default and AutoSelect tags are ignored here.
        /// </summary>
        public void CommandReceivers(object obj, FuncEnum funcEnum)
        {
            if (funcEnum.Equals(FuncEnum.Upgrade))
            {
                if (uc_ProgramUpgrade != null)
                {
                    uc_ProgramUpgrade.CommandReceivers(obj, funcEnum);
                }
            }
            else if (funcEnum.Equals(FuncEnum.SelectBluetoothName))
            {
                if (uc_BluetoothSetting != null)
                {
                    uc_BluetoothSetting.CommandReceivers(obj, funcEnum);
                }
            }
            else if(funcEnum.Equals(FuncEnum.SelectDPI))
            {
                if(uc_LogoDownLoad != null)
                {
                    uc_LogoDownLoad.CommandReceivers(obj, funcEnum);
                }
            }
        }
    }
}

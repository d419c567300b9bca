/*
 * Acts as a send/receive console: the user types data into tabbed text boxes as hex or text, and
 * Send turns the selected tab into bytes and raises TransfEventSendReceivesData. Incoming bytes
 * are added to txt_receive by ShowReceivesData in hex or text form, depending on the receive radio
 * buttons. Switching a radio button rewrites existing box contents between hex and text. In hex
 * mode, TextChanged rejects any edit that would add a non-hex character. Tab contents can be saved
 * to userLog.xml in the application folder with GetUserRecords followed by WriteXml. They are
 * loaded back at construction through ReadXml and FillUserRecords, which also restore the send
 * mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Microsoft.Win32;
using Tool;
using System.Threading.Tasks;
using System.Text;

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_SendReceivesData.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_SendReceivesData : UserControl
    {
        /// <summary>
        /// xml存储路径
        /// </summary>
        private static string xmlFile = AppDomain.CurrentDomain.BaseDirectory + @"userLog.xml";
        /// <summary>
        /// 验证16进制数据
        /// </summary>
        public const string PATTERN = @"([^A-Fa-f0-9]|\s+?)+";
        public Uc_SendReceivesData()
        {
            InitializeComponent();
            try
            {
                Task task = new Task(() =>
                {
                    // ReadXML moves all its work onto the UI thread through the Dispatcher, so
                    // this task only starts the load and then waits for it.
                    ReadXML();
                });
                task.Start();
            }
            catch (Exception)
            {
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        private void ReadXML()
        {
            this.Dispatcher.Invoke(() =>
            {
                // If there is no saved file, the tabs keep whatever text the XAML gives them.
                if (File.Exists(xmlFile))
                {
                    List<string> userRecords = ReadXml();
                    FillUserRecords(userRecords);
                }
            });
        }

        #region 订阅发布事件
        public delegate void DelegateSendReceivesData(byte[] data);
        public event DelegateSendReceivesData TransfEventSendReceivesData;

        /// <summary>
        /// Can be called from any thread; the Dispatcher.Invoke call does the formatting and
        /// appending on the UI thread.
        /// </summary>
        public void ShowReceivesData(byte[] data)
        {
            string str = "";
            this.Dispatcher.Invoke(() => 
            {
                if (rb_receiveHex.IsChecked.Value)
                {
                    // BitConverter gives "0A-1B". Swapping the dashes produces the space-separated
                    // form that the hex conversion elsewhere reads; the trailing space keeps the
                    // next chunk apart.
                    str = BitConverter.ToString(data);
                    str = str.Replace('-', ' ') + " ";
                }
                else if (rb_receiveText.IsChecked.Value)
                {
                    // If neither receive option is checked, str stays empty and nothing is added.
                    str = Encoding.Default.GetString(data);
                }
                txt_receive.Text += str;
                txt_receive.ScrollToEnd();//设置滚动条的位置为尾部  
            });
        }
        #endregion

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_SendData_Click(object sender, RoutedEventArgs e)
        {
            byte[] buffer = null;

            // Only the selected tab is sent; other tabs are ignored.
            TabItem selectItem = tab_text.SelectedItem as TabItem;
            if (selectItem != null)
            {
                TextBox textBox = selectItem.Content as TextBox;
                if (textBox != null)
                {
                    string hexStr = "";
                    string str = textBox.Text;
                    if (rb_sendHex.IsChecked.Value)
                    {
                        // In hex mode only line breaks are removed; spaces are passed to
                        // strToToHexByte as typed.
                        str = str.Replace("\r\n", "");
                        hexStr = str;
                    }
                    else if (rb_sendText.IsChecked.Value)
                    {
                        for (int i = 0; i < str.Length; i++)
                        {
                            // In text mode each character is encoded on its own: characters in the
                            // CJK range U+4E00–U+9FA5 use GB2312, and every other character uses
                            // ASCII.
                            Regex re = new Regex("^[\u4e00-\u9fa5]$");
                            if (re.IsMatch(str[i].ToString()))
                            {
                                hexStr += String2HexHelper.StringToHexString(str[i].ToString(), Encoding.GetEncoding("GB2312"));
                            }
                            else
                            {
                                hexStr += String2HexHelper.StringToHexString(str[i].ToString(), Encoding.ASCII);
                            }
                        }
                    }
                    // The whole tab becomes one byte array, sent as a single message.
                    buffer = String2HexHelper.strToToHexByte(hexStr);
                    TransfEventSendReceivesData(buffer);
                }
            }   
        }
        private void btn_SendFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "打开发送文件";
            openFileDialog.Filter = "All File(*.*)|*.*";
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    string filePath = openFileDialog.FileName;
                    // The file is read as a whole; a null result sends nothing, and read errors
                    // are shown in a message box.
                    byte[] buffer = FileHelper.FileToByteArr(filePath);
                    if (buffer != null)
                    {
                        TransfEventSendReceivesData(buffer);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

            }
        }
        /// <summary>
        /// 切换为文本模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rb_sendText_Checked(object sender, RoutedEventArgs e)
        {
            // For every tab box that has content, strips line breaks and decodes the hex text with
            // Encoding.Default, replacing the box contents with plain text.
            if (tab_text != null)
            {
                foreach (var item in tab_text.Items)
                {
                    TabItem tabItem = item as TabItem;
                    if (tabItem != null)
                    {
                        TextBox textBox = tabItem.Content as TextBox;
                        if (textBox != null)
                        {
                            string str = textBox.Text;
                            if (!string.IsNullOrWhiteSpace(textBox.Text))
                            {
                                if (str.Contains("\r\n"))
                                {
                                    str = str.Replace("\r\n", "");
                                }
                                textBox.Text = String2HexHelper.HexStringToString(str, Encoding.Default);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 单选模式切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Chooses the conversion by the sender's Name, so renaming a radio button in the XAML
            // breaks the matching branch.
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (rb.Name.Equals("rb_sendText") || rb.Name.Equals("rb_sendHex"))
                {
                    if (tab_text != null)
                    {
                        foreach (var item in tab_text.Items)
                        {
                            TabItem tabItem = item as TabItem;
                            if (tabItem != null)
                            {
                                TextBox textBox = tabItem.Content as TextBox;
                                if (textBox != null)
                                {
                                    string str = textBox.Text;
                                    // Text mode: hex in each tab is decoded with Encoding.Default
                                    // after line breaks are removed.
                                    if (rb.Name.Equals("rb_sendText"))
                                    {
                                        if (!string.IsNullOrWhiteSpace(textBox.Text))
                                        {
                                            if (str.Contains("\r\n"))
                                            {
                                                str = str.Replace("\r\n", "");
                                            }
                                            textBox.Text = String2HexHelper.HexStringToString(str, Encoding.Default);
                                        }
                                    }
                                    else if (rb.Name.Equals("rb_sendHex"))
                                    {
                                        // Hex mode: each character becomes its own hex group,
                                        // followed by a space.
                                        string hexStr = "";
                                        if (!string.IsNullOrWhiteSpace(textBox.Text))
                                        {
                                            for (int i = 0; i < str.Length; i++)
                                            {
                                                Regex re = new Regex("^[\u4e00-\u9fa5]{0,}$");
                                                // A character goes to GB2312 either when it is in
                                                // the CJK range or when IsHanZi reports a two-byte
                                                // Encoding.Default form; all other characters use
                                                // ASCII.
                                                if (re.IsMatch(str[i].ToString()) || IsHanZi(str[i].ToString()))
                                                {
                                                    hexStr += String2HexHelper.StringToHexString(str[i].ToString(), Encoding.GetEncoding("GB2312")) + " ";
                                                }
                                                else
                                                {
                                                    hexStr += String2HexHelper.StringToHexString(str[i].ToString(), Encoding.ASCII) + " ";
                                                }
                                            }
                                            if (hexStr.Contains("\r\n"))
                                            {
                                                hexStr = hexStr.Replace("\r\n", "");
                                            }
                                            textBox.Text = hexStr;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (rb.Name.Equals("rb_receiveText"))
                {
                    if (txt_receive != null)
                    {
                        // Line breaks are removed first so that they do not reach the hex decoder.
                        string str = txt_receive.Text;
                        if (!string.IsNullOrWhiteSpace(txt_receive.Text))
                        {
                            if (str.Contains("\r\n"))
                            {
                                str = str.Replace("\r\n", "");
                            }
                            // Received hex is decoded with Encoding.Default, as the send boxes and
                            // the text view of received data are.
                            txt_receive.Text = String2HexHelper.HexStringToString(str, Encoding.Default);
                        }
                    }
                }
                else if (rb.Name.Equals("rb_receiveHex"))
                {
                    if (txt_receive != null)
                    {
                        string str = txt_receive.Text;
                        string hexStr = "";
                        if (!string.IsNullOrWhiteSpace(txt_receive.Text))
                        {
                            // This branch only checks the CJK range, without the IsHanZi check the
                            // send boxes use.
                            for (int i = 0; i < str.Length; i++)
                            {
                                Regex re = new Regex("^[\u4e00-\u9fa5]$");
                                if (re.IsMatch(str[i].ToString()))
                                {
                                    hexStr += String2HexHelper.StringToHexString(str[i].ToString(), Encoding.GetEncoding("GB2312")) + " ";
                                }
                                else
                                {
                                    hexStr += String2HexHelper.StringToHexString(str[i].ToString(), Encoding.ASCII) + " ";
                                }
                            }
                            txt_receive.Text = hexStr;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true exactly when Encoding.Default encodes the string to two bytes; one-byte and
        /// longer encodings both return false.
        /// </summary>
        private static bool IsHanZi(string ch)
        {
            byte[] ss = Encoding.Default.GetBytes(ch);
            if (ss.Length == 2)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 清除接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_ClearReceive_Click(object sender, RoutedEventArgs e)
        {
            txt_receive.Text = "";
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering runs only in hex send mode; text mode accepts any input.
            if (rb_sendHex.IsChecked.Value)
            {
                TextBox textBox = sender as TextBox;
                if (e.Changes.Count > 0)
                {
                    TextChange[] change = new TextChange[e.Changes.Count];
                    e.Changes.CopyTo(change, 0);

                    // Only the first change in the event is checked, using its offset and added
                    // length.
                    int offset = change[0].Offset;
                    if (change[0].AddedLength > 0)
                    {
                        // The whole box is checked after the edit, with spaces and line breaks
                        // removed, so typing "G" after "0A" fails and the inserted text is
                        // removed.
                        string hex = textBox.Text.Replace(" ", "");
                        hex = hex.Replace("\r\n", "");
                        if (IsIllegalHexadecimal(hex))
                        {
                            textBox.Text = textBox.Text.Remove(offset, change[0].AddedLength);
                            textBox.Select(offset, 0);
                            // This overrides the Select call above, so the caret ends up at the
                            // end of the text, not at the edit point.
                            textBox.SelectionStart = textBox.Text.Length;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// hex验证
        /// </summary>
        /// <returns></returns>
        public bool IsIllegalHexadecimal(string hex)
        {
            return Regex.IsMatch(hex, PATTERN);
        }
        #region xml存储

        /// <summary>
        /// 获取发送框内容
        /// </summary>
        /// <returns></returns>
        internal List<string> GetUserRecords()
        {
            // Returns one string per tab in tab order; items that are not TabItems holding a
            // TextBox are skipped.
            List<string> userRecordsList = new List<string>();
            if (tab_text != null)
            {
                foreach (var item in tab_text.Items)
                {
                    TabItem tabItem = item as TabItem;
                    if (tabItem != null)
                    {
                        TextBox textBox = tabItem.Content as TextBox;
                        if (textBox != null)
                        {
                            userRecordsList.Add(textBox.Text);
                        }
                    }
                }
            }
            return userRecordsList;
        }
        /// <summary>
        /// 写xml
        /// </summary>
        /// <param name="userRecordsList"></param>
        internal void WriteXml(List<string> userRecordsList)
        {
            // Writes one Records element per string, with Name set to its index and Type set to
            // the current send mode. The helper calls run in order: root, children, declaration,
            // then save.
            XmlElement xmlRoot = XmlWriterHelper.CreateRootElement("SendRecords");
            
            // Every record gets the same Type: "text" if text mode is checked, otherwise "hex".
            string sendType = rb_sendText.IsChecked.Value ? "text" : "hex";
            for (int i = 0; i < userRecordsList.Count; i++)
            {
                var xmlNode = XmlWriterHelper.CreateElement("Records", userRecordsList[i]);
                XmlWriterHelper.AppendAttributeToElement(xmlNode, "Name", i.ToString());
                XmlWriterHelper.AppendAttributeToElement(xmlNode, "Type", sendType);
                XmlWriterHelper.AppendChild(xmlRoot, xmlNode);
            }

            XmlWriterHelper.CreateXmlDeclaration("1.0", "UTF-8", null);

            XmlWriterHelper.SavaXml(xmlFile);
        }
        /// <summary>
        /// 读xml
        /// </summary>
        /// <returns></returns>
        List<string> ReadXml()
        {
            // The send mode comes from the first record's Type attribute alone: "text" selects
            // text mode, and any other non-blank value selects hex.
            XmlReaderHelper.LoadXml(xmlFile);
            XmlElement xmlRoot = XmlReaderHelper.GetXmlDocumentRoot();
            XmlNode xmlNode = XmlReaderHelper.ExchangeNodeElement(xmlRoot);

            XmlNodeList xmlNodeChild = xmlNode.ChildNodes;
            XmlElement firstNode = (XmlElement)xmlNodeChild[0];
            string sendType = firstNode.GetAttribute("Type");
            if (!string.IsNullOrWhiteSpace(sendType))
            {
                if (sendType.Equals("text"))
                {
                    rb_sendText.IsChecked = true;
                }
                else
                {
                    rb_sendHex.IsChecked = true;
                }
            }

            List<string> userRecordsList = new List<string>();
            // Collects the inner text of each child element in document order; each child is cast
            // to XmlElement.
            foreach (XmlElement xl in xmlNodeChild)
            {
                userRecordsList.Add(xl.InnerText);
            }
            return userRecordsList;
        }

        /// <summary>
        /// 往发送框赋值
        /// </summary>
        /// <returns></returns>
        private void FillUserRecords(List<string> userRecordsList)
        {
            if (tab_text != null)
            {
                // Record i goes to tab i by position. Non-TabItem items still use up an index, so
                // records and tabs stay aligned by position, not by Name.
                for (int i = 0; i < tab_text.Items.Count; i++)
                {
                    if (tab_text.Items[i] is TabItem)
                    {
                        TabItem tabItem = tab_text.Items[i] as TabItem;
                        if (tabItem != null)
                        {
                            TextBox textBox = tabItem.Content as TextBox;
                            if (textBox != null)
                            {
                                textBox.Text = userRecordsList[i];
                            }
                        }
                    }
                }
            }
        }
        #endregion

    }
}

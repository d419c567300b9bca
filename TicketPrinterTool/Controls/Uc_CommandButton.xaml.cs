/*
 * A WPF user control whose buttons each build a printer command as a byte array and hand it off
 * through the TransfEventCommandButton event, leaving delivery to whichever subscriber owns the
 * connection. The sequences are fixed arrays, bytes parsed from a hex text file, output from
 * BarcodeHelper, or a QR block assembled with a computed length field. A subscriber must be
 * attached before any button is used, because the event is raised without a null check. The driver
 * test instead opens a popup whose control calls back into PrintDocument_PrintPage to draw a page
 * through the Windows driver.
 */
namespace TicketPrinterTool.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Printing;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.IO;
    using HandyControl.Controls;
    using System.Drawing;
    using System.Drawing.Printing;

    using MessageBox = System.Windows.MessageBox;

    /// <summary>
    /// Uc_CommandButton.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_CommandButton : UserControl
    {
        /// <summary>
        /// 打印对象
        /// </summary>
        PrintDocument printDocument;

        /// <summary>
        /// 打印机
        /// </summary>
        PrintQueue printQueue;

        /// <summary>
        /// 窗口特效
        /// </summary>
        HandyControl.Controls.PopupWindow window = null;

        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="command"></param>
        /// <param name="isReturnValue"></param>
        public delegate void DelegateCommandButton( byte[] command , bool isReturnValue = false );

        /// <summary>
        /// USB设备
        /// </summary>
        public event DelegateCommandButton TransfEventCommandButton;

        public Uc_CommandButton()
        {
            // Loads the control's XAML layout; the fields and event stay unset until used or
            // subscribed.
            this.InitializeComponent();
        }

        /// <summary>
        /// 打印文本文件示例页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_PrintSamplePage_Click( object sender , RoutedEventArgs e )
        {

            // The sample file is looked up beside the executable, so it must be deployed in a
            // Sample folder under the application base directory.
            string examplePath = AppDomain.CurrentDomain.BaseDirectory + "Sample\\SampleHexFile.txt";
            // If the file is missing or holds only whitespace, the click does nothing and shows no
            // message.
            if ( File.Exists(examplePath) )
            {
                string text = Tool.FileHelper.ReadTxt(examplePath);

                if ( !string.IsNullOrWhiteSpace(text) )
                {
                    // The file content is treated as hex text and converted to raw bytes before
                    // sending, so the file stores the command stream in readable hex form.
                    byte[] data = Tool.String2HexHelper.strToToHexByte(text);

                    this.TransfEventCommandButton(data);
                }
            }
        }

        /// <summary>
        /// 打印机自检页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_PrintSelfPage_Click( object sender , RoutedEventArgs e )
        {
            byte[] data = new byte[] {
                                0x1F, 0x1B, 0x1F, 0x13
                            };
            // Sent with isReturnValue left false, so the subscriber is not asked to wait for a
            // reply.
            this.TransfEventCommandButton(data);
        }

        /// <summary>
        /// 驱动测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_DriveTest_Click( object sender , RoutedEventArgs e )
        {
            // The popup's control raises TransfEventDriverTest with PrintDocument_PrintPage
            // attached, so drawing the test page happens in this class while the control decides
            // when to print.
            Controls.Uc_DriverTest dt = new Uc_DriverTest();
            dt.TransfEventDriverTest += PrintDocument_PrintPage;
            window = new HandyControl.Controls.PopupWindow
            {
                PopupElement = dt, //加载UC用户控件
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                AllowsTransparency = true, 
                WindowStyle = WindowStyle.None,
                MinWidth = 480,
                MinHeight = 300,
                Title = "Driver Test",
                ShowCancel = true,
                OverridesDefaultStyle = true,
            };
            // ShowDialog blocks until the popup closes; the window field then keeps a reference to
            // the most recent popup.
            window.ShowDialog();
        }

        /// <summary>
        /// 准备打印的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintDocument_PrintPage(object sender , PrintPageEventArgs e)
        {
            string text = "恭喜！";
            string text2 = "如果正确打印该信息，";
            string text3 = "则说明打印机的驱动已经正常安装！";
            string text4 = "驱动测试完成！";
            // The Graphics object belongs to the print pipeline and is not disposed here; only the
            // font and brush created in this method are released.
            Graphics g = e.Graphics;
            System.Drawing.Font canvasFont = new System.Drawing.Font("Arial", 10F);
            System.Drawing.Color canvasColor = System.Drawing.Color.Black;
            SolidBrush canvasBrush = new SolidBrush(canvasColor);
            // Lines are placed 20 units apart (y = 0, 20, 40, 60), enough for a 10-point font
            // without overlap.
            g.DrawString(text, canvasFont, canvasBrush, 0F, 0F);
            
            g.DrawString(text2, canvasFont, canvasBrush, 0F, 20F);
            g.DrawString(text3, canvasFont, canvasBrush, 0F, 40F);
            g.DrawString(text4, canvasFont, canvasBrush, 0F, 60F);
            canvasBrush.Dispose();
            canvasFont.Dispose();
        }

        /// <summary>
        /// 获取打印机的打印任务参数
        /// </summary>
        /// <returns></returns>
        private PrintTicket GetPrintTicketFromPrinter()
        {
            // Only the first queue from the local print server is used, not necessarily the
            // default printer; if there are no queues, null is returned.
            PrintQueue queue = null;
            LocalPrintServer localPrintServer = new LocalPrintServer();
            PrintQueueCollection localPrinterCollection = localPrintServer.GetPrintQueues();

            System.Collections.IEnumerator localPrinterEnumerator = localPrinterCollection.GetEnumerator();

            if ( localPrinterEnumerator.MoveNext() )
            {
                queue = (PrintQueue)localPrinterEnumerator.Current;
            }
            else
            {
                return null;
            }

            // Get the default PrintTicket for the current printer.
            PrintTicket pt = queue.DefaultPrintTicket;

            // Get the printer's print capabilities.
            PrintCapabilities capabilities = queue.GetPrintCapabilities();

            // Each setting is applied only when the printer's capabilities list it, so the ticket
            // never asks for collation, long-edge duplex or dual-left stapling the device cannot
            // do.
            if ( capabilities.CollationCapability.Contains(Collation.Collated) )
                pt.Collation = Collation.Collated;

            // If the printer supports duplexed printing, use two-sided, 
            // flipping on the long edge.
            if ( capabilities.DuplexingCapability.Contains(
                Duplexing.TwoSidedLongEdge) )
                pt.Duplexing = Duplexing.TwoSidedLongEdge;

            if ( capabilities.StaplingCapability.Contains(
                Stapling.StapleDualLeft) )
                pt.Stapling = Stapling.StapleDualLeft;

            // The returned ticket starts from the queue's default ticket, so any setting not
            // changed above keeps the printer's default.
            return pt;
        }

        /// <summary>
        /// 条形码测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_BarcodeTest_Click( object sender , RoutedEventArgs e )
        {
            // The barcode bytes come entirely from BarcodeHelper; this handler only forwards them.
            BarcodeHelper bh = new BarcodeHelper();
            byte[] data = bh.GetBarcodeData(73, 130);

            this.TransfEventCommandButton(data);
        }

        /// <summary>
        /// 二维码测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_QRcodeTest_Click( object sender , RoutedEventArgs e )
        {
            // The QR command is built from fixed blocks plus one length field filled at run time,
            // and the blocks are joined in the order part1 to part7.
            byte[] part1 = new byte[] {
                            0x1B, 0x40
                        };
            byte[] part2 = new byte[] {
                            0x1B, 0x61, 0x01
                        };
            byte[] part3 = new byte[] {
                            0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 0x05
                        };
            byte[] part4 = new byte[] {
                            0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 0x32
                        };
            byte[] part5 = new byte[] {
                            0x1D, 0x28, 0x6B, 0x00, 0x00, 0x31, 0x50, 0x30
                        };

            // The sample text is encoded as UTF-8, then turned to hex text and back to bytes, so
            // the payload is the UTF-8 bytes of the string.
            string ss = Tool.String2HexHelper.StringToHexString("示例商店测试内容" , Encoding.UTF8);
            byte[] msgContentByte = Tool.String2HexHelper.StrToHexByte(ss);

            // The length field covers the payload plus 3 more bytes and has to fit in two bytes,
            // so anything above 65535 is rejected with a message and nothing is sent.
            int msgLength = msgContentByte.Length + 3;
            if ( msgLength > 65535 )
            {
                HandyControl.Controls.MessageBox.Show("二维码内容长度超出支持范围！" , "提示" , MessageBoxButton.OK , MessageBoxImage.Asterisk);
                return;
            }
            // The length becomes four hex digits and is split into two bytes that are reversed so
            // the low byte comes first; e.g. 27 becomes "001b", giving part5[3] = 0x1B and
            // part5[4] = 0x00.
            string code = Convert.ToString(msgLength , 16).PadLeft(4 , '0');
            byte[] codes = Tool.String2HexHelper.StrToHexByte(code).Reverse().ToArray();
            part5[3] = codes[0];
            part5[4] = codes[1];

            byte[] part6 = new byte[] {
                            0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30
                        };
            // Six CR LF pairs follow the QR command, feeding blank lines after the printed code.
            byte[] part7 = new byte[] {
                            0x0D, 0x0A, 0x0D, 0x0A, 0x0D, 0x0A, 0x0D, 0x0A, 0x0D, 0x0A, 0x0D, 0x0A
                        };

            // The payload is placed right after part5, whose length field describes it, and before
            // part6.
            byte[] bytes = part1.Concat(part2).Concat(part3).Concat(part4).Concat(part5).Concat(msgContentByte).Concat(part6).Concat(part7).ToArray();

            this.TransfEventCommandButton(bytes);
        }

        /// <summary>
        /// 走纸测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_PaperCuttingTest_Click( object sender , RoutedEventArgs e )
        {
            // A single fixed sequence sent without expecting a reply.
            byte[] data = new byte[] {
                            0x1D, 0x56, 0x42, 0x00, 0x0A, 0x0A, 0x00
                        };
            this.TransfEventCommandButton(data);
        }

        /// <summary>
        /// 通讯测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_CommunicationTest_Click( object sender , RoutedEventArgs e )
        {
            byte[] data = new byte[] {
                            0x1F, 0x1B, 0x1F, 0x21
                        };

            // The only handler here that passes true for isReturnValue, so the subscriber is told
            // a reply from the printer is expected.
            this.TransfEventCommandButton(data , true);
        }

        /// <summary>
        /// 传感器检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_CheckSensors_Click( object sender , RoutedEventArgs e )
        {
        }

        /// <summary>
        /// 开钱箱
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_OpenCashBox_Click( object sender , RoutedEventArgs e )
        {
            //13-14 脚控制开钱箱：PRINT_CMD_Open_CASH[] = {PRINT_CMD_ESC,0x70,0x00,30,255,0};
            byte[] data = new byte[] { 0x1B , 0x70 ,0x00, 30 , 255 , 0 };

            // The existing comment lists the same six bytes; the handler sends them unchanged.
            this.TransfEventCommandButton(data);
        }

        /// <summary>
        /// 复位到出厂设置[干掉  1F 1B 1F 11 11 00 ]
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_ResetSetting_Click( object sender , RoutedEventArgs e )
        {
            // Sent immediately on click with no confirmation prompt, so one press resets the
            // device.
            byte[] data = new byte[] {
                            0x1F, 0x1B, 0x1F, 0x11, 0x11, 0x00
                        };
            this.TransfEventCommandButton(data);
        }
    }
}

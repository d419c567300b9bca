/*
 * Loads a BMP logo, turns it into printer byte messages and hands every message to the
 * TransfEventNVLogo subscriber, which does the actual sending. On load it asks for the printer's
 * DPI on a background task; the answer comes back through CommandReceivers and sets dpi, which
 * every later image conversion uses. A single download sends a 3-byte header and one converted
 * image together. The multi-image path opens a popup whose event returns a list of paths, then
 * sends one header with the file count and each image as its own message. The print and clear
 * buttons send fixed byte sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using Microsoft.Win32;
using Tool;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_LogoDownLoad.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_LogoDownLoad : UserControl
    {
        public Uc_LogoDownLoad()
        {
            InitializeComponent();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The reply arrives later through CommandReceivers; until then dpi keeps its default
            // of 203.
            ReadCommandType(FuncEnum.SelectDPI);
        }

        #region 订阅发布事件
        /// <summary>
        /// Every byte sequence this control builds leaves through this delegate; the FuncEnum tag
        /// lets the subscriber tell the DPI query (SelectDPI) apart from plain sends (Default).
        /// </summary>
        public delegate void DelegateNVLogo(byte[] command, FuncEnum funcEnum);
        public event DelegateNVLogo TransfEventNVLogo;

        private void ReadCommandType(FuncEnum funcEnum)
        {
            // Task.Start runs this on the default scheduler, so the subscriber is called from a
            // thread-pool thread for this query only; button handlers raise the event on the UI
            // thread.
            Task task = new Task(() =>
            {
                byte[] command = { 0x1f, 0x1B, 0x1F, 0x20 };
                TransfEventNVLogo(command, funcEnum);

            });
            task.Start();
        }
        public void CommandReceivers(object obj, FuncEnum funcEnum)
        {
            // Only a SelectDPI reply that is a boxed int changes dpi; any other tag, a null or
            // another type leaves the current value in place.
            if (funcEnum.Equals(FuncEnum.SelectDPI))
            {
                if (obj != null && obj is int)
                {
                    dpi = Convert.ToInt32(obj);
                }
            }
        }
        #endregion

        /// <summary>
        /// 打开本地文件
        /// </summary>
        private string filePath { get; set; }
        private HandyControl.Controls.PopupWindow window = null;
        Uc_MultNVlogoDown uc_MultNVlogoDown = null;
        /// <summary>
        /// Resolution in dots per inch that NVlogoTransf uses to round image sizes to whole
        /// millimetres.
        /// </summary>
        private int dpi = 203;
        /// <summary>
        /// 打开本地文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_OpenNV_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Bmp Files|*.bmp";
            if (openFileDialog.ShowDialog() == true)
            {
                // The path is stored before the load is tried, so it keeps the chosen file even
                // when the preview fails.
                filePath = openFileDialog.FileName;
                try
                {
                    // The GDI+ bitmap is only needed to build the preview and is disposed as soon
                    // as that is done.
                    using (Bitmap bitmap = new Bitmap(filePath))
                    {
                        img_NV.Source = BitmapSourceConvert.ToBitmapSource(bitmap);
                    }
                }
                catch (Exception)
                {
                    HandyControl.Controls.MessageBox.Show("加载位图失败。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_DownloadNV_Click(object sender, RoutedEventArgs e)
        {
            // filePath is only set after a bitmap has been picked, but the file is read again
            // here. If the file has since moved, 加载位图失败 is shown and nothing is sent.
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                // The third byte counts the images that follow; here it is always one, while the
                // multi-image path puts the number of existing files in the same position.
                byte[] bmpParam = { 0x1C, 0x71, 0x01 };
                byte[] arr_data;
                try
                {
                    arr_data = NVlogoTransf(filePath, dpi);
                }
                catch (Exception)
                {
                    HandyControl.Controls.MessageBox.Show("加载位图失败。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // The final message is the 3-byte header, the 4-byte size from NVlogoTransf, then
                // the image data.
                byte[] result = bmpParam.Concat(arr_data).ToArray();
                // 事件实现
                TransfEventNVLogo(result, FuncEnum.Default);
            }
            else
            {
                HandyControl.Controls.MessageBox.Show("请选择下载文件。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Rounds the image up to whole millimetres, pads the extra pixels with white, converts it
        /// with BitmapToNVHelper and replaces the first 4 bytes of that output with the millimetre
        /// width and height. File or GDI+ errors are not caught here; callers catch them.
        /// </summary>
        byte[] NVlogoTransf(string filePath, double dpi = 203)
        {
            Bitmap oldBitmap = new Bitmap(filePath);
            // Example at 203 dpi: a 300-pixel-wide image is 300 / 203 × 25.4 ≈ 37.54 mm, rounded
            // up to 38.
            int oldWidth = Convert.ToInt32(Math.Ceiling(oldBitmap.Width / dpi * 25.4)); // mm
            int oldHeight = Convert.ToInt32(Math.Ceiling(oldBitmap.Height / dpi * 25.4));// mm

            // Converting back: 38 / 25.4 × 203 ≈ 303.7, rounded up to 304 pixels, so the canvas is
            // never smaller than the source.
            int newWidth = Convert.ToInt32(Math.Ceiling(oldWidth / 25.4 * dpi));
            int newHeight = Convert.ToInt32(Math.Ceiling(oldHeight / 25.4 * dpi));

            Bitmap newBitmap = new Bitmap(newWidth, newHeight);

            using (Graphics newGraphics = Graphics.FromImage(newBitmap))
            {
                // The canvas is cleared to white and the source is drawn at the top-left, so the
                // rounding margin on the right and bottom stays white.
                newGraphics.Clear(System.Drawing.Color.White);
                System.Drawing.Point position = new System.Drawing.Point(0, 0);
                newGraphics.DrawImage(oldBitmap, position);
            }
            oldBitmap.Dispose();
            byte[] data = Tool.BitmapToNVHelper.transferToNv(newBitmap);
            newBitmap.Dispose();
            // 去除前 4 byte 须知长宽
            byte[] arr_data = data.Skip(4).Take(data.Length - 4).ToArray();
            // Width and height go out as 16-bit little-endian values, low byte first; 38 mm
            // becomes 0x26, 0x00.
            byte[] w_h = new byte[4];
            w_h[0] = (byte)(oldWidth);
            w_h[1] = (byte)(oldWidth >> 8);
            w_h[2] = (byte)(oldHeight);
            w_h[3] = (byte)(oldHeight >> 8);
            byte[] result = w_h.Concat(arr_data).ToArray();
            return result;
        }
        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_PrintNV_Click(object sender, RoutedEventArgs e)
        {
            // If no option is checked, the first value (0x30) is used; the four options map to
            // 0x30 through 0x33 in order.
            byte paramsPC = 0x30;
            if (rb_1.IsChecked.Value)
            {
                paramsPC = 0x30;
            }
            else if (rb_2.IsChecked.Value)
            {
                paramsPC = 0x31;
            }
            else if (rb_3.IsChecked.Value)
            {
                paramsPC = 0x32;
            }
            else if (rb_4.IsChecked.Value)
            {
                paramsPC = 0x33;
            }
            // The selected value goes at index 10 of this fixed sequence.
            byte[] bmpPrint = { 0x1B, 0x40, 0x1B, 0x61, 0x01, 0x1D, 0x54, 0x1C, 0x70, 0x01, paramsPC, 0x1B, 0x40, 0x00 };
            TransfEventNVLogo(bmpPrint, FuncEnum.Default);
            // Line feeds are sent as a second message, after the print sequence.
            byte[] nextLines = { 0x0A, 0x0A, 0x0A, 0x0A, 0x0A, 0x0A, 0x00 };
            TransfEventNVLogo(nextLines, FuncEnum.Default);
            if (check_CutPaper.IsChecked.Value)
            {
                // The cut sequence is only sent when the checkbox is ticked, after the line feeds.
                byte[] bytes = { 0x1d, 0x56, 0x01, 0x00, 0x0A, 0x0A, 0x00 };
                TransfEventNVLogo(bytes, FuncEnum.Default);
            }
        }
        /// <summary>
        /// 清除记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_ClearNV_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same 0x1C, 0x71 prefix as the downloads, followed by a fixed body instead
            // of image data.
            byte[] clearHeader = { 0x1C, 0x71, 0x01, 0x01, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            TransfEventNVLogo(clearHeader, FuncEnum.Default);
        }
        /// <summary>
        /// 下载多张
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_MultNVlogo_Click(object sender, RoutedEventArgs e)
        {
            // Each click builds a new control and popup and subscribes the handler on that new
            // instance only.
            uc_MultNVlogoDown = new Uc_MultNVlogoDown();
            uc_MultNVlogoDown.TransfEventMultNVlogoDown += Uc_MultNVlogoDown_TransfEventMultNVlogoDown;
            window = new HandyControl.Controls.PopupWindow
            {
                PopupElement = uc_MultNVlogoDown,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                AllowsTransparency = true,
                WindowStyle = WindowStyle.None,
                MinWidth = 400,
                MinHeight = 450,
                Title = "MuitNvlogo DownLoad",
                ShowCancel = true,
                OverridesDefaultStyle = true
            };
            // ShowDialog blocks here until the popup closes; the file list arrives through the
            // handler subscribed above.
            window.ShowDialog();
        }

        /// <summary>
        /// The count byte is the number of files that exist, so more than 255 files wraps around.
        /// Files that no longer exist are skipped and left out of that count.
        /// </summary>
        private void Uc_MultNVlogoDown_TransfEventMultNVlogoDown(List<string> filepaths)
        {
            if (filepaths != null && filepaths.Count > 0)
            {
                try
                {
                    byte[] bmpParam = { 0x1C, 0x71, (byte)filepaths.Count(File.Exists) };
                    // The header goes out as its own message before any image data, unlike the
                    // single download, which joins them.
                    TransfEventNVLogo(bmpParam, FuncEnum.Default);

                    foreach (var filepath in filepaths)
                    {
                        if (File.Exists(filepath))
                        {
                            // Each image's message holds only its 4-byte size and data, because
                            // the shared header was already sent.
                            byte[] arr_data = NVlogoTransf(filepath, dpi);
                            if (arr_data != null)
                            {
                                TransfEventNVLogo(arr_data, FuncEnum.Default);
                                Thread.Sleep(1000); // 每张NVlog延时1s
                            }
                        }
                    }
                    // An exception during the batch skips this confirmation and shows 下发失败 instead.
                    HandyControl.Controls.MessageBox.Show("下发完成。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    HandyControl.Controls.MessageBox.Show("下发失败：" + ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
    }
}

/*
 * Collects up to six BMP file paths, one per browse button and text box, and passes the non-blank
 * ones in a single list to the subscriber of TransfEventMultNVlogoDown. All the browse buttons
 * share one handler, which picks the target box from the clicked button's Name. The download
 * button gathers the trimmed paths in slot order and skips blank slots. If every slot is blank, it
 * shows a warning instead of raising the event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Tool;
using System.Net.NetworkInformation;
using HandyControl.Controls;

namespace TicketPrinterTool.Controls
{
    /// <summary>
    /// Uc_MultNVlogoDown.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_MultNVlogoDown : UserControl
    {
        public Uc_MultNVlogoDown()
        {
            InitializeComponent();
        }
        public delegate void DelegateMultNVlogoDown(List<string> filepaths);
        public event DelegateMultNVlogoDown TransfEventMultNVlogoDown;

        private void btn_SelectFile_Click(object sender, RoutedEventArgs e)
        {
            // The handler is shared by all six browse buttons. A sender that is not a Button is
            // ignored.
            Button btn = sender as Button;
            if (btn != null)
            {
                //通过OpenFileDialog对话框选择图片
                Microsoft.Win32.OpenFileDialog opd = new Microsoft.Win32.OpenFileDialog();
                opd.Filter = "Bmp Files|*.bmp";
                // ShowDialog returns a nullable bool, so a cancelled or closed dialog leaves the
                // boxes unchanged.
                if (opd.ShowDialog() == true)
                {
                    string filepath = opd.FileName;
                    // These names must match the button names in the XAML exactly. A button with
                    // any other name drops the chosen path.
                    if (btn.Name.Equals("btn_SelectFile1"))
                    {
                        txt_filepath1.Text = filepath;
                    }
                    else if (btn.Name.Equals("btn_SelectFile2"))
                    {
                        txt_filepath2.Text = filepath;
                    }
                    else if (btn.Name.Equals("btn_SelectFile3"))
                    {
                        txt_filepath3.Text = filepath;
                    }
                    else if (btn.Name.Equals("btn_SelectFile4"))
                    {
                        txt_filepath4.Text = filepath;
                    }
                    else if (btn.Name.Equals("btn_SelectFile5"))
                    {
                        txt_filepath5.Text = filepath;
                    }
                    else if (btn.Name.Equals("btn_SelectFile6"))
                    {
                        txt_filepath6.Text = filepath;
                    }
                }
            }
        }

        private void btn_DownLoad_Click(object sender, RoutedEventArgs e)
        {
            // Blank slots are skipped, so list positions do not follow slot numbers. For example,
            // paths only in slots 1 and 3 give a two-item list with slot 3's path at index 1.
            List<string> filepaths = new List<string>();
            // The trimmed text is both tested and stored, so paths are passed without surrounding
            // spaces. Hand-typed paths are not checked here for existence or a .bmp extension.
            if (!string.IsNullOrWhiteSpace(txt_filepath1.Text.Trim()))
            {
                filepaths.Add(txt_filepath1.Text.Trim());
            }
            if (!string.IsNullOrWhiteSpace(txt_filepath2.Text.Trim()))
            {
                filepaths.Add(txt_filepath2.Text.Trim());
            }
            if (!string.IsNullOrWhiteSpace(txt_filepath3.Text.Trim()))
            {
                filepaths.Add(txt_filepath3.Text.Trim());
            }
            if (!string.IsNullOrWhiteSpace(txt_filepath4.Text.Trim()))
            {
                filepaths.Add(txt_filepath4.Text.Trim());
            }
            if (!string.IsNullOrWhiteSpace(txt_filepath5.Text.Trim()))
            {
                filepaths.Add(txt_filepath5.Text.Trim());
            }
            if (!string.IsNullOrWhiteSpace(txt_filepath6.Text.Trim()))
            {
                filepaths.Add(txt_filepath6.Text.Trim());
            }
            if (filepaths.Count > 0)
            {
                // The event is raised only with a non-empty list, in slot order.
                TransfEventMultNVlogoDown.Invoke(filepaths);
            }
            else
            {
                // Shown when all six boxes are blank; it asks the user to pick the images to
                // download.
                HandyControl.Controls.MessageBox.Show("请选择要下载的图片", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.None);
            }
        }
    }
}

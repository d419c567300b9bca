// Stand-in for the HandyControl WPF library, which the package registry does not serve.
// It holds only the members this program calls, built on plain WPF controls and message boxes.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    /// <summary>
    /// hc:ComboBox，沿用WPF的ComboBox
    /// </summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }

    /// <summary>
    /// hc:TextBox，沿用WPF的TextBox
    /// </summary>
    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    /// <summary>
    /// 消息框，显示WPF的MessageBox
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return System.Windows.MessageBox.Show(messageBoxText, caption, button, icon, defaultResult);
        }
    }

    /// <summary>
    /// 警告提示，可由工作线程调用
    /// </summary>
    public static class Growl
    {
        public static void Warning(string message, string token)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                System.Windows.MessageBox.Show(message, "警告", MessageBoxButton.OK, MessageBoxImage.Warning);
            });
        }
    }

    /// <summary>
    /// 弹出窗口：PopupElement 为窗口内容。调用方设置的无边框、透明和无默认样式被强制还原，
    /// 所以窗口仍以带标题栏的普通对话框打开
    /// </summary>
    public class PopupWindow : Window
    {
        static PopupWindow()
        {
            AllowsTransparencyProperty.OverrideMetadata(typeof(PopupWindow), new FrameworkPropertyMetadata(false, null, (d, value) => false));
            WindowStyleProperty.OverrideMetadata(typeof(PopupWindow), new FrameworkPropertyMetadata(WindowStyle.SingleBorderWindow, null, (d, value) => WindowStyle.SingleBorderWindow));
            OverridesDefaultStyleProperty.OverrideMetadata(typeof(PopupWindow), new FrameworkPropertyMetadata(false, null, (d, value) => false));
        }

        public object PopupElement
        {
            get { return Content; }
            set { Content = value; }
        }

        public bool ShowCancel { get; set; }
    }
}

/*
 * Registers an attached Brush property named TitleBarColor. No metadata is given, so its default
 * value is null.
 */
using System.Windows;
using System.Windows.Media;

namespace TicketPrinterTool
{
    public class PopupWindowExtensions
    {
        /// <summary>
        /// 自定义windows标题属性
        /// </summary>
        public static readonly DependencyProperty TitleBarColorProperty = DependencyProperty.RegisterAttached(
            "TitleBarColor", typeof(Brush), typeof(PopupWindowExtensions));

        /// <summary>
        /// This Get/Set pair is named after the property, which lets XAML set
        /// PopupWindowExtensions.TitleBarColor on an element.
        /// </summary>
        public static Brush GetTitleBarColor(DependencyObject obj)
        {
            return (Brush)obj.GetValue(TitleBarColorProperty);
        }

        public static void SetTitleBarColor(DependencyObject obj, Brush value)
        {
            obj.SetValue(TitleBarColorProperty, value);
        }
    }
}

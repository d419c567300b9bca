using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace TicketPrinterTool
{
    /// <summary>
    /// Turns a GDI+ Bitmap into a WPF BitmapSource for display in WPF controls.
    /// </summary>
    public static class BitmapSourceConvert
    {
        /// <summary>
        /// Delete a GDI object
        /// </summary>
        /// <param name="o">The poninter to the GDI object to be deleted</param>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        
        /// <summary>
        /// Convert Bitmap to BitmapSource
        /// </summary>
        /// <param name="image">A Bitmap Image</param> 
        public static BitmapSource ToBitmapSource(Bitmap image)
        {
            // GetHbitmap allocates a new GDI bitmap handle on every call, and the caller has to
            // free it.
            IntPtr ptr = image.GetHbitmap();

            BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                ptr,
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            // The BitmapSource already holds its own pixels, so the handle is released here;
            // skipping this would leak one GDI object per conversion.
            DeleteObject(ptr);
            return bs;
        }
    }
}

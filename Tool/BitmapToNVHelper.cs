using System.Drawing;

namespace Tool
{
    /// <summary>
    /// 位图转 NV 图片数据（FS q）
    /// </summary>
    public class BitmapToNVHelper
    {
        /// <summary>
        /// 前4字节 xL xH yL yH 为宽高（8点为单位，向上取整），之后按列排列：每列从上到下，
        /// 每8个纵向点一个字节，高位在上，1 为黑点，补齐部分为白
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static byte[] transferToNv(Bitmap bitmap)
        {
            int x = (bitmap.Width + 7) / 8;
            int y = (bitmap.Height + 7) / 8;
            byte[] data = new byte[4 + x * 8 * y];
            data[0] = (byte)x;
            data[1] = (byte)(x >> 8);
            data[2] = (byte)y;
            data[3] = (byte)(y >> 8);
            int index = 4;
            for (int col = 0; col < x * 8; col++)
            {
                for (int row = 0; row < y * 8; row += 8)
                {
                    byte b = 0;
                    for (int bit = 0; bit < 8; bit++)
                    {
                        if (col < bitmap.Width && row + bit < bitmap.Height)
                        {
                            Color c = bitmap.GetPixel(col, row + bit);
                            if ((c.R * 299 + c.G * 587 + c.B * 114) / 1000 < 128)
                            {
                                b |= (byte)(0x80 >> bit);
                            }
                        }
                    }
                    data[index++] = b;
                }
            }
            return data;
        }
    }
}

using System.IO;
using System.Text;

namespace Tool
{
    /// <summary>
    /// 获取文件的编码格式
    /// </summary>
    public class EncodingType
    {
        /// <summary>
        /// 先看BOM（UTF-8、UTF-16 LE/BE），否则是合法UTF-8时为UTF-8，其余为系统默认编码
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns></returns>
        public static Encoding GetType(string filePath)
        {
            byte[] data = File.ReadAllBytes(filePath);
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
            {
                return Encoding.UTF8;
            }
            if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
            {
                return Encoding.Unicode;
            }
            if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
            {
                return Encoding.BigEndianUnicode;
            }
            try
            {
                new UTF8Encoding(false, true).GetString(data);
                return Encoding.UTF8;
            }
            catch (DecoderFallbackException)
            {
                return Encoding.Default;
            }
        }
    }
}

using System;
using System.Text;

namespace Tool
{
    public class PrintDataConfig
    {
        /// <summary>
        /// 获取实验样品数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static byte[] GetSampleData(string filePath)
        {
            // Same as FileHelper.GetSampleData: reads hex text across lines and returns null when
            // the file is missing or cannot be read.
            byte[] data = null;
            if (System.IO.File.Exists(filePath))
            {
                string buffer = "";
                try
                {
                    System.Text.Encoding encoding = EncodingType.GetType(filePath);
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(filePath, encoding))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            buffer += line + "\r\n";
                        }
                    }
                }
                catch (Exception e)
                {
                    // Let the user know what went wrong.
                    Console.WriteLine("The file could not be read:");
                    Console.WriteLine(e.Message);
                    return null;
                }

                string hexStr = buffer.Replace("\r\n", "");
                // A non-hex character gives null.
                data = String2HexHelper.strToToHexByte(hexStr);
            }
            return data;
        }
        /// <summary>
        /// 用文件流读取文件并返回字节码 可此法读取其他文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static byte[] GetSampleData_FileStream(string filePath)
        {
            // Returns the raw file bytes, or null when the file is missing or cannot be read.
            byte[] buff = null;
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    //1、将File文件转换为字节流
                    System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                    buff = new byte[fs.Length]; //创建一个大小为fs.Length大小的byte数组
                    for (int i = 0; i < fs.Length; i++)
                    {
                        buff[i] = (byte)fs.ReadByte(); //逐字节读入数组
                    }
                    // Skipped when an exception is thrown, so the handle is then left to the
                    // finalizer.
                    fs.Close();              //关闭流
                }
                catch (Exception e)
                {
                    Console.WriteLine("文件流读取异常：" + e.Message);
                }
            }

            return buff;
        }
    }
}

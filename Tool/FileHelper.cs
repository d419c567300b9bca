/*
 * Reads files into bytes or text, checks whether a file looks like text or begins with a fixed
 * two-byte header, checks hex strings, and writes bytes out as spaced hex. The hex-text readers
 * pick a text encoding through EncodingType.GetType, read line by line, and pass the hex digits
 * they collect to String2HexHelper.strToToHexByte. Most methods catch their own failures and
 * return null, an empty string or false instead, some after printing the exception message to the
 * console. The class has no fields, so its methods share no state and can be called in any order.
 */
using System;
using System.IO;
using System.Text;

namespace Tool
{
    public class FileHelper
    {
        /// <summary>
        /// 文件转换为字节数组流
        /// </summary>
        /// <param name="filePath">文件的绝对路径</param>
        /// <returns></returns>
        public static byte[] FileToByteArr(string filePath)
        {
            // Stays null if opening or reading throws, so a missing, locked or unreadable file
            // gives the caller null rather than an exception; FileShare.None makes the open fail
            // when the file is already open elsewhere, and the catch turns that into null too.
            byte[] buff = null;
            try
            {
                //1、将File文件转换为字节流
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
                // The array is sized from the stream length up front and then filled by one
                // ReadByte call per position.
                buff = new byte[fs.Length]; //创建一个大小为fs.Length大小的byte数组
                for (int i = 0; i < fs.Length; i++)
                {
                    buff[i] = (byte)fs.ReadByte(); //逐字节读入数组
                }
                fs.Close();
            }
            catch (Exception)
            {
            }
            return buff;
        }
        /// <summary>
        /// 获取文件的内容
        /// </summary>
        /// <param name="filePath">文件的路径</param>
        /// <returns></returns>
        internal string ReadFileData(string filePath)
        {
            // Collects the decoded chunks; for a zero-length file the loop never runs and this
            // empty string is returned.
            string strTemp = "";
            FileStream fs;
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (Exception)
            {
                // An open failure gives an empty string, the same result as an empty file.
                return "";
            }
            // ReadToEnd moves the stream position to the end; the loop below sets fs.Position from
            // nStart before every read, so the chunked read still starts at byte 0.
            StreamReader m_streamReader = new StreamReader(fs, Encoding.Default);
            string content = m_streamReader.ReadToEnd();

            long lLength = fs.Length;
            byte[] readData = new byte[1024];//每次仅读取1024字节
            int nLength = readData.Length;
            int nReadSize = 0;
            int nStart = 0;
            while (lLength > 0)
            {
                fs.Position = nStart;
                // For the final partial chunk a new array of exactly the remaining size is used,
                // so GetString decodes no bytes left over from the previous chunk; a 2500-byte
                // file is read as 1024, 1024 and 452 bytes.
                if (lLength < nLength)
                {
                    readData = new byte[lLength];
                    nReadSize = fs.Read(readData, 0, Convert.ToInt32(lLength));
                }
                else
                {
                    nReadSize = fs.Read(readData, 0, nLength);
                }
                // A read of zero bytes ends the loop even if lLength says more remains, for
                // example when the file got shorter after its length was taken.
                if (nReadSize == 0)
                {
                    break;
                }
                nStart += nReadSize;
                lLength -= nReadSize;
                // Decodes the whole array with the system default encoding: the full 1024 bytes,
                // or the exact-size tail array.
                string chunk = System.Text.Encoding.Default.GetString(readData);
                chunk = chunk.Replace("\0", " ");
                strTemp += chunk;
            }
            fs.Close();
            return strTemp;
        }
        /// <summary>
        /// 获取实验样品数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static byte[] GetSampleData(string filePath)
        {
            // The file is expected to hold hex text, possibly spread over several lines; the
            // result is null when the file does not exist or cannot be read.
            byte[] arrTest = null;
            if (System.IO.File.Exists(filePath))
            {
                string buffer = "";
                try
                {
                    System.Text.Encoding encoding = EncodingType.GetType(filePath);
                    using (StreamReader sr = new StreamReader(filePath, encoding))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // CRLF is added after each line so the Replace below has a single
                            // separator to remove.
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

                // Joins hex digits spread over lines: lines "A5 01" and "5A" become "A5 015A",
                // which strToToHexByte strips of spaces and turns into the bytes A5 01 5A.
                string hexStr = buffer.Replace("\r\n", "");
                // A non-hex character gives null.
                arrTest = String2HexHelper.strToToHexByte(hexStr);
            }
            return arrTest;
        }
        /// <summary>
        /// 检验文件是否为文本文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool IsTextFile(string filePath)
        {
            // Any open or read error counts as not text.
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        long length = fs.Length;
                        int splitLength = Convert.ToInt32(length / 2);
                        bool isNotText = false;
                        // Two passes, but only the first reads and the second only returns the
                        // first pass's verdict. In effect the result depends on at most the first
                        // five bytes: an empty file or a control character among them gives false,
                        // anything else gives true.
                        for (int i = 0; i < 2; i++)
                        {
                            // isNotText is set when a non-text byte is found.
                            if (isNotText)
                            {
                                return false;
                            }
                            byte[] data = new byte[5];//存储5字节 差不多了
                            int bytesRead = 0;
                            if (i == 0)
                            {
                                bytesRead = fs.Read(data, 0, data.Length);
                            }
                            else
                            {
                            }
                            // Zero bytes on the first pass means an empty file, which the second
                            // pass turns into false; on the second pass bytesRead is always zero,
                            // but the flag is set after the last check and so never changes the
                            // result.
                            if (bytesRead == 0)
                            {
                                isNotText = true;
                            }
                            string content = Encoding.UTF8.GetString(data, 0, bytesRead);
                            foreach (char c in content)
                            {
                                // Characters below 32 other than whitespace, such as NUL or 0x01,
                                // mark the file as not text, while tab, CR and LF pass. An
                                // incomplete UTF-8 sequence cut off at byte five decodes to the
                                // replacement character, which is not below 32 and so passes.
                                if (c < 32 && !Char.IsWhiteSpace(c) && c != '\r' && c != '\n')//不是正常字符
                                {
                                    isNotText = true;
                                }
                            }
                        }

                        // Reached after the second pass, whatever that pass set.
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 读取TXT的内容
        /// </summary>
        public static byte[] ReadTxtFile(string filePullPath)
        {
            // If reading fails, the lines read before the failure stay here, possibly none, and
            // are still converted below.
            string buffer = "";
            try
            {
                Encoding encoding = EncodingType.GetType(filePullPath);
                using (StreamReader sr = new StreamReader(filePullPath, encoding))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        buffer += line + "\r\n";//保留换行
                    }
                }
                Console.WriteLine(buffer);
            }
            catch (Exception e)
            {
                // Let the user know what went wrong.
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);
            }
            string tmp = "";
            // Stops one short of the end and leaves out the last character, which after a
            // successful read is the LF added to the last line; so the text "AB" ends up as 41 42
            // 0D.
            for (int i = 0; i < buffer.Length - 1; i++)
            {
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("^[一-龥]$");//一  龥
                // A character in the regex's Han range, or one CheckZH_CNHelper.IsHanZi accepts,
                // is encoded as GB2312, usually as two bytes. Every other character goes through
                // ASCII, which turns non-ASCII characters into '?' (0x3F).
                if (re.IsMatch(buffer[i].ToString()) || CheckZH_CNHelper.IsHanZi(buffer[i].ToString()))
                {
                    tmp += Tool.String2HexHelper.StringToHexString(buffer[i].ToString(), Encoding.GetEncoding("GB2312"));
                }
                else
                {
                    tmp += Tool.String2HexHelper.StringToHexString(buffer[i].ToString(), Encoding.ASCII);
                }
            }
            // The spaced hex text built above, such as "41 42 0D ", goes back to bytes; an empty
            // buffer gives an empty array.
            byte[] arr = String2HexHelper.strToToHexByte(tmp);
            return arr;
        }

        /// <summary>
        /// True only when the first two bytes of the file equal those in head. There is no try
        /// block here, so a missing or locked file throws to the caller.
        /// </summary>
        public static bool IsFileStream(string filePath)
        {

            byte[] head = new byte[] { 0xE8, 0x03 };//"0XE8","0X03" 

            using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                //将文件按二进制方式读入byte数组 
                byte[] tmpBuf = new byte[head.Length];
                // A file shorter than two bytes leaves zeros in the unread slots, so it fails the
                // comparison and gives false.
                fs.Read(tmpBuf, 0, tmpBuf.Length);
                //找到不同就返回 
                for (int i = 0; i < head.Length; i++)
                {
                    if (tmpBuf[i] != head[i])
                        return false;
                }
            }

            return true;

        }
        /// <summary>
        /// 用StreamWriter进行文件写入 
        /// </summary>
        /// <param name="resArr"></param>
        public void StreamWriterFile(byte[] resArr)
        {
            // CreateText overwrites any existing file of this name in the application base
            // directory.
            string sFile = AppDomain.CurrentDomain.BaseDirectory + "test111.txt";
            FileInfo thisFile = new FileInfo(sFile);
            StreamWriter fileWriter = thisFile.CreateText();

            foreach (byte p in resArr)
            {
                string buffer = p.ToString("X");
                // The X format gives one digit below 0x10, so 0x0A becomes "A" and is padded to
                // "0A".
                if (buffer.Length < 2)//小于2补0
                {
                    buffer = "0" + buffer;
                }
                // Each byte is followed by a space, so A5 01 5A is written as "A5 01 5A " with a
                // trailing space.
                fileWriter.Write(buffer + " ");
            }
            // Close flushes the writer, so the text reaches the file.
            fileWriter.Close();
        }
        /// <summary>
        /// 读取txt文件内容
        /// </summary>
        /// <param name="filePath"></param>
        public static string ReadTxt(string filePath)
        {
            string returnTxt = "";
            // A missing or unreadable file gives an empty string.
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    System.Text.Encoding encoding = EncodingType.GetType(filePath);
                    using (StreamReader sr = new StreamReader(filePath, encoding))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Lines are joined with no separator, so line breaks are dropped from
                            // the result.
                            returnTxt += line;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Let the user know what went wrong.
                    Console.WriteLine("The file could not be read:");
                    Console.WriteLine(e.Message);
                }
            }
            return returnTxt;
        }


        /// <summary>
        /// 判断是否是16进制字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsHexString(string value)
        {
            // Spaces are removed unless the string is null, empty or whitespace-only, so a string
            // of only spaces keeps them and then fails on odd length or on the space character.
            if (!string.IsNullOrWhiteSpace(value))
            {
                value = value.Replace(" ", "");//去掉空格
            }
            // Each byte needs two digits: "A5 1" becomes "A51", which has odd length and gives
            // false.
            if (string.IsNullOrEmpty(value) || (value.Length) % 2 != 0) return false;//立即判断空串的情况
            foreach (var item in value)
            {
                if ((item < '0' || item > '9') && (item < 'A' || item > 'F') && (item < 'a' || item > 'f'))
                {
                    return false;
                }
            }
            return true;
        }
    }
}

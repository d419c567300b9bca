using System;
using System.Linq;
using System.Text;

namespace Tool
{
    public static class String2HexHelper
    {

        /// <summary>
        /// 字符串转16进制
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StringToHexString(string s, Encoding encode)
        {
            // Returns each byte as two uppercase hex digits plus a space; "AB" gives "41 42 ".
            byte[] b = encode.GetBytes(s);//按照指定编码将string编程字节数组
            string result = string.Empty;
            for (int i = 0; i < b.Length; i++)//逐字节变为16进制字符，以空格隔开
            {
                result = result + Convert.ToString(b[i], 16).PadLeft(2, '0').ToUpper() + " ";//1C 2A
            }
            return result;
        }
        /// <summary>
        /// 16进制转字符串
        /// </summary>
        /// <param name="hs"></param>
        /// <returns></returns>
        public static string HexStringToString(string hs, Encoding encode)
        {
            //以空格相隔
            if (hs.Contains("-"))
            {
                hs = hs.Replace("-", "");
            }
            hs = hs.Replace(" ", "");
            // An odd digit count gets a trailing space; the Trim below then parses the final lone
            // digit as that byte's value, so "ABC" gives AB 0C.
            if (hs.Length % 2 != 0)//去除空格 最后一字节不够的补空格
                hs += " ";
            byte[] b = new byte[hs.Length / 2];
            for (int i = 0; i < b.Length; i++)
            {
                //逐字节变为16进制字符
                string s = hs.Substring(i * 2, 2);
                b[i] = Convert.ToByte(s.Trim(), 16);
            }
            //按照指定编码将字节数组变为字符串
            return encode.GetString(b);
        }
        /// <summary>
        /// 十六进制转字节数组
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] strToToHexByte(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            // A trailing lone digit is padded with a space and parsed as its own value; "ABC"
            // gives AB 0C.
            if (hexString.Length % 2 != 0)//去除空格 最后一字节不够的补空格
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            try
            {
                for (int i = 0; i < returnBytes.Length; i++)
                    returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            }
            catch (Exception)
            {
                // 非16进制字符：返回 null，不发送
                returnBytes = null;
            }
            return returnBytes;
        }
        /// <summary>
        ///  字节数组转16进制字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string byteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }
        /// <summary>
        ///  字符串转16进制字符串
        /// </summary>
        /// <param name="s"></param>
        /// <param name="charset"></param>
        /// <param name="fenge"></param>
        /// <returns></returns>
        public static string ToHex(string s, string charset, bool fenge)
        {
            // The space is appended to the text before encoding, so an odd-length string gains a
            // 0x20 byte.
            if (s.Length % 2 != 0)//去除空格 最后一字节不够的补空格
            {
                s += " ";
            }

            System.Text.Encoding chs = System.Text.Encoding.GetEncoding(charset);
            byte[] bytes = chs.GetBytes(s);
            string str = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                // Two digits per byte, so 0x0A becomes "0a".
                str += string.Format("{0:X2}", bytes[i]);
                if (fenge && (i != bytes.Length - 1))
                {
                    str += string.Format("{0}", ",");
                }
            }
            return str.ToLower();
        }

        /// <summary>
        /// 16进制字符串转字符串
        /// </summary>                                            
        /// <param name="hex"></param>
        /// <param name="charset"></param>
        /// <returns></returns>
        public static string UnHex(string hex, string charset)
        {
            if (hex == null) throw new ArgumentNullException("hex");
            hex = hex.Replace(",", "");
            hex = hex.Replace("\n", "");
            hex = hex.Replace("\\", "");
            hex = hex.Replace(" ", "");
            if (hex.Length % 2 != 0)//去除空格 最后一字节不够的补空格
            {
                // The last lone digit is its own value: "ABC" becomes "AB0C".
                hex = hex.Insert(hex.Length - 1, "0");
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                try
                {
                    bytes[i] = byte.Parse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
                }
                catch
                {
                    throw new ArgumentException("hex is not a valid hex number!", "hex");
                }
            }
            System.Text.Encoding chs = System.Text.Encoding.GetEncoding(charset);
            return chs.GetString(bytes);
        }
        /// <summary>
        /// int类型转换为正负数：多数用于temp值处理
        /// </summary>
        /// <param name="num">int数字</param>
        /// <returns></returns>
        public static int IntToBitConverter(int num)
        {
            int result = 0;
            byte[] buffer = BitConverter.GetBytes(num);
            result = BitConverter.ToInt32(buffer, 0);
            return result;
        }
        /// <summary>
        /// 字符串转16进制
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StringToHexString(string s, Encoding encode, string spanString)
        {
            byte[] b = encode.GetBytes(s);//按照指定编码将string编程字节数组
            string result = string.Empty;
            for (int i = 0; i < b.Length; i++)//逐字节变为16进制字符，以指定分隔符隔开
            {
                // No uppercase, unlike the two-argument overload: 0x0A becomes "0a".
                result = result + Convert.ToString(b[i], 16).PadLeft(2, '0') + spanString;//1C 2A
            }
            return result;
        }
        /// <summary>
        /// 16进制转字符串
        /// </summary>
        /// <param name="hs"></param>
        /// <returns></returns>

        public static string HexStringToString_2(string hs, Encoding encode)
        {
            string s = "";
            // A trailing odd digit is ignored, and no separators are allowed.
            byte[] b = new byte[hs.Length / 2];
            for (int i = 0; i < hs.Length / 2; i++)
            {
                //逐字节变为16进制字符
                s = hs.Substring(i * 2, 2);
                b[i] = Convert.ToByte(s, 16);
            }
            //按照指定编码将字节数组变为字符串
            return encode.GetString(b);
        }
        /// <summary>
        /// 字节数组转16进制字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        /// <summary>
        /// 十六进制转字节数组
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] StrToHexByte(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            if (hexString.Length % 2 != 0) hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            // Unlike strToToHexByte, a bad digit throws here; a trailing lone digit is its own value.
            for (int i = 0; i < returnBytes.Length; i++) returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            return returnBytes;
        }

        /// <summary>
        /// 指导灌入AT
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string GetATCommand(string input)
        {
            char[] characters = input.ToCharArray();
            string strAtCommand = "";

            foreach (char c in characters)
            {
                // Two digits per byte: '\n' becomes "0A"; a non-ASCII char gives the bytes of the
                // system code page, as the other helpers here encode it.
                int code = Convert.ToInt32(c);
                string hex = code < 0x80 ? string.Format("{0:X2}", code) : byteToHexStr(Encoding.Default.GetBytes(c.ToString()));
                strAtCommand += hex;
            }
            return strAtCommand;
        }
        /// <summary>
        /// 获取切片byte
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] GetHex(string str)
        {
            byte[] b = null;
            string buffer = "";
            if (!string.IsNullOrWhiteSpace(str))
            {
                for (int i = 0; i < str.Length; i++)
                {
                    // "{0,}" makes this match an empty string too, but each test is a single
                    // character, so only the range U+4E00 to U+9FA5 matters.
                    System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("^[一-龥]{0,}$");//一  龥
                    
                    if (re.IsMatch(str[i].ToString()) || IsHanZi(str[i].ToString()))//中文
                    {
                        buffer += Tool.String2HexHelper.StringToHexString(str[i].ToString(), Encoding.GetEncoding("GB2312")) + " ";
                    }
                    else
                    {
                        buffer += Tool.String2HexHelper.StringToHexString(str[i].ToString(), Encoding.ASCII) + " ";
                    }
                }
                // The text is already hex here: "\r\n" stands as "0D  0A  ".
                if (buffer.Contains("0D  0A  "))
                {
                    buffer = buffer.Replace("0D  0A  ", "");//回车操作  解决ARN输出回车换行两个字符的问
                }
            }
            b = strToToHexByte(buffer);
            return b;
        }
        /// <summary>
        /// 判断是否是中文
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private static bool IsHanZi(string ch)
        {
            byte[] array = Encoding.Default.GetBytes(ch);
            if (array.Length == 2)
            {
                return true;
            }

            return false;
        }
    }
}

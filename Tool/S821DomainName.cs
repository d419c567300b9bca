/*
 * Builds a command that sets a domain name: three fixed bytes, a one-byte length, then the ASCII
 * bytes of the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Tool;

namespace Tool
{
    public class S821DomainName
    {
        public byte[] SetS821DomainName(string domainNameStr)
        {
            byte[] dataHand = new byte[] { 0x1B, 0x4E, 0x1A };//设定通讯域名
            // The cast keeps only the low eight bits, so a name over 255 characters wraps: 300
            // gives 44. ASCII gives one byte per character, so otherwise this equals the content
            // length.
            byte[] dataLength = new byte[] { (byte)domainNameStr.Length };
            string buffer = Tool.String2HexHelper.StringToHexString(domainNameStr, Encoding.ASCII);
            byte[] dataContent = Tool.String2HexHelper.strToToHexByte(buffer);
            byte[] data = new byte[dataHand.Length + dataLength.Length + dataContent.Length];
            dataHand.CopyTo(data, 0);
            dataLength.CopyTo(data, dataHand.Length);
            dataContent.CopyTo(data, dataHand.Length + dataLength.Length);
            return data;
        }
        /// <summary>
        /// Works like P3MaxCommand.GetLength: two bytes, low byte first.
        /// </summary>
        private byte[] GetLength(int length)
        {
            string sData = length.ToString("X4");
            byte[] temp = String2HexHelper.strToToHexByte(sData);
            byte[] b = temp.Reverse().ToArray();
            return b;
        }
    }
}

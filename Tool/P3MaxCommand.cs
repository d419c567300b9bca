/*
 * Builds and reads framed printer messages. Each frame is 0xA5, a 0x01 type byte, a two-byte
 * little-endian length, the payload, the bytes of a CRC32 that CRC32Helper computes over the
 * payload, and 0x5A. SelectCommand frames a raw command, and SetCommand frames a command followed
 * by the length and UTF-8 bytes of a text value. SetPrintData wraps print data in two more
 * length-prefixed layers before framing, and SplitData cuts data into chunks and frames each one
 * through SetPrintData. GetCommand takes a payload back out of a received frame, using a length
 * read at offset 10.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Tool
{
    /// <summary>
    /// 获取打印机操作命令
    /// </summary>
    public class P3MaxCommand
    {
        public byte[] SelectCommand(byte[] command)
        {
            byte[] Head = new byte[] { 0xA5 };
            byte[] TypeArr = new byte[] { 0X01 };
            // Counts only the command bytes, not the head, type, CRC or tail.
            byte[] LengthArr = GetLength(command.Length);
            byte[] CrcArr = GetCrc32(command);
            byte[] Tail = new byte[] { 0X5A };

            byte[] b = new byte[Head.Length + TypeArr.Length + LengthArr.Length + command.Length + CrcArr.Length + Tail.Length];
            Head.CopyTo(b, 0);
            TypeArr.CopyTo(b, Head.Length);
            LengthArr.CopyTo(b, Head.Length + TypeArr.Length);
            command.CopyTo(b, Head.Length + TypeArr.Length + LengthArr.Length);
            CrcArr.CopyTo(b, Head.Length + TypeArr.Length + LengthArr.Length + command.Length);
            Tail.CopyTo(b, Head.Length + TypeArr.Length + LengthArr.Length + command.Length + CrcArr.Length);
            return b;

        }

        /// <summary>
        /// Four hex digits become two bytes, which are reversed to put the low byte first: 300
        /// gives "012C", then bytes 01 2C, returned as 2C 01. The result is two bytes only for
        /// lengths up to 0xFFFF.
        /// </summary>
        private byte[] GetLength(int length)
        {
            string sData = length.ToString("X4");
            byte[] temp = String2HexHelper.strToToHexByte(sData);
            byte[] b = temp.Reverse().ToArray();
            return b;
        }

        /// <summary>
        /// The CRC arrives as hex text and is converted and reversed as in GetLength, so its bytes
        /// go out in the opposite order from the text.
        /// </summary>
        private byte[] GetCrc32(byte[] command)
        {
            string sData = CRC32Helper.GetHexStringCRC32_3(0x35769521, command);
            byte[] temp = String2HexHelper.strToToHexByte(sData);
            byte[] b = temp.Reverse().ToArray();
            return b;
        }

        public byte[] GetCommand(byte[] srcCommand)
        {
            byte[] b = null;
            // srcCommand must hold at least one byte, because an empty array throws on the index.
            // A frame without the 0xA5 head and 0x5A tail gives null.
            if (srcCommand[0] == 0XA5 && srcCommand[srcCommand.Length - 1] == 0X5A)//头 尾
            {
                byte[] head = srcCommand.Skip(10).Take(2).ToArray();//第11 12位
                if (head.Length == 2)//防错判断
                {
                    // Shift binds tighter than |, so the value is head[0] + head[1] * 256: bytes
                    // 05 00 give 5.
                    int len = head[0] | head[1] << 8;//第12 11位 数据长度
                    // The payload starts at index 12, so len bytes must fit from there; a zero
                    // length or a too-short array gives null.
                    if (len > 0 && len + 12 <= srcCommand.Length)//指令合法
                    {
                        b = srcCommand.Skip(12).Take(len).ToArray();
                    }
                }
            }
            return b;
        }
        /// <summary>
        /// 设置打印机的属性
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public byte[] SetCommand(byte[] command, string content)
        {
            byte[] Head = new byte[] { 0XA5 };
            byte[] TypeArr = new byte[] { 0X01 };
            #region get 数据域 
            // Both lengths count the UTF-8 bytes of the content, the bytes that are sent.
            byte[] HeadArr = GetLength(Encoding.UTF8.GetByteCount(content));//01 00 数据域包头 
            byte[] DataLength = GetLength(command.Length + HeadArr.Length + Encoding.UTF8.GetByteCount(content));//数据域
            // The content becomes spaced hex of its UTF-8 bytes and is converted straight back, so
            // dataContent holds those UTF-8 bytes; an empty string gives an empty array.
            string buffer = Tool.String2HexHelper.StringToHexString(content, System.Text.Encoding.UTF8);
            byte[] dataContent = Tool.String2HexHelper.strToToHexByte(buffer);//内容

            // With a two-byte command and content "AB": HeadArr is 02 00, DataLength is 2+2+2 = 6
            // (06 00), and dataArr is the command, then 02 00, then 41 42.
            byte[] dataArr = new byte[command.Length + HeadArr.Length + dataContent.Length];
            command.CopyTo(dataArr, 0);
            HeadArr.CopyTo(dataArr, command.Length);
            dataContent.CopyTo(dataArr, command.Length + HeadArr.Length);
            #endregion
            // The CRC covers only the data field, not the head, type or length.
            byte[] CrcArr = GetCrc32(dataArr);
            byte[] Tail = new byte[] { 0X5A };

            byte[] b = new byte[Head.Length + TypeArr.Length + DataLength.Length + dataArr.Length + CrcArr.Length + Tail.Length];
            Head.CopyTo(b, 0);
            TypeArr.CopyTo(b, Head.Length);
            DataLength.CopyTo(b, Head.Length + TypeArr.Length);
            dataArr.CopyTo(b, Head.Length + TypeArr.Length + DataLength.Length);
            CrcArr.CopyTo(b, Head.Length + TypeArr.Length + DataLength.Length + dataArr.Length);
            Tail.CopyTo(b, Head.Length + TypeArr.Length + DataLength.Length + dataArr.Length + CrcArr.Length);
            return b;
        }
        /// <summary>
        /// 打印机打印数据转化协议格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] SetPrintData(byte[] data, int type)
        {
            byte[] dataHead = new byte[] { 0XA5 };
            byte[] ver = new byte[] { 0X01 };
            byte[] sTail = new byte[] { 0X5A };

            byte[] s_ver = new byte[] { 0X01 };
            // type 0, and any value other than 1, keeps 0x6B; type 1 gives 0x55. The second byte
            // stays 0x00.
            byte[] s_t_typeHead = new byte[] { 0X6B, 0x00 };
            if (type == 0)
            {
                s_t_typeHead[0] = 0x6B;
            }
            else if (type == 1)
            {
                s_t_typeHead[0] = 0x55;
            }
            // These three bytes are sent as zeros.
            byte[] s_dataLength = new byte[2];
            byte[] s_offsetArr = new byte[1];
            byte[] s_DataHead = GetLength(data.Length);  //2字节
            byte[] s_Data = data; //N字节

            byte[] s_dataArr = new byte[s_ver.Length + s_t_typeHead.Length + s_dataLength.Length + s_offsetArr.Length + s_DataHead.Length + s_Data.Length];
            s_ver.CopyTo(s_dataArr, 0);
            s_t_typeHead.CopyTo(s_dataArr, s_ver.Length);
            s_dataLength.CopyTo(s_dataArr, s_ver.Length + s_t_typeHead.Length);
            s_offsetArr.CopyTo(s_dataArr, s_ver.Length + s_t_typeHead.Length + s_dataLength.Length);
            s_DataHead.CopyTo(s_dataArr, s_ver.Length + s_t_typeHead.Length + s_dataLength.Length + s_offsetArr.Length);
            s_Data.CopyTo(s_dataArr, s_ver.Length + s_t_typeHead.Length + s_dataLength.Length + s_offsetArr.Length + s_DataHead.Length);

            byte[] data_sver = new byte[] { 0X01, 0x00 };
            // The little-endian length of the inner block; 10 data bytes give an inner block of
            // 1+2+2+1+2+10 = 18 bytes.
            byte[] lengthArrData = GetLength(s_dataArr.Length);
            byte[] data_dataArr = new byte[data_sver.Length + lengthArrData.Length + s_dataArr.Length];
            data_sver.CopyTo(data_dataArr, 0);
            lengthArrData.CopyTo(data_dataArr, data_sver.Length);
            s_dataArr.CopyTo(data_dataArr, data_sver.Length + lengthArrData.Length);

            // Continuing the 10-byte example: the middle layer is 2+2+18 = 22 bytes and this
            // command block is 3+2+22 = 27 bytes. The frame is 1+1+2+27 bytes, plus the CRC bytes,
            // plus 1.
            byte[] UCommand = new byte[] { 0x05, 0x1B, 0x01 };
            byte[] UCommandLength = GetLength(data_dataArr.Length);
            byte[] UCommandArr = new byte[UCommand.Length + UCommandLength.Length + data_dataArr.Length];
            UCommand.CopyTo(UCommandArr, 0);
            UCommandLength.CopyTo(UCommandArr, UCommand.Length);
            data_dataArr.CopyTo(UCommandArr, UCommand.Length + UCommandLength.Length);


            // Both the CRC and the frame length are taken over UCommandArr, the outermost block.
            byte[] CrcArr = GetCrc32(UCommandArr);
            byte[] lengthHeadArr = GetLength(UCommandArr.Length);

            byte[] cArr = new byte[dataHead.Length + ver.Length + lengthHeadArr.Length + UCommandArr.Length + CrcArr.Length + sTail.Length];//最终打印命令
            dataHead.CopyTo(cArr, 0);
            ver.CopyTo(cArr, dataHead.Length);
            lengthHeadArr.CopyTo(cArr, dataHead.Length + ver.Length);
            UCommandArr.CopyTo(cArr, dataHead.Length + ver.Length + lengthHeadArr.Length);
            CrcArr.CopyTo(cArr, dataHead.Length + ver.Length + lengthHeadArr.Length + UCommandArr.Length);
            sTail.CopyTo(cArr, dataHead.Length + ver.Length + lengthHeadArr.Length + UCommandArr.Length + CrcArr.Length);

            return cArr;
        }

        /// <summary>
        /// Each chunk of up to splitLength bytes becomes one frame: 250 bytes with splitLength 100
        /// give frames with 100, 100 and 50 data bytes. Empty srcData gives an empty list.
        /// </summary>
        public List<byte[]> SplitData(byte[] srcData, int splitLength, int type)
        {
            List<byte[]> resultList = new List<byte[]>();
            int allLength = srcData.Length;

            byte[] splitData = new byte[splitLength];
            // startIndex grows by this much on each pass, so splitLength must be positive for the
            // loop to end.
            int bytesRead = splitData.Length;

            int startIndex = 0;
            while (startIndex < allLength)
            {
                // The last chunk takes only the bytes that remain.
                if (startIndex + bytesRead > allLength)
                {
                    splitData = byteSub(srcData, startIndex, allLength - startIndex);
                }
                else
                {
                    splitData = byteSub(srcData, startIndex, bytesRead);
                }
                startIndex += bytesRead;

                byte[] data = SetPrintData(splitData, type);
                resultList.Add(data);
            }
            return resultList;
        }
        //字节数组截取
        public static byte[] byteSub(byte[] data, int start, int length)
        {
            byte[] nData = new byte[length];
            if (start + length > data.Length)
            {
                nData = new byte[data.Length - start];
            }
            for (int i = 0; i < length && i + start < data.Length; i++)
            {
                nData[i] = data[i + start];
            }
            return nData;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Tool;
using Xunit;

namespace TicketPrinterTool.Tests
{
    /// <summary>
    /// The Tool helpers as the program's jobs use them.
    /// </summary>
    public class ToolJobTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ToolJobTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string WriteFile(string name, byte[] content)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        private static readonly Encoding GB2312 = Encoding.GetEncoding("GB2312");

        [Fact]
        public void HexAndText_RoundTrip_BadDigits_AndMixedText()
        {
            string hex = String2HexHelper.StringToHexString("打印机OK", GB2312);
            Assert.Equal("B4 F2 D3 A1 BB FA 4F 4B ", hex);
            Assert.Equal("打印机OK", String2HexHelper.HexStringToString(hex, GB2312));

            Assert.Null(String2HexHelper.strToToHexByte("41 4G 42"));
            Assert.Equal(new byte[] { 0xAB, 0x0C }, String2HexHelper.strToToHexByte("ABC"));
            Assert.Throws<FormatException>(() => String2HexHelper.StrToHexByte("41 4G 42"));

            Assert.Equal(new byte[] { 0x41, 0xD6, 0xD0 }, String2HexHelper.GetHex("A中\r\n"));
            Assert.Equal("41540D0A", String2HexHelper.GetATCommand("AT\r\n"));
        }

        [Fact]
        public void FileReaders_HexTextAndChineseText()
        {
            string hexFile = WriteFile("sample.txt", Encoding.ASCII.GetBytes("1B 40\r\n41 42\r\n0A\r\n"));
            byte[] expected = { 0x1B, 0x40, 0x41, 0x42, 0x0A };
            Assert.Equal(expected, FileHelper.GetSampleData(hexFile));
            Assert.Equal(expected, PrintDataConfig.GetSampleData(hexFile));
            Assert.Equal("1B 4041 420A", FileHelper.ReadTxt(hexFile));
            Assert.True(FileHelper.IsHexString(FileHelper.ReadTxt(hexFile)));
            Assert.Null(FileHelper.GetSampleData(Path.Combine(dir, "missing.txt")));

            string chineseFile = WriteFile("text.txt", Encoding.UTF8.GetBytes("中A\r\n"));
            Assert.Equal(new byte[] { 0xD6, 0xD0, 0x41, 0x0D }, FileHelper.ReadTxtFile(chineseFile));
            Assert.False(FileHelper.IsHexString("A5 0"));
            Assert.False(FileHelper.IsHexString("A5 0G"));

            string utf16File = WriteFile("utf16.txt", Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("打印\r\n测试")).ToArray());
            Assert.Equal(Encoding.Unicode, EncodingType.GetType(utf16File));
            Assert.Equal("打印测试", FileHelper.ReadTxt(utf16File));
        }

        [Fact]
        public void FileReaders_BinaryFiles()
        {
            byte[] firmware = { 0xE8, 0x03, 0x00, 0x01, 0xFF };
            string binFile = WriteFile("firmware.bin", firmware);
            string textFile = WriteFile("text.txt", Encoding.ASCII.GetBytes("hello world"));

            Assert.Equal(firmware, FileHelper.FileToByteArr(binFile));
            Assert.Equal(firmware, PrintDataConfig.GetSampleData_FileStream(binFile));
            Assert.Null(FileHelper.FileToByteArr(Path.Combine(dir, "missing.bin")));

            Assert.True(FileHelper.IsFileStream(binFile));
            Assert.False(FileHelper.IsFileStream(textFile));

            Assert.True(FileHelper.IsTextFile(textFile));
            Assert.False(FileHelper.IsTextFile(WriteFile("control.bin", new byte[] { 0x01, 0x02, 0x41, 0x42, 0x43 })));
            Assert.False(FileHelper.IsTextFile(WriteFile("empty.txt", new byte[0])));
        }

        [Fact]
        public void P3MaxFrames_SelectAndSetCommand_LayoutAndCrc()
        {
            Assert.Equal("CBF43926", CRC32Helper.GetHexStringCRC32_3(0xFFFFFFFF, Encoding.ASCII.GetBytes("123456789")));

            P3MaxCommand p3Max = new P3MaxCommand();
            Assert.Equal(String2HexHelper.StrToHexByte("A5 01 05 00 01 02 01 00 00 85 B5 26 ED 5A"),
                p3Max.SelectCommand(new byte[] { 0x01, 0x02, 0x01, 0x00, 0x00 }));
            Assert.Equal(String2HexHelper.StrToHexByte("A5 01 06 00 04 05 02 00 41 42 22 02 D5 CE 5A"),
                p3Max.SetCommand(new byte[] { 0x04, 0x05 }, "AB"));
            Assert.Equal(String2HexHelper.StrToHexByte("A5 01 07 00 04 05 03 00 E4 B8 AD"),
                p3Max.SetCommand(new byte[] { 0x04, 0x05 }, "中").Take(11));
        }

        [Fact]
        public void P3MaxFrames_GetCommand_TakesThePayload_OrNull()
        {
            P3MaxCommand p3Max = new P3MaxCommand();
            byte[] reply = String2HexHelper.StrToHexByte("A5 01 00 00 00 00 00 00 00 00 03 00 31 32 33 00 5A");
            Assert.Equal(new byte[] { 0x31, 0x32, 0x33 }, p3Max.GetCommand(reply));

            reply[0] = 0xA4;
            Assert.Null(p3Max.GetCommand(reply));

            byte[] tooLong = String2HexHelper.StrToHexByte("A5 01 00 00 00 00 00 00 00 00 09 00 31 5A");
            Assert.Null(p3Max.GetCommand(tooLong));
        }

        [Fact]
        public void P3MaxFrames_SplitData_FramesEveryChunk()
        {
            P3MaxCommand p3Max = new P3MaxCommand();
            byte[] data = Enumerable.Range(1, 10).Select(i => (byte)i).ToArray();

            List<byte[]> frames = p3Max.SplitData(data, 4, 1);

            Assert.Equal(3, frames.Count);
            byte[] last = frames[2];
            // A5 01 len | 05 1B 01 len | 01 00 len | 01 55 00 00 00 00 len | chunk | CRC | 5A
            Assert.Equal(String2HexHelper.StrToHexByte("A5 01 13 00 05 1B 01 0E 00 01 00 0A 00 01 55 00 00 00 00 02 00 09 0A"),
                last.Take(last.Length - 5));
            byte[] command = last.Skip(4).Take(last.Length - 9).ToArray();
            string crc = CRC32Helper.GetHexStringCRC32_3(0x35769521, command);
            Assert.Equal(String2HexHelper.StrToHexByte(crc).Reverse(), last.Skip(last.Length - 5).Take(4));
            Assert.Equal(0x5A, last[last.Length - 1]);
            Assert.Equal(0x6B, p3Max.SplitData(data, 4, 0)[0][14]);
        }

        [Fact]
        public void S821DomainName_Command()
        {
            Assert.Equal(new byte[] { 0x1B, 0x4E, 0x1A, 0x03, 0x61, 0x62, 0x63 }, new S821DomainName().SetS821DomainName("abc"));
        }

        public class Record
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        [Fact]
        public void ORM_ListToTableAndBack()
        {
            List<Record> records = new List<Record> { new Record { Name = "sn", Value = "123" }, new Record { Name = "dpi", Value = "" } };

            DataTable table = ORM.ToDataTable(records);
            Assert.Equal(new[] { "Name", "Value" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("123", table.Rows[0]["Value"]);

            List<Record> back = ORM.DtToList<Record>(table);
            Assert.Equal("sn", back[0].Name);
            Assert.Equal("123", back[0].Value);
            Assert.Null(back[1].Value);

            List<Record> viaIList = ORM.DataSetToIList<Record>(table);
            Assert.Equal("dpi", viaIList[1].Name);
        }

        [Fact]
        public async Task NetSocket_SendsToThePrinterPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task<byte[]> server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[16];
                    int count = stream.Read(buffer, 0, buffer.Length);
                    stream.Write(Encoding.ASCII.GetBytes("OK"), 0, 2);
                    return buffer.Take(count).ToArray();
                }
            });
            TextReader stdin = Console.In;
            Console.SetIn(new StringReader(""));
            try
            {
                new NetSocket().ConnectNet("127.0.0.1", new byte[] { 0x1B, 0x40 }, port);
            }
            finally
            {
                Console.SetIn(stdin);
                listener.Stop();
            }
            Assert.Equal(new byte[] { 0x1B, 0x40 }, await server);
        }

        [Fact]
        public void NetConnections_PingTheConfiguredAddresses()
        {
            Assert.True(NetConnectionsHelper.PingCheckInternet());
            Assert.True(NetConnectionsHelper.PingCheckInternet_PCBA());
            Assert.False(NetConnectionsHelper.PingCheckInternet2());
        }

        [Fact]
        public void NvLogo_HeaderAndColumnBits()
        {
            using (Bitmap bitmap = new Bitmap(10, 3))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                }
                bitmap.SetPixel(0, 0, Color.Black);
                bitmap.SetPixel(9, 2, Color.Black);
                bitmap.SetPixel(3, 1, Color.FromArgb(200, 200, 200));

                byte[] data = BitmapToNVHelper.transferToNv(bitmap);

                byte[] expected = new byte[4 + 16];
                expected[0] = 2;
                expected[2] = 1;
                expected[4 + 0] = 0x80;
                expected[4 + 9] = 0x20;
                Assert.Equal(expected, data);
            }
        }

        [Fact]
        public void SendRecords_WrittenAndReadBack()
        {
            string xmlFile = Path.Combine(dir, "userLog.xml");
            List<string> userRecordsList = Enumerable.Range(0, 10).Select(i => i == 3 ? "1B 40\r\n41 42" : i % 2 == 0 ? "" : "0A " + i).ToList();

            // as Uc_SendReceivesData.WriteXml
            XmlElement xmlRoot = XmlWriterHelper.CreateRootElement("SendRecords");
            for (int i = 0; i < userRecordsList.Count; i++)
            {
                var xmlNode = XmlWriterHelper.CreateElement("Records", userRecordsList[i]);
                XmlWriterHelper.AppendAttributeToElement((XmlElement)xmlNode, "Name", i.ToString());
                XmlWriterHelper.AppendAttributeToElement((XmlElement)xmlNode, "Type", "text");
                XmlWriterHelper.AppendChild(xmlRoot, (XmlNode)xmlNode);
            }
            XmlWriterHelper.CreateXmlDeclaration("1.0", "UTF-8", null);
            XmlWriterHelper.SavaXml(xmlFile);
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", File.ReadAllText(xmlFile));

            // as Uc_SendReceivesData.ReadXml
            XmlReaderHelper.LoadXml(xmlFile);
            XmlNode root = XmlReaderHelper.ExchangeNodeElement(XmlReaderHelper.GetXmlDocumentRoot());
            XmlNodeList xmlNodeChild = root.ChildNodes;
            Assert.Equal("text", ((XmlElement)xmlNodeChild[0]).GetAttribute("Type"));
            Assert.Equal(userRecordsList, xmlNodeChild.Cast<XmlElement>().Select(xl => xl.InnerText));
        }
    }
}

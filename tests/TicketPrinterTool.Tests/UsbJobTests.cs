/*
 * Exercises UsbHelper end to end against a printer whose behaviour is steered by environment
 * variables. PRINTER_OUT names a temp file that receives every byte written, while
 * PRINTER_STANDIN, PRINTER_DPI, PRINTER_SN and PRINTER_REPLY shape what the printer reports. Each
 * test connects through Connect, which waits on the InitUSB callback, then writes through Writer
 * and checks the file or the values and events UsbHelper returns. Dispose closes the helper,
 * clears the variables and sets Global.commandType to "4", so one test's settings do not reach the
 * next. Because these settings are process-wide, parallel test runs are disabled for the assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TicketPrinterTool;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TicketPrinterTool.Tests
{
    /// <summary>
    /// The USB jobs, through UsbHelper as Uc_Homepage joins it, on the stand-in printer
    /// (stubs/usbprint).
    /// </summary>
    public class UsbJobTests : IDisposable
    {
        /// <summary>
        /// Device path Connect is expected to report for the printer it finds; the first test
        /// compares usbPath to it verbatim.
        /// </summary>
        private const string StandInPath = @"\\?\usb#vid_2e3c&pid_5750#standin#{28d78fad-5a12-11d1-ae5b-0000f803a8c2}";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temp file and reads
        /// only its own output.
        /// </summary>
        private readonly string printerOut = Path.GetTempFileName();
        /// <summary>
        /// Set by Connect, so a second Connect replaces it; the first test disposes the earlier
        /// helper before connecting again.
        /// </summary>
        private UsbHelper usbHelper;

        public UsbJobTests()
        {
            // Set before any helper exists so that every write from this test lands in this test's
            // file.
            Environment.SetEnvironmentVariable("PRINTER_OUT", printerOut);
        }

        public void Dispose()
        {
            // Null-conditional because a test that never connected leaves the field null.
            usbHelper?.Dispose();
            foreach (string name in new[] { "PRINTER_OUT", "PRINTER_STANDIN", "PRINTER_DPI", "PRINTER_SN", "PRINTER_REPLY" })
            {
                Environment.SetEnvironmentVariable(name, null);
            }
            // SelectSN_ReadsTheSerial_PlainAndP3Max sets commandType to "0", and this reset keeps
            // that value from leaking into later tests.
            Global.commandType = "4";
            File.Delete(printerOut);
        }

        /// <summary>
        /// InitUSB as Uc_Homepage.InitUSB calls it; returns what the callback got.
        /// </summary>
        private PrinterInfoUsbModel Connect()
        {
            usbHelper = new UsbHelper();
            PrinterInfoUsbModel result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The callback may run on another thread, so its result is handed back through the
            // event rather than read directly.
            usbHelper.InitUSB(1, model => { result = model; done.Set(); }, null);
            // The ten second bound turns a callback that never arrives into a failed assertion
            // instead of a hung run.
            Assert.True(done.WaitOne(10000), "InitUSB never called back");
            return result;
        }

        private byte[] Written()
        {
            return File.ReadAllBytes(printerOut);
        }

        [Fact]
        public void Connect_FindsTheStandInPrinter_OrNullWhenAbsent()
        {
            PrinterInfoUsbModel printer = Connect();
            Assert.NotNull(printer);
            Assert.Equal(StandInPath, printer.usbPath);
            Assert.Equal("USB Printing Support", printer.Name);
            usbHelper.Dispose();

            // With the printer marked absent, the callback still fires, but with null. The queries
            // after it must return defaults rather than throw: null from SelectMac, 0 from
            // SelectEle, a model whose sn is null, and non-null results from both paper-learn
            // calls.
            Environment.SetEnvironmentVariable("PRINTER_STANDIN", "absent");
            Assert.Null(Connect());
            UsbParaModel para = new UsbParaModel();
            Assert.Null(usbHelper.SelectMac(para));
            Assert.Equal(0, usbHelper.SelectEle(para));
            Assert.Null(usbHelper.GetPrinterSensorInfo(para).sn);
            Assert.NotNull(usbHelper.SetLackPaperLearn(para));
            Assert.NotNull(usbHelper.SetLackPaperLearn2(para));
        }

        [Fact]
        public void Printers_EqualOnlyForTheSameDevice()
        {
            // Two separate enumerations yield distinct objects, so equality must come from device
            // identity; changing only USBDeviceID is enough to break it.
            USB.PrinterDeviceInfo printer = new USB.IPrinterDeviceInfo().GetConnectedPrinters2().Single();
            USB.PrinterDeviceInfo other = new USB.IPrinterDeviceInfo().GetConnectedPrinters2().Single();
            Assert.Equal(printer, other);

            other.USBDeviceID = @"USB\VID_2E3C&PID_5751\OTHER";
            Assert.NotEqual(printer, other);
        }

        [Fact]
        public void SendData_ReachesThePrinter_AndTheReplyIsShown()
        {
            // The reply is given as spaced hex text and is expected to arrive in
            // TransfEventShowUSB as the bytes 0xAA, 0x55.
            Environment.SetEnvironmentVariable("PRINTER_REPLY", "AA 55");
            Connect();
            PrinterTestResultModel shown = null;
            ManualResetEvent replied = new ManualResetEvent(false);
            usbHelper.TransfEventShowUSB += model => { shown = model; replied.Set(); };

            byte[] data = Tool.String2HexHelper.strToToHexByte("1B 40 41 42 0A");
            usbHelper.Writer(data, true);

            // The file is checked before waiting for the reply, so the bytes must already be
            // written when Writer returns.
            Assert.Equal(data, Written());
            Assert.True(replied.WaitOne(3000));
            Assert.Equal(new byte[] { 0xAA, 0x55 }, shown.data);
        }

        [Fact]
        public void CommandButtons_SamplePageAndBarcode_ReachThePrinterUnchanged()
        {
            Connect();
            // as btn_PrintSamplePage_Click reads the shipped sample
            string examplePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "SampleHexFile.txt");
            byte[] sample = Tool.String2HexHelper.strToToHexByte(Tool.FileHelper.ReadTxt(examplePath));
            byte[] barcode = new BarcodeHelper().GetBarcodeData(73, 130);

            usbHelper.Writer(sample, false);
            usbHelper.Writer(barcode, false);

            // Checks the sample's own opening and closing bytes, so a changed sample file fails
            // here rather than passing the concatenation check.
            Assert.Equal(new byte[] { 0x1B, 0x40 }, sample.Take(2));
            Assert.Equal(new byte[] { 0x1D, 0x56, 0x42, 0x00 }, sample.Skip(sample.Length - 4));
            // Two writes in order must append byte for byte, with nothing added by Writer.
            Assert.Equal(sample.Concat(barcode), Written());
        }

        [Fact]
        public void CommunicationTest_Connects_AndNothingIsWrittenAfterDispose()
        {
            Connect();
            Assert.True(usbHelper.TestConnect().isConnect);

            usbHelper.Dispose();
            // The length is taken after Dispose, so an unchanged length shows that the later write
            // was dropped.
            long written = new FileInfo(printerOut).Length;
            usbHelper.Writer(new byte[] { 0x1B, 0x40 });
            Assert.Equal(written, new FileInfo(printerOut).Length);
            Assert.False(usbHelper.TestConnect().isConnect);
        }

        [Fact]
        public void CommandType_FollowsTheModeSet()
        {
            Connect();
            // The last byte of the mode command decides the reported type: 0xFC gives "0" and 0xFE
            // gives "1".
            usbHelper.Writer(new byte[] { 0x1F, 0x1B, 0x1F, 0xFC });
            Assert.Equal("0", usbHelper.SelectCommandType_POS().commandType);

            usbHelper.Writer(new byte[] { 0x1F, 0x1B, 0x1F, 0xFE });
            Assert.Equal("1", usbHelper.SelectCommandType_POS().commandType);
        }

        [Fact]
        public void BluetoothName_SetThenReadBack()
        {
            Connect();
            byte[] name = Encoding.ASCII.GetBytes("POS-58");
            // The set command carries a length byte before the name, 6 here for "POS-58".
            usbHelper.Writer(new byte[] { 0x1F, 0x1B, 0x1F, 0x1C, (byte)name.Length }.Concat(name).ToArray());

            var model = usbHelper.SelectBluetoothName(new byte[] { 0x1F, 0x1B, 0x1F, 0x1D });

            Assert.Equal("POS-58", model.BluetoothName);
        }

        [Fact]
        public void Dpi_Is203_Or300()
        {
            byte[] command = { 0x1f, 0x1B, 0x1F, 0x20 };
            Connect();
            // Without PRINTER_DPI the answer is 203, and the same connection reports 300 once the
            // variable is set.
            Assert.Equal(203, usbHelper.SelectDPI(command).dpi);

            Environment.SetEnvironmentVariable("PRINTER_DPI", "300");
            Assert.Equal(300, usbHelper.SelectDPI(command).dpi);
        }

        [Fact]
        public void UpgradeReport_IsRaised()
        {
            // The reply is ASCII text encoded as hex, and any write must bring it back whole
            // through TransfEventReporting.
            Environment.SetEnvironmentVariable("PRINTER_REPLY", Tool.String2HexHelper.StringToHexString("SSSUPDATE:OK\r\n", Encoding.ASCII));
            Connect();
            byte[] report = null;
            ManualResetEvent reported = new ManualResetEvent(false);
            usbHelper.TransfEventReporting += data => { report = data; reported.Set(); };

            usbHelper.Writer(new byte[] { 0x00, 0x01, 0x02, 0x03 });

            Assert.True(reported.WaitOne(3000));
            Assert.Equal("SSSUPDATE:OK\r\n", Encoding.ASCII.GetString(report));
        }

        [Fact]
        public void SelectSN_ReadsTheSerial_PlainAndP3Max()
        {
            const string sn = "AB1234567890123";
            Environment.SetEnvironmentVariable("PRINTER_SN", sn);
            Global.commandType = "0";
            Connect();
            Assert.Equal(sn, usbHelper.SelectSN(new UsbParaModel()));
            // With command type "0", the plain read sends exactly 1F 11 09.
            Assert.Equal(new byte[] { 0x1F, 0x11, 9 }, Written());

            // Emptying the output file leaves only the P3Max request for the final comparison.
            File.WriteAllBytes(printerOut, new byte[0]);
            // This reply puts the bytes 1A 08 before the ASCII serial, and SelectSN must return
            // only the text after them.
            Environment.SetEnvironmentVariable("PRINTER_REPLY", "1A 08 " + Tool.String2HexHelper.StringToHexString("P3" + sn.Substring(2), Encoding.ASCII));
            Assert.Equal("P3" + sn.Substring(2), usbHelper.SelectSN(new UsbParaModel { bP3Max = true }));
            // The P3Max path must send exactly the bytes that P3MaxCommand.SelectCommand builds
            // from these five bytes.
            Assert.Equal(new Tool.P3MaxCommand().SelectCommand(new byte[] { 0x01, 0x02, 0x01, 0x00, 0x00 }), Written());
        }
    }
}

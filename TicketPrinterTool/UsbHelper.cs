/*
 * Talks to one USB printer at a time. InitUSB lists the connected printers on a thread-pool
 * thread, skips a fixed set of names and one device ID, opens the last entry that remains through
 * USBDevice, and passes that entry to a callback. Most query methods clear bRead, write a command,
 * and poll bRead until _usbDevice_OnUsbDataReceived parses a matching reply into the shared
 * _printerTestResultModel, trying up to three times. Global.commandType decides which reply
 * markers the handler looks for. bDataReceived, set by Writer, makes the handler also forward each
 * raw chunk through TransfEventShowUSB. Dispose, or a later InitUSB, detaches and closes the
 * current device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using USB;

namespace TicketPrinterTool
{
    /// <summary>
    /// Takes no lock around its flags: bRead is set by the receive handler and bWait by the timer's
    /// Elapsed handler, which System.Timers.Timer runs on a thread-pool thread, while the wait
    /// loops poll both on the caller's thread.
    /// </summary>
    public class UsbHelper
    {
        #region define
        /// <summary>
        /// Vendor and product IDs passed, with each entry's path, to every USBDevice this class
        /// creates.
        /// </summary>
        UInt16 vid = 0x2E3C;
        UInt16 pid = 0x5750;
        /// <summary>
        /// The single open printer; replaced each time InitUSB accepts an entry and set to null by
        /// Dispose.
        /// </summary>
        USBDevice _usbDevice = null;
        /// <summary>
        /// Shared result object: the receive handler writes parsed fields into it and the query
        /// methods return it or one of its fields, so a value from an earlier query stays until a
        /// new reply overwrites it.
        /// </summary>
        PrinterTestResultModel _printerTestResultModel = null;
        #endregion

        /// <summary>
        /// Raised with the result model when a raw chunk arrives while bDataReceived is on, and
        /// when GetPrinterInfo_TSPL finishes (with null if it fails).
        /// </summary>
        public event DelegateShowUSB TransfEventShowUSB;
        /// <summary>
        /// Raised by the receive handler with the whole packet when, under command type "4", the
        /// packet holds the ten-byte reporting marker.
        /// </summary>
        public event DelegateReporting TransfEventReporting;

        /// <summary>
        /// 委托 显示USB连接名称方法
        /// </summary>
        /// <param name="printerTestResultModel"></param>
        public delegate void DelegateShowUSB(PrinterTestResultModel printerTestResultModel);

        /// <summary>
        /// 委托 报警方法
        /// </summary>
        /// <param name="data"></param>
        public delegate void DelegateReporting(byte[] data);
        /// <summary>
        /// Holds the bXFPT41 and bP3Max flags that decide how the Select methods build their
        /// commands; each method keeps the last non-null argument it was given.
        /// </summary>
        private UsbParaModel _usbParaModel { get; set; }
        /// <summary>
        /// 是否收到数据
        /// </summary>
        private bool bRead = false;
        /// <summary>
        /// Timer of the current UsbDataReceivedWait call; a new timer is made for each wait, and
        /// bWait turns true when it fires.
        /// </summary>
        System.Timers.Timer waitTimer = null;
        private bool bWait = false;

        /// <summary>
        /// 一共接收到的数据
        /// </summary>
        List<byte> byteList = new List<byte>();
        /// <summary>
        /// 是否显示接收数据
        /// </summary>
        private bool bDataReceived { get; set; }
        public UsbHelper()
        {
        }
        /// <summary>
        /// 初始化USB
        /// </summary>
        public void InitUSB(int type, Action<PrinterInfoUsbModel> callback, UsbParaModel obj = null)
        {
            // A null argument keeps the parameters from an earlier call.
            if (obj != null)
            {
                _usbParaModel = obj;
            }

            // Every call starts a fresh result model, so fields read from the previous printer are
            // dropped.
            _printerTestResultModel = new PrinterTestResultModel();
            Func<int, List<PrinterInfoUsbModel>> func = GetPrinterInfoModel;
            // BeginInvoke runs the enumeration on a thread-pool thread and returns at once. The
            // delegate and the callback travel in AsyncState so TaskesAWhileCompleted2 can finish
            // the call, and the callback therefore runs on that worker thread, not the caller's.
            func.BeginInvoke(type, new AsyncCallback(TaskesAWhileCompleted2), new object[] { func, callback });
        }

        /// <summary>
        /// Completes InitUSB's enumeration: every entry that passes both filters closes the
        /// previous device and opens a new one on its own path, so after the loop only the last
        /// accepted entry can be open.
        /// </summary>
        void TaskesAWhileCompleted2(IAsyncResult asyncResult)
        {

            if (asyncResult == null) throw new ArgumentNullException("asyncResult");
            object[] objs = asyncResult.AsyncState as object[];
            // AsyncState is the two-element array built in InitUSB: the delegate first, then the
            // callback.
            Func<int, List<PrinterInfoUsbModel>> func = (Func<int, List<PrinterInfoUsbModel>>)objs[0];
            Action<PrinterInfoUsbModel> callback = (Action<PrinterInfoUsbModel>)objs[1];
            // EndInvoke returns the list, or rethrows here any exception raised inside
            // GetPrinterInfoModel.
            List<PrinterInfoUsbModel> list = func.EndInvoke(asyncResult);
            PrinterInfoUsbModel printerInfoModel = null;
            if (list != null && list.Count > 0)
            {
                foreach (PrinterInfoUsbModel model in list)
                {
                    // Entries whose name matches this fixed list are skipped and never opened; one
                    // name is matched with Contains and one after Trim.
                    if (model.Name.Equals("TSCTE344") || model.Name.Equals("TSC TE344") || model.Name.Equals("Zenpert 4T300")
                        || model.Name.Contains("XP-H500E") || model.Name.Equals("Xprinter XP-H500E")
                        || model.Name.Equals("TSC TTP-345") || model.Name.Trim().Equals("M110X"))
                    {
                        continue;
                    }

                    // Also skipped: the fixed name in the first test, and any entry whose device
                    // ID contains this VID/PID text.
                    if (model.Name.Equals("没有连接打印机") || model.USBDeviceID.Contains(@"VID_0493&PID_B002"))
                    {
                        continue;
                    }
                    // Detaching the handler before Close keeps the old device from writing replies
                    // into the shared model, and keeps the handler from being attached twice when
                    // the next device subscribes.
                    if (_usbDevice != null)
                    {
                        _usbDevice.OnUsbDataReceived -= _usbDevice_OnUsbDataReceived;
                        _usbDevice.Close();
                        _usbDevice = null;
                    }

                    if (_usbDevice == null)
                    {
                        // Only the path changes from entry to entry; vid and pid stay the class's
                        // fixed values.
                        _usbDevice = new USBDevice(vid, pid, model.usbPath);
                        _usbDevice.OnUsbDataReceived += _usbDevice_OnUsbDataReceived;
                    }

                    if (_usbDevice != null && !_usbDevice.IsOpen)
                    {
                        _usbDevice.Open();
                    }
                    // A later entry that cannot be opened leaves no printer open.
                    printerInfoModel = _usbDevice.IsOpen ? model : null;
                }
            }
            // Receives null when no entry was accepted or the last accepted one could not be opened.
            callback?.Invoke(printerInfoModel);
        }

        /// <summary>
        /// Wraps each device reported by GetConnectedPrinters2 in a PrinterInfoUsbModel. Returns an
        /// empty list, not null, when no printer is reported.
        /// </summary>
        List<PrinterInfoUsbModel> GetPrinterInfoModel(int type)
        {
            List<PrinterInfoUsbModel> printerInfoModelList = new List<PrinterInfoUsbModel>();
            IPrinterDeviceInfo printerDeviceInfo = new IPrinterDeviceInfo();
            List<PrinterDeviceInfo> printerDeviceInfoList = printerDeviceInfo.GetConnectedPrinters2();
            if (printerDeviceInfoList.Count > 0)
            {
                foreach (PrinterDeviceInfo device in printerDeviceInfoList)
                {
                    PrinterInfoUsbModel infoModel = new PrinterInfoUsbModel(device);
                    printerInfoModelList.Add(infoModel);
                }
            }
            return printerInfoModelList;
        }

        /// <summary>
        /// Another completion routine. Its AsyncState must be the delegate itself, not an array. It
        /// applies the same filters and the same close-then-open order, stores the open entry's
        /// UsbPort in the result model, and raises TransfEventShowUSB with null only when the list
        /// is empty.
        /// </summary>
        private void TaskesAWhileCompleted(IAsyncResult asyncResult)
        {

            if (asyncResult == null) throw new ArgumentNullException("asyncResult");
            Func<int, List<PrinterInfoUsbModel>> func = (Func<int, List<PrinterInfoUsbModel>>)asyncResult.AsyncState;
            List<PrinterInfoUsbModel> list = func.EndInvoke(asyncResult);
            if (list != null && list.Count > 0)
            {
                foreach (PrinterInfoUsbModel model in list)
                {
                    if (model.Name.Equals("TSCTE344") || model.Name.Equals("TSC TE344") || model.Name.Equals("Zenpert 4T300")
                        || model.Name.Contains("XP-H500E") || model.Name.Equals("Xprinter XP-H500E")
                        || model.Name.Equals("TSC TTP-345") || model.Name.Trim().Equals("M110X"))
                    {
                        continue;
                    }

                    if (model.Name.Equals("没有连接打印机") || model.USBDeviceID.Contains(@"VID_0493&PID_B002"))
                    {
                        continue;
                    }
                    if (_usbDevice != null)
                    {
                        _usbDevice.OnUsbDataReceived -= _usbDevice_OnUsbDataReceived;
                        _usbDevice.Close();
                        _usbDevice = null;
                    }

                    if (_usbDevice == null)
                    {
                        _usbDevice = new USBDevice(vid, pid, model.usbPath);
                        _usbDevice.OnUsbDataReceived += _usbDevice_OnUsbDataReceived;
                    }

                    if (_usbDevice != null && !_usbDevice.IsOpen)
                    {
                        _usbDevice.Open();
                    }
                    // Port ends as the last accepted entry's port, or null if that device did not
                    // open.
                    _printerTestResultModel.Port = _usbDevice.IsOpen ? model.UsbPort : null;
                }
            }
            else
            {
                TransfEventShowUSB.Invoke(null);
            }
        }

        /// <summary>
        /// Writes raw bytes without waiting for a reply, and does nothing when no device is open.
        /// The flag decides whether later replies are forwarded through TransfEventShowUSB, and it
        /// stays in force until Writer or a query method sets it again.
        /// </summary>
        public void Writer(byte[] data, bool _bDataReceived = false)
        {
            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                bDataReceived = _bDataReceived;
                _usbDevice.Write(data);
            }
        }

        /// <summary>
        /// Unsubscribes before closing, so no reply from the closed device reaches the handler. A
        /// second call does nothing because the field is already null.
        /// </summary>
        public void Dispose()
        {
            if (this._usbDevice != null)
            {
                this._usbDevice.OnUsbDataReceived -= _usbDevice_OnUsbDataReceived;
                this._usbDevice.Close();
                this._usbDevice = null;
            }
        }

        /// <summary>
        /// USB数据收到回调
        /// </summary>
        /// <param name="data"></param>
        private void _usbDevice_OnUsbDataReceived(byte[] data)
        {
            // Appends every chunk to byteList, writes it out as hex and as text, then parses it; a
            // null chunk is ignored entirely.
            if (data != null)
            {
                byteList.AddRange(data);
                Console.WriteLine(BitConverter.ToString(data));
                System.Diagnostics.Debug.WriteLine(System.Text.Encoding.Default.GetString(data));
                // Forwarding happens before parsing, so the subscriber gets the model as it stood
                // before this chunk's fields were stored.
                if (bDataReceived)
                {
                    if (TransfEventShowUSB != null)
                    {
                        _printerTestResultModel.data = data;
                        TransfEventShowUSB.Invoke(_printerTestResultModel);
                    }
                }

                int iLocation;
                // Command type "0" recognises only the SN reply. Under "4" the markers are tried
                // in the order written, and only the first match is handled.
                if (Global.commandType.Equals("0"))
                {
                    if (Tool.BytesContainHelper.IsContains(data, new byte[] { 0x1A, 0x08 }, out iLocation))
                    {
                        // Needs 15 bytes after the two marker bytes. With the marker at index 3,
                        // the packet must be at least 20 bytes long, and the SN is bytes 5 to 19.
                        if (iLocation >= 0 && data.Length >= iLocation + 2 + 15)
                        {
                            _printerTestResultModel.sn = System.Text.Encoding.Default.GetString(data.Skip(iLocation + 2).Take(15).ToArray());
                            if (!string.IsNullOrWhiteSpace(_printerTestResultModel.sn))
                            {
                                // Longer SN forms are re-read from the same start: 19 bytes when
                                // the first read begins with "18", 16 when it begins with "H0C0".
                                // Take stops at the end of the packet, so a short packet yields a
                                // shorter SN rather than an exception.
                                if (_printerTestResultModel.sn.StartsWith("18"))
                                {
                                    _printerTestResultModel.sn = System.Text.Encoding.Default.GetString(data.Skip(iLocation + 2).Take(19).ToArray());
                                }
                                else if (_printerTestResultModel.sn.StartsWith("H0C0"))
                                {
                                    _printerTestResultModel.sn = System.Text.Encoding.Default.GetString(data.Skip(iLocation + 2).Take(16).ToArray());
                                }
                            }
                            // bRead is set even when the SN text is blank, so the wait still ends.
                            bRead = true;
                        }
                    }
                }
                else if (Global.commandType.Equals("4"))
                {
                    if (Tool.BytesContainHelper.IsContains(data, new byte[] { 0x1F, 0x1B, 0x1F, 0xFF }, out iLocation))
                    {
                        if (iLocation >= 0 && data.Length >= iLocation + 5)
                        {
                            // The byte after the four-byte marker is stored as decimal text; for
                            // example, 0x04 becomes "4".
                            _printerTestResultModel.commandType = data[iLocation + 4].ToString();
                            bRead = true;
                        }
                    }
                    else if (Tool.BytesContainHelper.IsContains(data, new byte[] { 0x53, 0x53, 0x53, 0x55, 0x50, 0x44, 0x41, 0x54, 0x45, 0x3A }, out iLocation))
                    {
                        if (iLocation >= 0)
                        {
                            bRead = true;
                            // The whole packet goes to the subscriber, not only the part after the
                            // marker.
                            TransfEventReporting.Invoke(data);
                        }
                    }
                    else if (Tool.BytesContainHelper.IsContains(data, new byte[] { 0x1F, 0x1B, 0x1F, 0x1D }, out iLocation))
                    {
                        if (iLocation >= 0 && data.Length >= iLocation + 5)
                        {
                            // Length-prefixed name: with the marker at index 0 and data[4] = 6,
                            // bytes 5 to 10 become BluetoothName. Take stops at the end of the
                            // chunk if fewer bytes arrived.
                            byte length = data[iLocation + 4];
                            _printerTestResultModel.BluetoothName = System.Text.Encoding.Default.GetString(data.Skip(iLocation + 5).Take(length).ToArray());
                            bRead = true;
                        }
                    }
                    else if (Tool.BytesContainHelper.IsContains(data, new byte[] { 0x1F, 0x1B, 0x1F, 0x20 }, out iLocation))
                    {
                        if (iLocation >= 0 && data.Length >= iLocation + 5)
                        {
                            byte inch = data[iLocation + 4];
                            // Only 0x01 maps to 300; every other value, 0x00 included, maps to
                            // 203.
                            _printerTestResultModel.dpi = inch == 0x01 ? 300 : 203;
                            bRead = true;
                        }
                    }
                    else if (Tool.BytesContainHelper.IsContains(data, new byte[] { 0x1F, 0x1B, 0x1F, 0x21, 0xFF }, out iLocation))
                    {
                        if (iLocation >= 0)
                        {
                            // The fifth marker byte 0xFF is part of the match, so a reply to the
                            // connect test with another fifth byte falls through every branch.
                            _printerTestResultModel.isConnect = true;
                            bRead = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the four-byte query up to three times, waiting up to about one second after each
        /// send. The handler sets commandType from the reply only while Global.commandType is "4";
        /// otherwise the model comes back with whatever commandType it already held.
        /// </summary>
        public PrinterTestResultModel SelectCommandType_POS()
        {
            if (_printerTestResultModel == null)
            {
                _printerTestResultModel = new PrinterTestResultModel();
            }
            // With raw forwarding off, the reply is parsed but not also sent to
            // TransfEventShowUSB.
            bDataReceived = false;
            byte[] command = new byte[] { 0x1F, 0x1B, 0x1F, 0xFF };
            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                byteList.Clear();
                // bRead is cleared once, before the loop, so a reply that lands during any attempt
                // ends all retries.
                bRead = false;
                for (int i = 0; i < 3; i++)
                {
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel;
        }

        /// <summary>
        /// Same send-and-wait loop as SelectCommandType_POS, but the caller supplies the command.
        /// BluetoothName changes only if the reply carries the 0x1D marker under command type "4".
        /// </summary>
        public PrinterTestResultModel SelectBluetoothName(byte[] command)
        {
            if (_printerTestResultModel == null)
            {
                _printerTestResultModel = new PrinterTestResultModel();
            }
            bDataReceived = false;
            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                byteList.Clear();
                bRead = false;
                for (int i = 0; i < 3; i++)
                {
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel;
        }

        /// <summary>
        /// The caller supplies the command; dpi in the returned model changes only when a reply
        /// carrying the 0x20 marker arrives.
        /// </summary>
        public PrinterTestResultModel SelectDPI(byte[] command)
        {
            if (_printerTestResultModel == null)
            {
                _printerTestResultModel = new PrinterTestResultModel();
            }
            bDataReceived = false;
            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                byteList.Clear();
                bRead = false;
                for (int i = 0; i < 3; i++)
                {
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel;
        }

        public PrinterTestResultModel TestConnect()
        {
            if (_printerTestResultModel == null)
            {
                _printerTestResultModel = new PrinterTestResultModel();
            }
            bDataReceived = false;
            // Clearing isConnect first means a true left over from an earlier test cannot be
            // returned.
            _printerTestResultModel.isConnect = false;
            // The parser only matches a reply ending in 0xFF, so isConnect is set only when the
            // printer answers with that byte during this test.
            byte[] command = new byte[] { 0x1F, 0x1B, 0x1F, 0x21 };
            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                byteList.Clear();
                bRead = false;
                for (int i = 0; i < 3; i++)
                {
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel;
        }

        /// <summary>
        /// Reads SN, then version and MAC only if an SN came back; uses the timer-based wait. On
        /// any exception, for example when no device is open, TransfEventShowUSB gets null.
        /// </summary>
        public void GetPrinterInfo_TSPL()
        {
            // Each attempt clears bRead before writing and waits on the timer, so each command
            // costs up to three writes and about three seconds.
            try
            {
                byte[] command = new byte[] { 83, 83, 83, 71, 69, 84, 83, 78, 13, 10 };
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    _usbDevice.Write(command);
                    UsbDataReceivedWait(1000);
                    if (bRead)
                    {
                        break;
                    }
                }

                // Version and MAC are queried only when the SN is not blank; the SN is filled by
                // the handler's command type "0" branch.
                if (_printerTestResultModel != null && !string.IsNullOrWhiteSpace(_printerTestResultModel.sn))
                {
                    byte[] command2 = new byte[] { 83, 83, 83, 71, 69, 84, 86, 69, 82, 83, 73, 79, 78, 13, 10 };
                    for (int i = 0; i < 3; i++)
                    {
                        bRead = false;
                        _usbDevice.Write(command2);
                        UsbDataReceivedWait(1000);
                        if (bRead)
                        {
                            break;
                        }
                    }

                    byte[] command3 = new byte[] { 83, 83, 83, 71, 69, 84, 77, 65, 67, 13, 10 };
                    for (int i = 0; i < 3; i++)
                    {
                        bRead = false;
                        _usbDevice.Write(command3);
                        UsbDataReceivedWait(1000);
                        if (bRead)
                        {
                            break;
                        }
                    }
                }
                TransfEventShowUSB.Invoke(_printerTestResultModel);
            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.Message);
                // null tells the subscriber that no printer info was read.
                TransfEventShowUSB?.Invoke(null);
            }
        }

        /// <summary>
        /// Timer-based wait: returns as soon as the handler sets bRead or the timer started here
        /// sets bWait.
        /// </summary>
        private void UsbDataReceivedWait(int IntervalTime = 2000)
        {
            StartWaitTimer(IntervalTime);//等待接收消息
            while (!bRead && !bWait)
            {
                System.Threading.Thread.Sleep(10);
                if (bWait)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 等待消息收到回调
        /// </summary>
        /// <param name="IntervalTime">默认超时时间</param>
        private void UsbDataReceivedWait2(int IntervalTime = 2000)
        {
            // Counts sleep time, not clock time. An interval of 1000 means at most 100 sleeps of
            // 10 ms, and the real wait can run longer because Sleep may oversleep.
            int time = 0;
            while (!bRead && time < IntervalTime)
            {
                System.Threading.Thread.Sleep(10);
                time += 10;
            }
        }

        /// <summary>
        /// 启动等
        /// </summary>
        /// <param name="IntervalTime"></param>
        private void StartWaitTimer(int IntervalTime = 2000)
        {
            // bWait is reset before the new timer replaces waitTimer. An earlier timer that is
            // still pending then finds it is no longer current and only disposes itself, leaving
            // bWait alone.
            bWait = false;
            waitTimer = new System.Timers.Timer();
            // With AutoReset off, the timer fires only once.
            waitTimer.AutoReset = false;
            waitTimer.Enabled = true;
            waitTimer.Interval = IntervalTime;
            waitTimer.Elapsed += new System.Timers.ElapsedEventHandler(waitTimer_Elapsed);
            waitTimer.Start(); //启动  
        }

        /// <summary>
        /// 等待时间到
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void waitTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // An earlier wait's timer only closes itself; the flag belongs to the current wait.
            if (sender != waitTimer)
            {
                ((System.Timers.Timer)sender).Dispose();
                return;
            }
            waitTimer.Stop();  //关闭  
            waitTimer.Close();
            waitTimer.Dispose();
            waitTimer.Elapsed -= new System.Timers.ElapsedEventHandler(waitTimer_Elapsed);
            waitTimer.Enabled = false;
            // Setting bWait ends the loop in UsbDataReceivedWait.
            bWait = true;
        }

        /// <summary>
        /// Returns the shared model's Mac after the query. Relies on _usbParaModel having been set,
        /// either by this argument or by an earlier call.
        /// </summary>
        public string SelectMac(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }
            // The base command is 0x1F 0x11 followed by a query code. If both flags are set,
            // XFPT41 encryption is used and the P3Max form is ignored.
            byte[] command = new byte[] { 0x1F, 0x11, 32 };
            if (_usbParaModel.bXFPT41)
            {
                var xfpt41EncryptHelper = new Tool.XFPT41Encrypt();
                command = xfpt41EncryptHelper.SetEncryptCommand(command);
            }
            else if (_usbParaModel.bP3Max)
            {
                var p3MaxCommand = new Tool.P3MaxCommand();
                byte[] setBox = new byte[] { 0x04, 0x02, 0x01, 0x00, 0x00 };
                command = p3MaxCommand.SelectCommand(setBox);
            }
            // When no reply comes, the previous Mac value is returned unchanged.
            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    byteList.Clear();
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel.Mac;
        }

        /// <summary>
        /// Uses shorter 500 ms waits. An attempt also counts as a success only if byteList, which
        /// gathers every chunk since that attempt's Clear, contains the SN marker 0x1A 0x08; a
        /// reply that sets bRead without the marker leads to another try.
        /// </summary>
        public string SelectSN(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }

            byte[] command = new byte[] { 0x1F, 0x11, 9 };
            if (_usbParaModel.bXFPT41)
            {
                var xfpt41EncryptHelper = new Tool.XFPT41Encrypt();
                command = xfpt41EncryptHelper.SetEncryptCommand(command);
            }
            else if (_usbParaModel.bP3Max)
            {
                var p3MaxCommand = new Tool.P3MaxCommand();
                byte[] setBox = new byte[] { 0x01, 0x02, 0x01, 0x00, 0x00 };
                command = p3MaxCommand.SelectCommand(setBox);
            }

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    byteList.Clear();
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(500);
                    if (bRead && Tool.BytesContainHelper.CheckByteArrayContainsSequence(byteList.ToArray(), new byte[] { 0x1A, 0x08 }))
                    {
                        Console.WriteLine("查询SN01：" + bRead.ToString() + _printerTestResultModel.sn);
                        break;
                    }
                }
            }

            // Returns the SN stored by the handler, which can be from an earlier read if none
            // arrived this time.
            return _printerTestResultModel.sn;
        }

        /// <summary>
        /// Sends query code 7, or its XFPT41 or P3Max form, and returns the whole shared model.
        /// </summary>
        public PrinterTestResultModel SelectVersion(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }

            byte[] command = new byte[] { 0x1F, 0x11, 7 };
            if (_usbParaModel.bXFPT41)
            {
                var xfpt41EncryptHelper = new Tool.XFPT41Encrypt();
                command = xfpt41EncryptHelper.SetEncryptCommand(command);
            }
            else if (_usbParaModel.bP3Max)
            {
                var p3MaxCommand = new Tool.P3MaxCommand();
                byte[] setBox = new byte[] { 0x01, 0x07, 0x01, 0x00, 0x00 };
                command = p3MaxCommand.SelectCommand(setBox);
            }

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    byteList.Clear();
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel;
        }

        /// <summary>
        /// Returns electricity from the shared model; with no reply it keeps its previous value.
        /// </summary>
        public int SelectEle(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }

            byte[] command = new byte[] { 0x1F, 0x11, 8 };
            if (_usbParaModel.bXFPT41)
            {
                var xfpt41EncryptHelper = new Tool.XFPT41Encrypt();
                command = xfpt41EncryptHelper.SetEncryptCommand(command);
            }
            else if (_usbParaModel.bP3Max)
            {
                var p3MaxCommand = new Tool.P3MaxCommand();
                byte[] setBox = new byte[] { 0x01, 0x0B, 0x01, 0x00, 0x00 };
                command = p3MaxCommand.SelectCommand(setBox);
            }

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    byteList.Clear();
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }

            return _printerTestResultModel.electricity;
        }

        /// <summary>
        /// Query code 17, or its converted form; returns LossPaperState as the shared model holds
        /// it after the wait.
        /// </summary>
        public int SelectLossPaperState(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }
            byte[] command = new byte[] { 0x1F, 0x11, 17 };
            if (_usbParaModel.bXFPT41)
            {
                var xfpt41EncryptHelper = new Tool.XFPT41Encrypt();
                command = xfpt41EncryptHelper.SetEncryptCommand(command);
            }
            else if (_usbParaModel.bP3Max)
            {
                var p3MaxCommand = new Tool.P3MaxCommand();
                byte[] setBox = new byte[] { 0x05, 0x0D, 0x01, 0x00, 0x00 };
                command = p3MaxCommand.SelectCommand(setBox);
            }

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    byteList.Clear();
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }

            return _printerTestResultModel.LossPaperState;
        }

        /// <summary>
        /// Query code 18, or its converted form; returns LidState as the shared model holds it
        /// after the wait.
        /// </summary>
        public int SelectLidState(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }

            byte[] command = new byte[] { 0x1F, 0x11, 18 };
            if (_usbParaModel.bXFPT41)
            {
                var xfpt41EncryptHelper = new Tool.XFPT41Encrypt();
                command = xfpt41EncryptHelper.SetEncryptCommand(command);
            }
            else if (_usbParaModel.bP3Max)
            {
                var p3MaxCommand = new Tool.P3MaxCommand();
                byte[] setBox = new byte[] { 0x05, 0x0C, 0x01, 0x00, 0x00 };
                command = p3MaxCommand.SelectCommand(setBox);
            }

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    byteList.Clear();
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }

            return _printerTestResultModel.LidState;
        }

        /// <summary>
        /// Query code 14, or its converted form; returns the whole model rather than a single
        /// field.
        /// </summary>
        public PrinterTestResultModel SelectAutoCloseTime(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }

            byte[] command = new byte[] { 0x1F, 0x11, 14 };
            if (_usbParaModel.bXFPT41)
            {
                var xfpt41EncryptHelper = new Tool.XFPT41Encrypt();
                command = xfpt41EncryptHelper.SetEncryptCommand(command);
            }
            else if (_usbParaModel.bP3Max)
            {
                var p3MaxCommand = new Tool.P3MaxCommand();
                byte[] setBox = new byte[] { 0x01, 0x09, 0x01, 0x00, 0x00 };
                command = p3MaxCommand.SelectCommand(setBox);
            }

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    byteList.Clear();
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }

            return _printerTestResultModel;
        }

        /// <summary>
        /// Query code 19, or its converted form; returns DevTemp as the shared model holds it after
        /// the wait.
        /// </summary>
        public int SelectDevTemp(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }
            byte[] command = new byte[] { 0x1F, 0x11, 19 };
            if (_usbParaModel.bXFPT41)
            {
                var xfpt41EncryptHelper = new Tool.XFPT41Encrypt();
                command = xfpt41EncryptHelper.SetEncryptCommand(command);
            }
            else if (_usbParaModel.bP3Max)
            {
                var p3MaxCommand = new Tool.P3MaxCommand();
                byte[] setBox = new byte[] { 0x01, 0x0E, 0x01, 0x00, 0x00 };
                command = p3MaxCommand.SelectCommand(setBox);
            }

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    byteList.Clear();
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel.DevTemp;
        }

        /// <summary>
        /// Each argument is parsed as a decimal byte; for example, "19" becomes 0x13. Non-numeric
        /// text, or a value outside 0 to 255, makes Convert.ToByte throw before anything is
        /// written.
        /// </summary>
        public PrinterTestResultModel SetCustemRFIDNO(string citem_rfid_no, string citem_rfid_no1)
        {
            if (_printerTestResultModel == null)
            {
                _printerTestResultModel = new PrinterTestResultModel();
            }
            byte[] command = new byte[] { 0x1B, (byte)'N', 0x13, 0x00, 0x00 };
            command[3] = Convert.ToByte(citem_rfid_no);
            command[4] = Convert.ToByte(citem_rfid_no1);

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                // The command is written up to three times back to back, with no wait. bRead is
                // not cleared here, so the loop stops after one write only if bRead was already
                // true.
                for (int i = 0; i < 3; i++)
                {
                    _usbDevice.Write(command);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel;
        }

        /// <summary>
        /// Opens the device if it exists but is closed, reads the SN, and runs the sensor commands
        /// only after an SN reply.
        /// </summary>
        public PrinterTestResultModel GetPrinterSensorInfo(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }
            if (_usbDevice != null && !_usbDevice.IsOpen)
            {
                _usbDevice.Open();
            }

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                byteList.Clear();
                bRead = false;
                SelectSN(_usbParaModel);
                // bRead: the printer answered this query, not an earlier one
                if (bRead && _printerTestResultModel != null && !string.IsNullOrWhiteSpace(_printerTestResultModel.sn))
                {
                    GetCheckSensor();
                }
            }
            return _printerTestResultModel;
        }

        /// <summary>
        /// Writes two setup commands 100 ms apart without waiting for replies. It then repeats the
        /// third until bRead is set or three one-second waits have passed.
        /// </summary>
        private void GetCheckSensor()
        {
            byte[] command = new byte[] { 0x54, 0x54, 0x53, 0x30, 0x30, 0x3A, 0x41, 0x41, 0x0D, 0x0A };
            byte[] command2 = new byte[] { 0x54, 0x54, 0x53, 0x30, 0x30, 0x3A, 0x42, 0x42, 0x0D, 0x0A };
            byte[] command3 = new byte[] { 0x54, 0x54, 0x47, 0x30, 0x31, 0x3A, 0x30, 0x30, 0x0D, 0x0A };
            byte[] dataBytes = new byte[0];
            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                _usbDevice.Write(command);
                System.Threading.Thread.Sleep(100);
                _usbDevice.Write(command2);
                System.Threading.Thread.Sleep(100);
                byteList.Clear();
                bRead = false;
                for (int i = 0; i < 3; i++)
                {
                    _usbDevice.Write(command3);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the three-byte learn command up to three times, clearing bRead and byteList before
        /// each send, and returns the shared model whether or not a reply came.
        /// </summary>
        public PrinterTestResultModel SetLackPaperLearn(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }
            if (_usbDevice != null && !_usbDevice.IsOpen)
            {
                _usbDevice.Open();
            }

            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                byteList.Clear();
                bRead = false;
                byte[] command = new byte[] { 0x1B, (byte)'N', 0x10 };
                for (int i = 0; i < 3; i++)
                {
                    bRead = false;
                    byteList.Clear();
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel;
        }
        /// <summary>
        /// Same retry loop with query code 0x46. Unlike the Select methods, this command is never
        /// encrypted or converted to the P3Max form.
        /// </summary>
        public PrinterTestResultModel SetLackPaperLearn2(UsbParaModel usbParaModel)
        {
            if (usbParaModel != null)
            {
                _usbParaModel = usbParaModel;
            }
            if (_usbDevice != null && !_usbDevice.IsOpen)
            {
                _usbDevice.Open();
            }
            byte[] command = new byte[] { 0x1F, 0x11, 0x46 };
            if (_usbDevice != null && _usbDevice.IsOpen)
            {
                for (int i = 0; i < 3; i++)
                {
                    byteList.Clear();
                    bRead = false;
                    _usbDevice.Write(command);
                    UsbDataReceivedWait2(1000);
                    if (bRead)
                    {
                        break;
                    }
                }
            }
            return _printerTestResultModel;
        }

    }
}

using System;
using USB;

namespace TicketPrinterTool
{
    /// <summary>
    /// 打印机参数类
    /// </summary>
    public class PrinterInfoUsbModel
    {
        /// <summary>
        /// 打印机DriverName
        /// </summary>
        public string printerName { get; set; }


        /// <summary>
        /// 打印机型号新
        /// </summary>
        public string printerNameEx { get; set; }

        /// <summary>
        /// 打印机SN
        /// </summary>
        public string printerSN { get; set; }

        /// <summary>
        /// 打印机系列
        /// </summary>
        public string printerSeries { get; set; }

        /// <summary>
        /// 打印机精度
        /// </summary>
        public int dpi { get; set; }

        /// <summary>
        /// 是否蓝牙打印机
        /// </summary>
        public bool bBluetooth { get; set; }

        /// <summary>
        /// 打印机名称 windows显示
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 打印机 deviceId
        /// </summary>
        public string DeviceID { get; private set; }

        /// <summary>
        /// 打印机 usb DeviceID
        /// </summary>
        public string USBDeviceID { get; private set; }

        /// <summary>
        /// 打印机 VID
        /// </summary>
        public string VID { get; }

        /// <summary>
        /// 打印机PID
        /// </summary>
        public string PID { get; }

        /// <summary>
        /// 打印机 HardwareID
        /// </summary>
        public string[] HardwareID { get; set; }

        /// <summary>
        /// 打印机连接端口
        /// </summary>
        public string UsbPort { get; private set; }

        /// <summary>
        /// 打印机驱动名
        /// </summary>
        public string DriverName { get; }

        /// <summary>
        /// usb路径信息
        /// </summary>
        public string usbPath { get; set; }


        /// <summary>
        /// Leaves every field null or zero. VID, PID and DriverName are get-only and can only be
        /// set by the other constructor.
        /// </summary>
        public PrinterInfoUsbModel()
        {
        }
 

        /// <summary>
        /// A null device info leaves every property at its default, the same as the empty
        /// constructor.
        /// </summary>
        public PrinterInfoUsbModel(USB.PrinterDeviceInfo printerDeviceInfo)
        {
            if (printerDeviceInfo != null)
            {
                this.USBDeviceID = printerDeviceInfo.USBDeviceID;
                this.VID = printerDeviceInfo.VID;
                this.PID = printerDeviceInfo.PID;
                this.UsbPort = printerDeviceInfo.UsbPort;
                this.DriverName = printerDeviceInfo.DriverName;
                this.Name = printerDeviceInfo.Name;

                // A usbpath supplied with the device info is preferred; otherwise one is built
                // from the USB device ID.
                if (!String.IsNullOrWhiteSpace(printerDeviceInfo.usbpath))
                {
                    this.usbPath = printerDeviceInfo.usbpath;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(printerDeviceInfo.USBDeviceID))
                    {
                        // Turns the instance ID into device-interface path form. For example
                        // USB\VID_1234&PID_5678\01 becomes \\?\USB#VID_1234&PID_5678#01 with the
                        // interface GUID appended. If both sources are blank, usbPath stays null.
                        string path = printerDeviceInfo.USBDeviceID.Replace("\\", "#");
                        this.usbPath = @"\\?\" + path + "#{" + Win32API.GUID_DEVINTERFACE_USBPRINT + "}";
                    }
                }
            }
        }
    }
}

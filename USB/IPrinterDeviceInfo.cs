/*
 * Enumerates Plug and Play entities through WMI and keeps those that
 * PrinterDeviceInfo.UpdateDetail accepts as USB printers. It then pairs them with device path
 * strings returned by Win32API.SearchDevices. GetConnectedPrinters wraps the WMI query and turns
 * any exception into null, and GetConnectedPrinters2 builds on it by matching each path against
 * each printer's USB device ID.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace USB
{
    public class IPrinterDeviceInfo
    {
        private string _allPrinterSql = "Select * From Win32_PnPEntity";

        public List<PrinterDeviceInfo> GetConnectedPrinters()
        {
                try
                {
                     var listPrinters = ManagementSearcherPrinter(_allPrinterSql);

                    return listPrinters;
                }
                catch (Exception)
                {
                    // Callers get null rather than an empty list on failure, and
                    // GetConnectedPrinters2 handles that the same way as finding no printers.
                    return null;
                }
            
        }


        private List<PrinterDeviceInfo> ManagementSearcherPrinter(string sql)
        {
            List<PrinterDeviceInfo> list = new List<PrinterDeviceInfo>();

            ManagementObjectCollection manageObjCollection = null;
            try
            {
                using (ManagementObjectSearcher objSearch = new ManagementObjectSearcher(sql))
                {

                    // The collection is read after the searcher's using block ends, and it is
                    // disposed separately in the finally block.
                    manageObjCollection = objSearch.Get();
                }

                foreach (ManagementBaseObject managementBaseObject in manageObjCollection)
                {
                    PrinterDeviceInfo deviceInfo = new PrinterDeviceInfo();

                    // Only entities that UpdateDetail accepts are kept: those with a name, a
                    // USBPRINT device ID and a parent ID starting with USB\.
                    if (deviceInfo.UpdateDetail(managementBaseObject))
                    {
                        list.Add(deviceInfo);

                    }
                }
            }
            finally
            {
                manageObjCollection?.Dispose();
            }
            return list;
        }

        public List<PrinterDeviceInfo> GetConnectedPrinters2()
        {
            List<PrinterDeviceInfo> listPrinter = new List<PrinterDeviceInfo>();
            List<string> usbList = Win32API.SearchDevices();

            var list = GetConnectedPrinters();

            foreach (var item in usbList)
            {
                PrinterDeviceInfo info = new PrinterDeviceInfo();
                // If the query failed or found nothing, each path becomes a placeholder entry
                // whose ID is the path itself.
                if (list != null && list.Count > 0)
                {
                    // A path matching several printers yields several entries, and a path matching
                    // none yields no entry.
                    foreach (var p in list)
                    {
                        // Backslashes become '#' before the case-insensitive substring test, so
                        // USB\VID_03F0&PID_6511\CN65AJ60T0 is looked for as
                        // USB#VID_03F0&PID_6511#CN65AJ60T0.
                        string print = p.USBDeviceID.Replace("\\", "#");
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            if (item.ToLower().Contains(print.ToLower()))
                            {
                                info = new PrinterDeviceInfo();
                                info.Name = p.Name;
                                info.UsbPort = p.UsbPort;
                                info.usbpath = item;
                                info.USBDeviceID = p.USBDeviceID;
                                listPrinter.Add(info);
                            }
                        }
                    }
                }
                else
                {
                    info.Name = "USB Printing Support";
                    info.UsbPort = "NULL";
                    info.usbpath = item;
                    info.USBDeviceID = item;
                    listPrinter.Add(info);
                }
            }

            return listPrinter;
        }
    }
}

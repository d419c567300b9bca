using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace USB
{
    public class PrinterDeviceInfo
    {
        /// <summary>
        /// Name of printer
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// DeviceID of printer/device via ManagementObject, look like USBPRINT\HP_DESKJET_3630_SERIES\7&2591F4FB&0&HPA8X000040611_C7&REV4_0
        /// </summary>
        public string DeviceID { get; private set; }
        /// <summary>
        /// Look like USB\VID_03F0&PID_6511\CN65AJ60T0
        /// </summary>
        public string USBDeviceID { get; set; }
        /// <summary>
        /// VID of device
        /// </summary>
        public string VID { get; }
        /// <summary>
        /// PID of device
        /// </summary>
        public string PID { get; }
        /// <summary>
        /// HardwareID of device
        /// </summary>
        private string[] HardwareID { get; set; }
        /// <summary>
        /// USB Port of device
        /// </summary>
        public string UsbPort { get; set; }
        /// <summary>
        /// Driver Name of device 
        /// </summary>
        public string DriverName { get; }

        /// <summary>
        /// Auto usb printing support
        /// </summary>
        internal bool IsAutoUSBPort { get; private set; }

        internal PrinterDeviceInfo()
        {

        }

        public string usbpath { get; set; }

        internal PrinterDeviceInfo(string vid, string pid, string driverName, bool isAutoUsbPort)
        {
            VID = vid;
            PID = pid;
            DriverName = driverName;
            IsAutoUSBPort = isAutoUsbPort;
        }

        /// <summary>
        /// Update printer detail. This correspond to Win32_PnPEntity.
        /// </summary>
        internal bool UpdateDetail(ManagementBaseObject printerObj)
        {
           // HardwareID is cast directly; the other properties become null when missing, and a
           // missing name makes the overload return false.
           return UpdateDetail(printerObj["Name"]?.ToString(), printerObj["DeviceID"]?.ToString(), (string[])printerObj["HardwareID"], printerObj["Description"]?.ToString(), printerObj["ClassGuid"]?.ToString());
        }

        internal bool UpdateDetail(string name, string deviceid, string[] hardwareid, string Description, string ClassGuid)
        {
            if (string.IsNullOrEmpty(name))
            {

                return false;
            }
            Name = name;
            DeviceID = deviceid;
            HardwareID = hardwareid;

            //Checking from usb device
            List<string> usbList = Win32API.SearchDevices();

            // DeviceID is not checked for null, so an entity with a name but no DeviceID throws
            // here, and GetConnectedPrinters then returns null.
            if (DeviceID.StartsWith("USBPRINT\\") && Win32API.TryGetDriverIdParent(DeviceID, out string usbHW))
            {
                if (usbHW.StartsWith("USB\\"))
                {
                    USBDeviceID = usbHW;
                    // The port is the text after the last '&' in the device ID, e.g.
                    // "...&0&HPA8X000040611_C7&REV4_0" gives "REV4_0".
                    UsbPort = DeviceID.Split('&').Last();
                    
                    // Returns true only when the parent is a USB device; on false, Name, DeviceID
                    // and HardwareID have already been overwritten.
                    return true;
                }
            }
            return false;
         
        }

        /// <summary>
        /// Update detail from another printer info with the same VID and PID
        /// </summary>
        internal bool UpdateDetail(PrinterDeviceInfo info)
        {
            // Matches on the "USB\VID_xxxx&PID_xxxx" prefix built from this object's VID and PID;
            // the serial part of the ID is ignored.
            if (info.USBDeviceID.Contains("USB\\VID_" + VID + "&PID_" + PID))
            {
                Name = info.Name;
                DeviceID = info.DeviceID;
                HardwareID = info.HardwareID;
                USBDeviceID = info.USBDeviceID;
                UsbPort = info.UsbPort;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if deviceid contains hardwareid
        /// </summary>
        /// <param name="hardwareid"></param>
        /// <returns></returns>
        internal bool ContainsHardwareID(string hardwareid)
        {
            // Requires an exact, case-sensitive match with one HardwareID entry, not a substring
            // match.
            return HardwareID != null && HardwareID.Contains(hardwareid);
        }

        /// <summary>
        /// Clear all value in object
        /// </summary>
        internal void ClearDetail()
        {
            Name = string.Empty;
            DeviceID = string.Empty;
            HardwareID = null;
            USBDeviceID = string.Empty;
            UsbPort = string.Empty;
        }

        /// <summary>
        /// Equal function by overriding, compare VID,PID,DriverName or DeviceID and USBDeviceID 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            PrinterDeviceInfo info = obj as PrinterDeviceInfo;
            if (info != null)
            {
                // Two objects are equal if either the VID (when set), PID and driver name match or
                // the DeviceID and USBDeviceID match, so equality is not transitive. GetHashCode is
                // not overridden, so hashed collections will not group equal objects.
                if ((VID != null && VID == info.VID && PID == info.PID && DriverName == info.DriverName) || (DeviceID == info.DeviceID && USBDeviceID == info.USBDeviceID))
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Get Unique Code of printer VID+PID+DriverName
        /// </summary>
        /// <returns></returns>
        public string GetUniqueCode()
        {
            // Joined without separators, so different VID, PID and driver name combinations can
            // produce the same code.
            return VID + PID + DriverName;
        }
    }
}

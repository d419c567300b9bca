namespace TicketPrinterTool
{
    /// <summary>
    /// Carries state read from one printer during a test. Which fields get filled depends on the
    /// model and the connection type.
    /// </summary>
    public class PrinterTestResultModel
    {
        /// <summary>
        /// The connection port used for the test.
        /// </summary>
        public string Port { get; set; }
        /// <summary>
        /// Serial number as read back from the device.
        /// </summary>
        public string sn { get; set; }
        /// <summary>
        /// Bluetooth MAC address, for wireless printers.
        /// </summary>
        public string  Mac { get; set; }

        /// <summary>
        /// 电量
        /// </summary>
        public int electricity { get; set; }

        /// <summary>
        /// 缺纸
        /// </summary>
        public int LossPaperState { get; set; }

        /// <summary>
        /// 固件版本号
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// int型固件版本号
        /// </summary>
        public int int_version { get; set; }

        /// <summary>
        /// 上盖状态1 开盖，0 合盖
        /// </summary>
        public int LidState { get; set; }


        /// <summary>
        /// 1ec s30p 机型  获取温度状态
        /// </summary>
        public int DevTemp { get; set; }


        /// <summary>
        /// 自动关机时间
        /// </summary>
        public byte AutoCloseTime { get; set; }


        /// <summary>
        /// 指令过热性能大于等于 3min最高温度
        /// </summary>
        public string AutoCloseTimeP3Max { get; set; }

        /// <summary>
        /// 打印机型号
        /// </summary>
        public string printerName  { get; set; }


        /// <summary>
        /// 部分打印机同时支持厚薄纸
        ///FuncType=H-薄纸打印
        ///;
        ///FuncType=HS-薄纸打印;厚纸打印
        /// </summary>
        public string FuncType { get; set; }


        /// <summary>
        /// M108T
        /// </summary>
        public string M108Tsensor { get; set; }

        /// <summary>
        /// M108 DAC
        /// </summary>
        public double M108T_DAC { get; set; }


        /// <summary>
        /// sensor 探头值
        /// </summary>
        public double sensor_value { get; set; }

        /// <summary>
        /// 部分型号 缺纸检测完 备份上一次的值
        /// </summary>
        public string lackPaperLearn { get; set; }

        /// <summary>
        /// 部分型号 缺纸检测完 备份上一次的值
        /// </summary>
        public string lackPaperLearn2 { get; set; }




        /// <summary>
        /// 返回值
        /// </summary>
        public byte[] data { get; set; }

        /// <summary>
        /// 发送的类型 98或99
        /// </summary>
        public string commandType { get; set; }



        //////////////蓝牙数据///////////
        /// <summary>
        /// 蓝牙名称
        /// </summary>
        public string BluetoothName { get; set; }

        /// <summary>
        /// 蓝牙 dip
        /// </summary>
        public int dpi { get; set; }

        /// <summary>
        /// 打印机是否连接
        /// </summary>
        public bool isConnect { get; set; }
    }
}

/*
 * Per-printer settings: flags that choose how UsbHelper builds its query commands, and a command
 * type string that defaults to "0".
 */
namespace TicketPrinterTool
{
    public class UsbParaModel
    {
        private string _commandType = "0";
        public bool bXFPT41 { get; set; }
        public bool bP3Max { get; set; }
        public bool bSN_15 { get; set; }
        public bool bBox { get; set; }
        public string FuncType { get; set; }
        public string sn_qz { get; set; }
        public string commandType
        {
            get
            {
                return _commandType;
            }
            set
            {
                // Assigning null restores "0" instead of storing null.
                _commandType = value ?? "0";
            }
        }
        /// <summary>
        /// 显示内容
        /// </summary>
        public bool ShowDataReceived { get; set; }
    }
}

namespace TicketPrinterTool
{
    /// <summary>
    /// Static, so one command type is shared by the whole process.
    /// </summary>
    public class Global
    {
        /// <summary>
        /// 指定命令类型  58 或 80
        /// </summary>
        public static string commandType { get; set; } = "4";
    }
}

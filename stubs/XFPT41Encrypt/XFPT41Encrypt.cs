// Stand-in for the XFPT41 printer's command encryption, which is not available here:
// SetEncryptCommand hands the command back unchanged.
namespace Tool
{
    /// <summary>
    /// XFPT41 指令加密（替身：不加密）
    /// </summary>
    public class XFPT41Encrypt
    {
        /// <summary>
        /// 返回原指令
        /// </summary>
        public byte[] SetEncryptCommand(byte[] command)
        {
            return command;
        }
    }
}

namespace Tool
{
    /// <summary>
    /// CRC32校验
    /// </summary>
    public class CRC32Helper
    {
        /// <summary>
        /// 反射CRC32（多项式 0xEDB88320），寄存器初值为 seed，结果取反；返回8位大写16进制字符串
        /// </summary>
        /// <param name="seed">寄存器初值</param>
        /// <param name="bytes">数据</param>
        /// <returns></returns>
        public static string GetHexStringCRC32_3(uint seed, byte[] bytes)
        {
            uint crc = seed;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (~crc).ToString("X8");
        }
    }
}

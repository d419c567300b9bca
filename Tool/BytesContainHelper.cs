namespace Tool
{
    /// <summary>
    /// 字节数组包含判断
    /// </summary>
    public class BytesContainHelper
    {
        /// <summary>
        /// src 中是否包含 pattern，index 为第一次出现的位置，没有时为 -1
        /// </summary>
        public static bool IsContains(byte[] src, byte[] pattern, out int index)
        {
            for (index = 0; index <= src.Length - pattern.Length; index++)
            {
                int i = 0;
                while (i < pattern.Length && src[index + i] == pattern[i])
                {
                    i++;
                }
                if (i == pattern.Length)
                {
                    return true;
                }
            }
            index = -1;
            return false;
        }

        /// <summary>
        /// src 中是否包含 pattern
        /// </summary>
        public static bool CheckByteArrayContainsSequence(byte[] src, byte[] pattern)
        {
            int index;
            return IsContains(src, pattern, out index);
        }
    }
}

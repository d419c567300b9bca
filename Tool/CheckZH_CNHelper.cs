using System.Text;

namespace Tool
{
    /// <summary>
    /// 中文判断
    /// </summary>
    public class CheckZH_CNHelper
    {
        /// <summary>
        /// 判断是否是中文：在系统默认编码中占两个字节
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static bool IsHanZi(string ch)
        {
            byte[] array = Encoding.Default.GetBytes(ch);
            if (array.Length == 2)
            {
                return true;
            }

            return false;
        }
    }
}

/*
 * Holds one string-to-string dictionary shared process-wide through a static field.
 */
using System.Collections.Generic;

namespace TKControlLibrary.TKConfigControl
{
    public class ItemDict
    {
        public static Dictionary<string, string> my_dict = new Dictionary<string, string>(); // 静态类型变量，可以直接通过类名使用，每次调用返回同一内存地址
    }
}

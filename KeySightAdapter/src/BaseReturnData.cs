/*
 * Carries the outcome of one instrument call: HasError and Log report failure, and whichever value
 * field fits that call holds the result, with reference fields starting empty rather than null.
 */
using System.Collections.Generic;

namespace KeySightAdapter
{
    /// <summary>
    /// 基础类
    /// </summary>
    public class BaseReturnData
    {
        public float FloatValue;
        //返回日志
        public string Log = string.Empty;

        //返回错误bool值 ，true=出现错误，false=正常
        public bool HasError;
        //存放返回的int值
        public int IntValue;
        public bool BoolValue;
        //返回字符穿
        public string StringValue = "";
        //对象返回数据
        public object ObjectValue = new object();
        //返回字节流
        public byte[] ByteArray = new byte[0];

        //存放的字符串列表
        public List<string> StringList = new List<string>();

        //存放的对象
        public List<object> ObjectList = new List<object>();
    }
}

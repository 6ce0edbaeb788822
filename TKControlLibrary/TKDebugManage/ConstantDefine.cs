namespace TKControlLibrary.TKDebugManage
{
    /// <summary>
    /// 程序中用到的常量
    /// </summary>
    public static class ConstantDefine
    {
        /// <summary>
        /// 串口支持的波特率，调试界面默认选中第三项(9600)
        /// </summary>
        public static int[] SupportBaudRate = { 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        /// <summary>
        /// 芯片最多的触控通道数；KeyPressData按位表示通道，int最多用31位
        /// </summary>
        public const int MaxChannel = 31;
    }
}

using System.Collections.Generic;

namespace TKControlLibrary.TKDebugManage
{
    /// <summary>
    /// 互动调试共用的参数，全程序只有一个实例
    /// </summary>
    public class SelfAdaptionDebug
    {
        private static readonly SelfAdaptionDebug instance = new SelfAdaptionDebug();

        /// <summary>
        /// 统一灵敏度滑动条的值，1-17，8为基准
        /// </summary>
        public static int Slider_num = 8;

        /// <summary>
        /// 每个通道的灵敏度滑动条的值，键为"channel"+通道序号
        /// </summary>
        public static Dictionary<string, int> channelToThresholdSlider = new Dictionary<string, int>();

        private SelfAdaptionDebug()
        {
        }

        public static SelfAdaptionDebug GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 互动界面的调试器
        /// </summary>
        public Debugger Debugger { get; set; }

        /// <summary>
        /// 触控按键个数
        /// </summary>
        public int ChannelNumber { get; set; }

        /// <summary>
        /// 参与调试的通道序号
        /// </summary>
        public List<int> Channels { get; } = new List<int>();

        /// <summary>
        /// 每个通道序号的门限
        /// </summary>
        public Dictionary<int, int> channelToThreshold = new Dictionary<int, int>();

        /// <summary>
        /// 灵敏度数据
        /// </summary>
        public double Threshold { get; set; }

        /// <summary>
        /// 按键去抖次数；加上灵敏度偏移(-7~+9)后仍须是一个字节
        /// </summary>
        public int Debounce { get; set; } = 10;

        /// <summary>
        /// 点击了自适应按钮的通道名称
        /// </summary>
        public string ChannelString { get; set; }
    }
}

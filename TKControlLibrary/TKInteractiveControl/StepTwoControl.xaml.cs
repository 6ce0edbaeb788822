/*
 * Shows a pin image of the chip currently held in TKStart.tKChipItem and hosts a ChannelSetControl
 * built on the given Debugger and SelfAdaptionDebug. Start messages raised by that channel control
 * are relayed through this control's own setstartmsg event, and InitDefaultValue and Init pass
 * straight through to it.
 */
using System.Windows;
using System.Windows.Controls;
using TKControlLibrary.TKConfigControl;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// StepTwoControl.xaml 的交互逻辑
    /// </summary>
    public partial class StepTwoControl : UserControl
    {
        private ChipImageControl chipimage;
        private ChannelSetControl channelSettingControl_selfAdaption;

        private Debugger debuggertwo;
        private SelfAdaptionDebug selfAdaptionDebugTwo;

        public delegate void Setstartmsg(string str);

        public event Setstartmsg setstartmsg;
        public StepTwoControl(SelfAdaptionDebug selfAdaptionDebug, Debugger debugger)
        {
            InitializeComponent();
            selfAdaptionDebugTwo = selfAdaptionDebug;
            debuggertwo = debugger;
            chipimage = new ChipImageControl(TKStart.tKChipItem.ChipShape, TKStart.tKChipItem.PinNum, TKStart.tKChipItem.ChipItemName, TKStart.tKChipItem.dicLocation);
            pin_canvas.Children.Add(chipimage);

            channelSettingControl_selfAdaption = new ChannelSetControl(debuggertwo, selfAdaptionDebugTwo);
            channelSettingControl_selfAdaption.setstartmsg += ChannelSettingControl_selfAdaption_setstartmsg;
            btnkey_grid.Children.Add(channelSettingControl_selfAdaption);
            // Makes this instance reachable through the static ChannelSetControl.channel; a later
            // StepTwoControl replaces it.
            ChannelSetControl.channel = channelSettingControl_selfAdaption;
        }
        public void imageInit()
        {
            // Drops the old image and builds a new one from whatever chip TKStart.tKChipItem holds
            // at call time.
            pin_canvas.Children.Clear();
            chipimage = new ChipImageControl(TKStart.tKChipItem.ChipShape, TKStart.tKChipItem.PinNum, TKStart.tKChipItem.ChipItemName, TKStart.tKChipItem.dicLocation);
            pin_canvas.Children.Add(chipimage);
        }
        private void ChannelSettingControl_selfAdaption_setstartmsg(string str)
        {
            // Relays the text unchanged to this control's subscribers.
            setstartmsg(str);
        }
        public void InitDefaultValue(int threshold, int minValue, int maxValue)
        {
            channelSettingControl_selfAdaption.InitDefaultValue(threshold, minValue, maxValue);
        }

        internal void Init(string title, string prefix, int max_count, int default_count, string[] ports)
        {
            channelSettingControl_selfAdaption.Init(title, prefix, max_count, default_count, ports);
        }
    }
}

/*
 * Guides interactive touch-key tuning. Each chip channel gets a tile, and configured channels are
 * highlighted. A background task reads filter values from the serial debugger, first with nothing
 * touching the panel to get idle averages, then repeatedly finds the pressed channel and sets its
 * threshold to half its average press rise. Thresholds live in
 * selfAdaptionDebugThree.channelToThreshold. Slider offsets scale them before they go to the chip
 * as RT and RU frames, into an XML settings file, or into a generated tkm_config.h. Idle averages
 * must exist before press detection, which indexes them by list position. Afterwards a 10 ms timer
 * mirrors debugger.KeyPressData onto the tiles.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;  

using System.Windows.Media;

using System.Windows.Threading;
using TKControlLibrary.TKDebugManage;

using System.Linq;
using Microsoft.Win32;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using TKControlLibrary.TKConfigControl;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

using TKChipClassLibrary;

namespace TKControlLibrary.TKInteractiveControl
{
 
    public partial class StepThreeControl : UserControl
    {

        /// <summary>
        /// Scratch results: the last idle average, the last pressed average and the last derived
        /// threshold. Each is overwritten on every computation; the lists below keep the
        /// per-channel values.
        /// </summary>
        private int filterWithoutPress;
        private int filterWithPress;
        private int threshold;
    
        /// <summary>
        /// Press rises collected by getFilterTwoStabilizationPress. The list is replaced by a new
        /// one on each call and averaged by GetStabilizationData.
        /// </summary>
        private List<int> StabilizationPress_list;
        /// <summary>
        /// True while the slider area is expanded to 200 px; btn_fold_image_Click flips it.
        /// </summary>
        private bool isfold = false;
        public string ExePath { get; set; }
      
        /// <summary>
        /// Shared tuning state: the configured chip channels (Channels), per-position thresholds,
        /// channel count, debounce, and the debugger used for CMD_FILTER reads.
        /// </summary>
        private SelfAdaptionDebug selfAdaptionDebugThree;
        /// <summary>
        /// Debugger used for the firmware channel-count check and for the live key view
        /// (KeyPressData, Start, Break).
        /// </summary>
        private Debugger debugger;
        /// <summary>
        /// These three lists are kept parallel to selfAdaptionDebugThree.Channels, so index i
        /// always refers to Channels[i]. The idle list is filled once per run; the other two are
        /// filled on each detection attempt.
        /// </summary>
        List<int> filterWithPress_list = new List<int>();
        List<int> filterWithoutPress_list = new List<int>();
        List<int> filterdifference_list = new List<int>();
        
        /// <summary>
        /// Drives SwitchLights while the press view is on. It ticks on the UI thread, so its tile
        /// updates need no marshalling.
        /// </summary>
        private DispatcherTimer timer_light = new DispatcherTimer();
    
        /// <summary>
        /// Key bit mask seen on the previous tick; bit i belongs to the tile whose number is i.
        /// </summary>
        private int light_state = 0;
    
        /// <summary>
        /// Warnings gathered during one tuning run. They are cleared when the run starts and shown
        /// by debugger_report_Click.
        /// </summary>
        DebugReport report = new DebugReport();

        /// <summary>
        /// Selects the first application choice on the shared chip object and keeps the debugger
        /// and settings. The timer is wired here but stays off; StartSwitch enables it.
        /// </summary>
        public StepThreeControl(SelfAdaptionDebug selfAdaptionDebug,Debugger debugger1)
        {
            InitializeComponent();
            TKStart.tKChip.SelectedTKApplication=  TKStart.tKChip.ApplicationChoice[0];
            debugger = debugger1;
            this.selfAdaptionDebugThree = selfAdaptionDebug;
            timer_light.Tick += Timer_light_Tick;
            timer_light.IsEnabled = false;
         }

        /// <summary>
        /// Rebuilds the tiles and per-channel sliders from scratch, so calling it again does not
        /// duplicate children. Configured channels are matched by tile number but named by list
        /// position: with Channels = [3, 5], tile 3 takes the name stored under TK_Channel0 and
        /// tile 5 the name under TK_Channel1. GetStabilizationData later finds tiles by exactly
        /// these names.
        /// </summary>
        public void Init() {
            Channel_WrapPanel.Children.Clear();
            Sliders_StackPanel.Children.Clear();
            //根据芯片通道数及模板参数选择互动调试通道  
            for (int i = 0; i < TKStart.tKChip.TKChannelNumber; i++) {
                //添加通道
                InteractiveChannelControl interactiveChannelControl=new InteractiveChannelControl();       
                interactiveChannelControl.Init(i,i);
                interactiveChannelControl.Margin =new Thickness(80,10,0,3);
              
                Channel_WrapPanel.Children.Add(interactiveChannelControl);
            }
            foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
            {       //加载设置好的通道
                for (int i = 0; i < selfAdaptionDebugThree.Channels.Count; i++) {

                    if (selfAdaptionDebugThree.Channels[i] == Convert.ToInt32(interactiveChannelControl.TK_num.Content)) {
                        interactiveChannelControl.now_image = InteractiveChannelControl.imagestate.selected;
                        interactiveChannelControl.Setimage();

                        // The key uses i, the position in Channels, not the tile number.
                        string itemname = ItemDict.my_dict["TK_Channel" + i.ToString() ];
                        interactiveChannelControl.SetTKname(itemname);                   
                    }
                }
            }
            //添加滑动条的下半部分
            if (selfAdaptionDebugThree.Channels.Count != 0) {
                // Adds one slider per configured channel, named "channel0", "channel1" and so on.
                // These names are the keys into SelfAdaptionDebug.channelToThresholdSlider used
                // when importing and when building thresholds.
                for (int i = 0; i < selfAdaptionDebugThree.Channels.Count; i++) {
                    SliderItemControl sliderItemControl = new SliderItemControl();                      
                    sliderItemControl.Channel_name.Content = ("channel" +i.ToString());
                    // 8 is the neutral step: its offset 8 - 8 = 0 gives a scale factor of 1 in
                    // CreateDataTKThreshold and createButtonSetting.
                    sliderItemControl.SingleChanel_Slider.Value = 8;
                    sliderItemControl.Margin = new Thickness(0,5,0,0);
                    Sliders_StackPanel.Children.Add(sliderItemControl); 
                }
              
            }
        }
        /// <summary>
        /// Makes the shared slider snap to its ticks.
        /// </summary>
        public void InitSlider() {
          
            AllChanel_Slider.IsSnapToTickEnabled = true;
        }

        /// <summary>
        /// Fills the header with one column group per full 250 px of ActualWidth, truncating. A
        /// width of 760 px gives 3 groups, and a width of 250 px or less leaves the header empty
        /// after the Clear.
        /// </summary>
        private void SetTitle()
        { // 安装窗口大小，添加标题栏 
            this.title_three.Children.Clear();
            if ((int)ActualWidth>250) {
                int n = (int)ActualWidth / 250;
                for (int i = 0; i < n; i++)
                {
                   WrapPanel wrapPanel = new WrapPanel();
                    Label label1 = new Label();
                    label1.Content = "TK_channel";
                    Label label2 = new Label();
                    label2.Content = "按键通道";
                    Label label3 = new Label();
                    label3.Content = "调试结果";
                    label3.Margin = new Thickness(15, 0, 0, 0);
                    wrapPanel.Children.Add(label1);
                    wrapPanel.Children.Add(label2);
                    wrapPanel.Children.Add(label3);
                    wrapPanel.Margin = new Thickness(90, 10, 10, 10);
                    title_three.Children.Add(wrapPanel);
                }        
            }
    
        }


        /// <summary>
        /// Runs its checks in order and stops at the first failure: serial port open, firmware
        /// channel count readable, and that count equal to the number of configured channels. The
        /// button's own caption doubles as the busy flag, because Interactivedebug sets it while
        /// running and restores it when it finishes.
        /// </summary>
        private async void btn_Interactive_debug_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Content.ToString() == "正在调试")
            {
             
                return;
            }

            if (!TKStart.com_start) {
                MessageBox.Show("串口未打开！");
                return;
            }
            if (!debugger.ReadChannelCount())
            {
                MessageBox.Show("无法获取芯片通道");
                return;
            }
            if (debugger.ChannelCount != selfAdaptionDebugThree.Channels.Count)
            {
                MessageBox.Show("固件通道数与互动调试设置不匹配");
                return;
            }
            // The press view is stopped first so its timer does not overwrite tile images while
            // tuning marks them.
            Close_SwitchLights();//取消识别

            // Counts tiles already marked success. Only when every configured channel has
            // succeeded are those tiles reset to selected, so a completed run starts over. After a
            // partial run the finished channels keep their result, and only the rest are measured
            // again.
            int success_count = 0;
            Channel_WrapPanel.Dispatcher.Invoke(() => {
                foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                {
                    if (interactiveChannelControl.now_image == InteractiveChannelControl.imagestate.success)
                    {
                        success_count++;
                    }
                }
            });
            if (success_count == selfAdaptionDebugThree.Channels.Count)
            {
                Channel_WrapPanel.Dispatcher.Invoke(() => {
                    //复位按钮调试状态
                    foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                    {
                        if (selfAdaptionDebugThree.Channels.Contains(Convert.ToInt32(interactiveChannelControl.TK_num.Content.ToString())))
                        {
                            interactiveChannelControl.SetThreshold("");
                            interactiveChannelControl.now_image = InteractiveChannelControl.imagestate.selected;
                            interactiveChannelControl.Setimage();

                        }
                    }
                });
            }
            // getFilterTwoSecondsPress appends to this list, so it must start empty for its
            // indices to match Channels.
            filterWithoutPress_list.Clear();
            // The measurement waits for many seconds, so it runs on a pool thread; every UI change
            // inside it goes through Dispatcher.Invoke.
            await Task.Run(() =>
            {
                Interactivedebug();

            });

        }
        /// <summary>
        /// Marshals the status text to the UI thread and blocks the caller until it is shown; every
        /// message is drawn in red.
        /// </summary>
        public void set_txt(string str)
        {
            selfAdaptionInstruction_txt.Dispatcher.Invoke(() =>
            {
                this.selfAdaptionInstruction_txt.Content = str;
                this.selfAdaptionInstruction_txt.Foreground = Brushes.Red;

            });
        }
        //互动调试流程
        public void Interactivedebug()
        {              
            // Runs the whole tuning sequence on the worker thread. It allows 3 s with nothing
            // touching the panel, then takes 2 s of idle samples and gives 3 s for the user to
            // place a finger. Detection rounds then repeat until every configured channel is
            // marked success or three consecutive rounds fail. debugger_report is disabled at the
            // start and re-enabled only on the completion path.
            if (selfAdaptionDebugThree.Channels.Count == 0) {
                set_txt("未配置互动调试通道，请重新配置");
                return;
            }
            btn_Interactive_debug.Dispatcher.Invoke(() =>
            {
                this.debugger_report.IsEnabled = false;
            });
            report.Messages.Clear();//清空调试错误
            btn_Interactive_debug.Dispatcher.Invoke(() => {
                this.btn_Interactive_debug.Content = "正在调试";
            }); 
            set_txt("在下一个提示前不要放置任何物体在面板之上");
            DateTime dateTime = DateTime.Now;
            TimeSpan timeSpan;
            // Spins on DateTime.Now until 3000 ms pass, holding the worker thread; the other waits
            // below work the same way.
            do timeSpan = DateTime.Now - dateTime; while (timeSpan.TotalMilliseconds < 3000);//延时3秒
            set_txt("正在获取所有通道静态值，请稍等...");
           
            if (getFilterTwoSecondsPress()) //获取稳定的无按压静态值
            {
               set_txt("获取完毕！！请将手指放置在对应按键感应面的垂直方向上。");
                DateTime dateTime1 = DateTime.Now;
                TimeSpan timeSpan1;
                do timeSpan1 = DateTime.Now - dateTime1; while (timeSpan1.TotalMilliseconds < 3000);//延时3秒
                int exceptSelectCount = selfAdaptionDebugThree.Channels.Count;//预期获取数量                          
                bool isNoData = false;
                // Each pass recounts the success tiles, so a detection that hit an already
                // finished channel does not reduce the work left.
                while (exceptSelectCount > 0)
                {
                    filterWithPress_list.Clear();//将按压稳定值表清空                                               
                    filterdifference_list.Clear();//偏移表清空
                    int success_count = 0;
                    Channel_WrapPanel.Dispatcher.Invoke(() => {
                        foreach (object interactiveChannelControl in Channel_WrapPanel.Children)
                        {
                            if (((InteractiveChannelControl)interactiveChannelControl).now_image == InteractiveChannelControl.imagestate.success)
                            {
                                success_count++;
                            }
                        }
                    });
             
                    exceptSelectCount = selfAdaptionDebugThree.Channels.Count-success_count;
                    // Up to three failed detections are allowed per pass. A successful detection
                    // sets recount to -1 to leave the inner loop, and the outer loop starts a new
                    // pass with a fresh count of three. With two channels, the first success
                    // leaves one remaining and the next pass retries. Three failures in a row take
                    // recount through 3, 2, 1, 0 and set isNoData.
                    int recount = 3;
                    while (recount > 0 && exceptSelectCount != 0)
                    {
                        if (GetStabilizationData())
                        {
                            DateTime dateTimeData = DateTime.Now;
                            TimeSpan timeSpanData;
                            do timeSpanData = DateTime.Now - dateTimeData; while (timeSpanData.TotalMilliseconds < 1000);
                            recount = -1;
                            success_count = 0;
                            Channel_WrapPanel.Dispatcher.Invoke(() => {
                                foreach (object interactiveChannelControl in Channel_WrapPanel.Children)
                                {
                                    if (((InteractiveChannelControl)interactiveChannelControl).now_image == InteractiveChannelControl.imagestate.success)
                                    {
                                        success_count++;
                                    }
                                }
                            });
                            exceptSelectCount = selfAdaptionDebugThree.Channels.Count - success_count;
                            if (exceptSelectCount > 0)
                            {
                                DateTime dateTime2 = DateTime.Now;
                                TimeSpan timeSpan2;
                                do timeSpan2 = DateTime.Now - dateTime2; while (timeSpan2.TotalMilliseconds < 1000);
                                set_txt("3秒后进行下一个检测");

                            }
                            else {
                                // Reached when no configured channel is left without success;
                                // restores the start caption and enables the report button.
                                set_txt("阈值调试完成可继续进行灵敏度调试");
                                btn_Interactive_debug.Dispatcher.Invoke(() => {
                                    this.btn_Interactive_debug.Content = "启动调试";

                                });
                                btn_Interactive_debug.Dispatcher.Invoke(() => {
                                    this.debugger_report.IsEnabled = true;

                                });
                                
                            }

                        }
                        else
                        {
                            recount--;
                            DateTime dateTime2 = DateTime.Now;
                            TimeSpan timeSpan2;
                            do timeSpan2 = DateTime.Now - dateTime2; while (timeSpan2.TotalMilliseconds < 2000);
                            if (recount > 0)
                            {
                                set_txt("2秒后将重新监听按键数值");
                            }
                            else {
                                // Third consecutive failure: isNoData ends the outer loop below,
                                // and the start caption is restored so the button accepts clicks
                                // again.
                                set_txt("未检测到数据，请重新启动调试");
                                isNoData = true;
                                btn_Interactive_debug.Dispatcher.Invoke(() => {
                                    this.btn_Interactive_debug.Content = "启动调试";

                                });
                            }


                        }
                    }
                    if (isNoData) { break; }//数据获取失败，推出循环
                }//while 退出确定调试完毕                
            }
            else
            {
                // Idle averages could not be taken, so no press detection is attempted.
                set_txt("未成功获取稳定的无按压值");
                btn_Interactive_debug.Dispatcher.Invoke(() => {
                    this.btn_Interactive_debug.Content = "启动调试";

                });
            }//无按压值获取失败函数
        }
        /// <summary>
        /// Runs one detection round. It pauses 2 s, counts down 3-2-1 at one second each, and
        /// samples for 1 s to pick the channel with the largest rise over idle. It then samples
        /// that channel for 3 s. The threshold is half the mean of the kept rises, with integer
        /// division at each step: rises 200, 220 and 241 give 661 / 3 = 220, then 220 / 2 = 110.
        /// Returns true whenever a stable press was measured, even if the channel had already
        /// succeeded and nothing was stored.
        /// </summary>
        public bool GetStabilizationData()
        {


            DateTime da = DateTime.Now;
            TimeSpan ts_da;
            do ts_da = DateTime.Now - da; while (ts_da.TotalMilliseconds < 2000);
            set_txt("倒计时：3");

            DateTime dd = DateTime.Now;
            TimeSpan ts_dd;
            do ts_dd = DateTime.Now - dd; while (ts_dd.TotalMilliseconds < 1000);
            set_txt("倒计时：2");

            DateTime dt = DateTime.Now;
            TimeSpan ts_dt;
            do ts_dt = DateTime.Now - dt; while (ts_dt.TotalMilliseconds < 1000);
            set_txt("倒计时：1");

            DateTime d = DateTime.Now;
            TimeSpan ts_d;
            do
                ts_d = DateTime.Now - d;
            while (ts_d.TotalMilliseconds < 1000);
            set_txt("开始检测按压。");
            int chenel_no = 0;
            int TK_ButtonKey_no = 0;
            int base_value = 0;
            //通道id
            if (getFilterOneSecondsPress(out chenel_no, out TK_ButtonKey_no, out base_value))
            {
                Channel_WrapPanel.Dispatcher.Invoke(() => {
                    foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                    {
                        // Tiles are found by the name Init gave them from the list position, so
                        // chenel_no (a position in Channels, not a chip channel) identifies the
                        // tile.
                        if (interactiveChannelControl.TK_channel_name.Content.ToString() == ItemDict.my_dict["TK_Channel" + chenel_no.ToString()])
                        {
                            if (interactiveChannelControl.now_image == InteractiveChannelControl.imagestate.selected)//防止某些服了的编写的固件造成意外覆盖
                            {
                                interactiveChannelControl.SetThreshold("正在调试");
                            }
                        }
                    }
                });

                if (getFilterTwoStabilizationPress(chenel_no, base_value))
                {
                    set_txt("收集数据完成");
                    int sum = 0;
                    for (int i = 0; i < StabilizationPress_list.Count; i++)
                    {
                        sum += StabilizationPress_list[i];
                    }
                    // The list is not empty here, because getFilterTwoStabilizationPress returns
                    // true only when it kept at least one sample.
                    threshold = sum / StabilizationPress_list.Count / 2;//稳定按压值

                    // is_selected becomes true only if a tile went from selected to success in
                    // this round, and it gates the store below.
                    bool is_selected = false;
                    Channel_WrapPanel.Dispatcher.Invoke(() => {
                        foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                        {
                            if (interactiveChannelControl.TK_channel_name.Content.ToString() == ItemDict.my_dict["TK_Channel" + chenel_no.ToString()])
                            {
                                if (interactiveChannelControl.now_image == InteractiveChannelControl.imagestate.selected)//防止某些服了的编写的固件造成意外覆盖
                                {
                                    interactiveChannelControl.SetThreshold("已完成");
                                    interactiveChannelControl.now_image = InteractiveChannelControl.imagestate.success;
                                    interactiveChannelControl.Setimage();
                                    is_selected = true;
                                }
                            }
                        }
                    });                  
                    // Thresholds are stored by list position, matching how the config commands and
                    // the header read them back. A channel that has already succeeded keeps its
                    // threshold.
                    if (is_selected)
                    {
                        selfAdaptionDebugThree.channelToThreshold[chenel_no] = threshold;
                    }
                    return true;

                }
                else
                {
                    // Clears the in-progress mark set above; break stops at the first tile with
                    // that name.
                    Channel_WrapPanel.Dispatcher.Invoke(() => {
                        foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                        {
                            if (interactiveChannelControl.TK_channel_name.Content.ToString() == ItemDict.my_dict["TK_Channel" + chenel_no.ToString()])
                            {
                                interactiveChannelControl.SetThreshold("");
                                break;
                            }
                        }
                    });
                    set_txt("未检测稳定的按压数据");
                    return false;
                }
            }
            else
            {
                set_txt("未获取到所有通道中的最大值");
                return false;
            } //按压最大值获取失败
        }
       
        //获取无按压稳定数据
        private bool getFilterTwoSecondsPress()
        {
            // Collects 2 s of idle readings for every configured channel. Each CMD_FILTER reply
            // holds big-endian 16-bit values, with chip channel c at bytes 2c and 2c+1: for
            // channel 3, bytes 0x12 and 0x34 give 0x1234 = 4660. Failed commands are skipped. For
            // each channel it tracks the sum, count, maximum and minimum, then appends the integer
            // mean to filterWithoutPress_list.
            ChanelValueModule[] chanelValue = new ChanelValueModule[selfAdaptionDebugThree.Channels.Count];
            for (int i = 0; i < selfAdaptionDebugThree.Channels.Count; i++) {
                chanelValue[i] = new ChanelValueModule();
            }
            DateTime _dateTime = DateTime.Now;
            while ((DateTime.Now - _dateTime).TotalMilliseconds < 2000)
            {
                byte[] data1 = new byte[0];
                if (selfAdaptionDebugThree.Debugger.SendCommand(Debugger.CMD_FILTER, out data1))
                {
                    for (int i = 0; i < selfAdaptionDebugThree.Channels.Count; i++) {
                        chanelValue[i].FilterValue = (data1[selfAdaptionDebugThree.Channels[i] * 2] << 8) + data1[selfAdaptionDebugThree.Channels[i] * 2 + 1];

                        if (chanelValue[i].MaxFilter < chanelValue[i].FilterValue)
                        {
                            chanelValue[i].MaxFilter = chanelValue[i].FilterValue;
                        }
                        if (chanelValue[i].MinFilter > chanelValue[i].FilterValue)
                        {
                            chanelValue[i].MinFilter = chanelValue[i].FilterValue;
                        }
                        chanelValue[i].FilterCount++;
                        chanelValue[i].FilterSum += chanelValue[i].FilterValue;
                    }
                }
            }
            for (int i = 0; i < selfAdaptionDebugThree.Channels.Count; i++) {
                int mvalue = chanelValue[i].MaxFilter - chanelValue[i].MinFilter;
                // A spread above 20 counts as unstable idle data and is reported under the list
                // index i; the average is still used.
                if (mvalue > 20)
                {
                    report.AddMessage(ReportMessage.MessageType.Stable1, i, mvalue);
                }
                // A channel with no samples adds nothing to the list. The list then becomes
                // shorter than Channels, and the result below is false.
                if (chanelValue[i].FilterCount != 0)
                {
                    filterWithoutPress = chanelValue[i].FilterSum / chanelValue[i].FilterCount;//stable
                    filterWithoutPress_list.Add(filterWithoutPress);
                    // Averages outside 1000 to 10000 are reported as implausible but kept.
                    if (filterWithoutPress < 1000 || filterWithoutPress > 10000)
                    {
                        report.AddMessage(ReportMessage.MessageType.Rational, i, filterWithoutPress);
                    }
                }
            }

            // Every configured channel needs its idle average, because later lookups index the
            // list by position.
            return filterWithoutPress_list.Count == selfAdaptionDebugThree.Channels.Count;
        }
        //获取静态值
        private bool getFilterOneSecondsPress(out int chenel_no, out int TK_ButtonKey_no, out int base_value)
        {

            // The outputs are set to 0 first, so a false return leaves chenel_no, TK_ButtonKey_no
            // and base_value at 0.
            chenel_no = 0;
            TK_ButtonKey_no = 0;
            base_value = 0;
            // A retry after a failed detection starts from empty lists, so its indices line up
            // with Channels again.
            filterWithPress_list.Clear();
            filterdifference_list.Clear();
            // Samples every configured channel for 1 s, decoding replies as in the idle pass. Each
            // successful reply updates all channels, so their sample counts are equal, and the
            // false return below means no reply arrived at all.
            ChanelValueModule[] chanelValue = new ChanelValueModule[selfAdaptionDebugThree.Channels.Count];
            for (int i = 0; i < selfAdaptionDebugThree.Channels.Count; i++)
            {
                chanelValue[i] = new ChanelValueModule();
            }
            DateTime _dateTime = DateTime.Now;
            while ((DateTime.Now - _dateTime).TotalMilliseconds < 1000)
            {
                byte[] data1 = new byte[0];
                if (selfAdaptionDebugThree.Debugger.SendCommand(Debugger.CMD_FILTER, out data1))
                {
                    for (int i = 0; i < selfAdaptionDebugThree.Channels.Count;i++)
                    {
                        chanelValue[i].FilterValue = (data1[selfAdaptionDebugThree.Channels[i] * 2] << 8) + data1[selfAdaptionDebugThree.Channels[i] * 2 + 1];
                        if (chanelValue[i].MaxFilter< chanelValue[i].FilterValue)
                        {
                            chanelValue[i].MaxFilter = chanelValue[i].FilterValue;
                        }
                        if (chanelValue[i].MinFilter > chanelValue[i].FilterValue)
                        {
                            chanelValue[i].MinFilter = chanelValue[i].FilterValue;
                        }
                        chanelValue[i].FilterCount++;
                        chanelValue[i].FilterSum += chanelValue[i].FilterValue;
                    }
                }
            }
            for (int i = 0; i < selfAdaptionDebugThree.Channels.Count; i++)
            {
                if (chanelValue[i].FilterCount != 0)
                {
                    filterWithPress = chanelValue[i].FilterSum / chanelValue[i].FilterCount;//stable
                    filterWithPress_list.Add(filterWithPress);
                    
                }
                else
                {
                    return false;
                }

            }

        
                for (int i = 0; i < selfAdaptionDebugThree.Channels.Count; i++)
                {
                // Takes each channel's rise over its own idle mean. This relies on
                // filterWithoutPress_list holding one entry per configured channel, which
                // getFilterTwoSecondsPress guarantees when it returns true.
                filterdifference_list.Add(filterWithPress_list[i] - filterWithoutPress_list[i]);

                }
           
            // On a tie the first index with the largest rise wins: rises [12, 340, 340] give
            // chenel_no 1. The maximum may be small or negative when nothing is pressed;
            // getFilterTwoStabilizationPress then rejects the press because the rise is 30 or
            // less.
            int max = Enumerable.Max(filterdifference_list);//求最大值
            for (int i = 0; i < filterdifference_list.Count; i++)
            {
                if (filterdifference_list[i] == max)
                {
                    chenel_no = i;
                    base_value = filterWithoutPress_list[i];
                    break;
                }
            }
            // Translates the list position back to the chip channel number.
            TK_ButtonKey_no = selfAdaptionDebugThree.Channels[chenel_no];
            // A spread above 20 on the chosen channel during this second of sampling is reported
            // as unstable press data.
            int maxMinError = chanelValue[chenel_no].MaxFilter - chanelValue[chenel_no].MinFilter;
            if (maxMinError > 20)
            {
                report.AddMessage(ReportMessage.MessageType.Stable2, chenel_no, maxMinError);
            }
            return true;
        }
    
        //获取有按压稳定值
        public bool getFilterTwoStabilizationPress(int Channel, int base_value)
        {
            // Samples the chosen channel for 3 s against its idle mean base_value. A rise of 30 or
            // less on any sample ends the call with false at once. A rise from 31 to 49 adds a
            // weak-press warning, and AddMessage runs again on every such sample.
            StabilizationPress_list = new List<int>();
            // Running maximum and minimum of the raw readings since the call began; they only
            // widen and are never reset.
            int capacity = Int32.MinValue;//int最小值
            int capacityMin = Int32.MaxValue;
            DateTime de = DateTime.Now;
            while ((DateTime.Now - de).TotalMilliseconds < 3000)
            {
                byte[] data1 = new byte[0];
                if (selfAdaptionDebugThree.Debugger.SendCommand(Debugger.CMD_FILTER, out data1))
                {
                    // Channel is a list position; the reply holds each chip channel's reading at
                    // twice its chip channel number, as in getFilterOneSecondsPress.
                    int readValue = (data1[selfAdaptionDebugThree.Channels[Channel] * 2] << 8) + data1[selfAdaptionDebugThree.Channels[Channel] * 2 + 1];
                    int differenceValue= readValue - base_value;
                    if (differenceValue <= 30)//小于一定值，说明没有按压，推出
                    {                       
                        return false;
                    }
                    else if (differenceValue < 50) {
                        report.AddMessage(ReportMessage.MessageType.PressValue, Channel);

                        //报告按压力度过小
                    }
                   
                    for (int i=0;i< selfAdaptionDebugThree.Channels.Count;i++) {//读取其他通道，是否有15%的误差（除button自身盲区）
                        if (i != Channel)
                        {
                            // Another channel whose rise over its own idle mean exceeds 15 percent
                            // of this channel's rise is reported as a neighbour. With a rise of
                            // 200 here, a neighbour rising by 40 gives 0.2 and is reported. The
                            // float cast makes the division fractional.
                            if (((float)(data1[selfAdaptionDebugThree.Channels[i] * 2] << 8) + data1[selfAdaptionDebugThree.Channels[i] * 2 + 1] - filterWithoutPress_list[i]) / differenceValue > 0.15)
                            {
                                report.AddMessage(ReportMessage.MessageType.Neighbour, Channel,i);
                            }
                        }
                    }
                        
                    if (capacity < readValue)
                    {
                        capacity = readValue;
                    }
                    if (capacityMin > readValue)
                    {
                        capacityMin = readValue;
                    }
                    // A rise is kept only while the whole spread of readings so far stays within
                    // 30. Readings 5200, 5215 and 5240 keep the first two and drop the third, and
                    // since the spread cannot shrink, every later sample is dropped too.
                    if (capacity - capacityMin <= 30)
                    {
                        StabilizationPress_list.Add(differenceValue);
                    }
                            
                }
            }

                // True when at least one stable sample was kept.
                return StabilizationPress_list.Count > 0;
        }

        //滑动条滑动
        private void AllChanel_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider_num is static on SelfAdaptionDebug, so the value is shared with the threshold
            // frame, the header generator and the XML save.
            SelfAdaptionDebug.Slider_num = Convert.ToInt32(this.AllChanel_Slider.Value);//滑动条的值

            this.Slider_lable.Content = this.AllChanel_Slider.Value;
        }

        //开启区域识别
        private void btn_write_configparameter_Click(object sender, RoutedEventArgs e)
        {
            
            // Writes the channel and threshold settings to the chip, then switches to the live
            // press view.
            if (!TKStart.com_start)
            {
                MessageBox.Show("串口未打开！");
                return;
            }
            // If the press view is running, debugger streaming is interrupted with Break and the
            // timer is stopped before the configuration frames are sent.
            if (timer_light.IsEnabled)
            {
                debugger.Break();
                Close_SwitchLights();//取消识别
            }

         
            if (trySetThreshold()) {
                MessageBox.Show("TK门限配置成功");
                // Resets tiles 0 to ChannelCount-1 to selected with a blank result, ready for the
                // live view. The lambda captures the loop variable i; Dispatcher.Invoke runs
                // synchronously on the UI thread here, so each call sees the current value.
                for (int i = 0; i < debugger.ChannelCount; i++)
                {
                    Channel_WrapPanel.Dispatcher.Invoke(() => {
                        foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                        {
                            if (i == Convert.ToInt32(interactiveChannelControl.TK_num.Content.ToString()))
                            {
                                interactiveChannelControl.SetThreshold("");
                                interactiveChannelControl.now_image = InteractiveChannelControl.imagestate.selected;
                                interactiveChannelControl.Setimage();

                            }
                        }
                    });
                }
                set_txt("按压视图功能开启");
                // The timer is off at this point, so StartSwitch starts it together with the
                // debugger stream.
                StartSwitch();

            }

            else
            {
                MessageBox.Show("TK门限配置失败");
            }
                
        }

        //导入数据文件xml
        private void btn_import_parameter_Click(object sender, RoutedEventArgs e)
        {
            //打开面板，获取文件路径
            string strLoadXmlFile = "";
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "H Files|*.xml";
            if (openFileDialog.ShowDialog() == true)
            {
                strLoadXmlFile = openFileDialog.FileName;
            }
            // An empty file name after the dialog means it was cancelled, and nothing is read.
            if (strLoadXmlFile != "")
            {
                XmlReader reader = XmlReader.Create(strLoadXmlFile);
              // readXmlFile returns 0 on success, 2 for another chip, 3 for a file of another
              // kind, and 1 for a missing root element or any exception.
              int result= readXmlFile(reader);
                if (result== 0)
                {
                    MessageBox.Show("载入成功");
                }
                else if (result == 2) {
                    MessageBox.Show("载入失败,芯片型号错误");
                }
                else if (result == 3)
                {
                    MessageBox.Show("载入失败,该XML不是互动模块XML");
                }
                else
                {
                    MessageBox.Show("载入失败");
                }
            }

        }
        //读xml文件
        int readXmlFile(XmlReader reader)
        {
            // Reads forward to the first SelfAdaptionParameter element. It accepts the element
            // only if identification is Interactive_XML and Chip equals the current chip's
            // ChipItemName, the two attributes creatXmlFile writes. Each ButtonSetting child is
            // applied through readButtonSettingXmlFile. Any exception, such as a failed int.Parse
            // on a missing attribute, returns 1, but settings applied before it stay applied. The
            // finally closes the reader on every path.
            try
            {
                if (reader.ReadToFollowing("SelfAdaptionParameter"))
                {
                    string identification = reader.GetAttribute("identification");
                    if (identification == "Interactive_XML")
                    {                     
                        string chipPart = reader.GetAttribute("Chip");
                        if (TKStart.tKChipItem.ChipItemName == chipPart)
                        {
                            XmlReader sub_reader = reader.ReadSubtree();
                            while (sub_reader.Read())//第二层
                            {
                                if (sub_reader.IsStartElement())
                                {
                                    if (sub_reader.Name == "ButtonSetting")
                                    {
                                        readButtonSettingXmlFile(sub_reader);

                                    }
                                }
                            }
                            return 0;
                        }
                        else
                        {
                            return 2;//芯片型号不匹配
                        }
                    }
                    else
                    {
                        return 3;//不是互动xml
                    }
                }
                else
                {
                    return 1;//节点读入错误
                }
            }
            catch
            {
                return 1;
            }
            finally
            {
                reader.Close();//读取结束注意关闭
            }

        }
        /// <summary>
        /// Applies the item element that creatButtonSettingXmlFile writes. Setting IsChecked to the
        /// value it already has raises no Checked or Unchecked event, so in that case the handler
        /// is called directly to bring the slider controls into line.
        /// </summary>
        void readButtonSettingXmlFile(XmlReader reader) {
            XmlReader sub_reader = reader.ReadSubtree();
            while (sub_reader.Read())//第三层级
            {
                if (sub_reader.IsStartElement())
                {
                    if (sub_reader.Name == "Buttons")
                    {
                        XmlReader sub_sub_reader = sub_reader.ReadSubtree();
                        while (sub_sub_reader.Read())//第四层级
                        {
                            // Read also visits the Buttons element itself and end tags; only nodes
                            // named item are applied.
                            if (sub_sub_reader.Name == "item")//条目层级
                            {
                                if (sub_sub_reader.GetAttribute("TK_NUM") != null)
                                {
                                    // TK_NUM sets ChannelNumber, which bounds the per-channel loop
                                    // below and every later frame, XML and header build.
                                    selfAdaptionDebugThree.ChannelNumber = int.Parse(sub_sub_reader.GetAttribute("TK_NUM"));
                                }
                                if (sub_sub_reader.GetAttribute("AllChanel_Slider") != null)
                                {
                                    if (sub_sub_reader.GetAttribute("AllChanel_Slider") == "True")
                                    {//统一灵敏度
                                        if (unify_check.IsChecked.Value) {
                                            unify_check_Checked(null, null);

                                        }
                                        else {
                                            unify_check.IsChecked = true;

                                        }

                                        // ALLSlider is written only when unified mode was saved,
                                        // so it is read only in this branch.
                                        SelfAdaptionDebug.Slider_num = int.Parse(sub_sub_reader.GetAttribute("ALLSlider").ToString());
                                        AllChanel_Slider.Value = SelfAdaptionDebug.Slider_num;
                                        
                                    }
                                    else //非统一灵敏度
                                    {
                                        if (!unify_check.IsChecked.Value)
                                        {
                                            unify_check_Unchecked(null, null);

                                        }
                                        else {
                                            unify_check.IsChecked = false;

                                        }
                                       
                                    }
                                  
                                }
                                // For each index i below ChannelNumber, the tile whose number
                                // equals i takes the name TK_Channel{i} and the threshold
                                // TK_Threshold_Channel{i}. That tile is marked success and
                                // channelToThreshold[i] is set. In per-channel mode, Slider{i} is
                                // stored under the key "channel"+i.
                                for (int i = 0; i < selfAdaptionDebugThree.ChannelNumber; i++)
                                {
                                    foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                                    {
                                        if (interactiveChannelControl.TK_num.Content.ToString() == i.ToString())
                                        {//将当前通道的内容，加载文件中此通道的名字
                                            interactiveChannelControl.SetTKname(sub_sub_reader.GetAttribute("TK_Channel" + i.ToString()));                                        
                                            interactiveChannelControl.TK_debugging_results.Text = int.Parse(sub_sub_reader.GetAttribute("TK_Threshold_Channel" + i.ToString())).ToString();
                                            interactiveChannelControl.now_image = InteractiveChannelControl.imagestate.success;
                                            interactiveChannelControl.Setimage();
                                            selfAdaptionDebugThree.channelToThreshold[i] = int.Parse(sub_sub_reader.GetAttribute("TK_Threshold_Channel" + i.ToString()));
                                            //滑动条设置
                                            if (!(sub_sub_reader.GetAttribute("AllChanel_Slider") == "True"))//非统一灵敏度
                                            {
                                                SelfAdaptionDebug.channelToThresholdSlider["channel" + i.ToString()] = int.Parse(sub_sub_reader.GetAttribute("Slider"+ i.ToString()));
                                            }
                                        }
                                    }
                                    //设置表格的值
                                    foreach (ChannelSettingItem_Interactive channelSettingItem in TKInteractive.stepTwoform_channelSetControl.Channel_WrapPanel.Children) {
                                        // Also updates the step-two table entry named
                                        // TK_Channel{i} with the same name and threshold.
                                        if (channelSettingItem.Name == "TK_Channel" + i.ToString())
                                        {   
                                            channelSettingItem.SetValue(sub_sub_reader.GetAttribute("TK_Channel" + i.ToString())
                                                , int.Parse(sub_sub_reader.GetAttribute("TK_Threshold_Channel" + i.ToString())));
                                        }
                                    }

                                    //根据导入的信息修改滑动条
                                    if (Sliders_StackPanel.Children.Count != 0)
                                    {
                                        // Every slider is reloaded on each pass of the i loop, so
                                        // channelToThresholdSlider needs a key for each slider
                                        // name whenever this runs.
                                        foreach (SliderItemControl sliderItemControl in Sliders_StackPanel.Children)
                                        {
                                            sliderItemControl.SingleChanel_Slider.Value = SelfAdaptionDebug.channelToThresholdSlider[sliderItemControl.Channel_name.Content.ToString()];
                                        }
                                    }
                                }

                                // Threshold and Debounce are parsed with the current culture, the
                                // same culture ToString used when saving.
                                selfAdaptionDebugThree.Threshold = double.Parse(sub_sub_reader.GetAttribute("Threshold"));
                                selfAdaptionDebugThree.Debounce = int.Parse(sub_sub_reader.GetAttribute("Debounce"));

                            }
                        }
                    }
                }
            }
        }

        //保存设置参数.xml文件
        private void btn_save_parameter_Click(object sender, RoutedEventArgs e)
        {

            //保存面板，获取文件路径
            string strLoadXmlFile = "";
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "H Files|*.xml";
            if (saveFileDialog.ShowDialog() == true)
            {
                strLoadXmlFile = saveFileDialog.FileName;
            }
           
            // Same cancel rule as the import: an empty name writes nothing.
            if (strLoadXmlFile != "")
            {
               int flag= creatXmlFile(strLoadXmlFile);
                if (flag == 0)
                {
                    MessageBox.Show("保存成功");
                }
                else {
                    MessageBox.Show("保存失败");
                }

            }

        }
        //导出启动按钮调试报告
        private void debugger_report_Click(object sender, RoutedEventArgs e)
        {
            // Joins each report message on its own line, or shows a fixed text when the run
            // produced none.
            String the_report = "";
            if (report.Messages.Count == 0)
            {
                the_report = "本次调试没有问题";
            }
            else {
                foreach (ReportMessage str in report.Messages)
                {
                    the_report+= str.msg + "\n";
                }
            }
            DebugReportWindow debugReportWindow = new DebugReportWindow();
            debugReportWindow.SetText(the_report);
            debugReportWindow.ShowDialog();
        }

        //xml文件的保存
        int creatXmlFile(string xmlFile)
        {
            // Writes UTF-8 with indentation. The root carries identification and Chip, the two
            // attributes readXmlFile checks before applying anything. The root element is left
            // open here; XmlTextWriter.Close in the finally closes it. That block also runs after
            // an exception, which returns -1.
            XmlTextWriter xw = new XmlTextWriter(xmlFile, System.Text.Encoding.UTF8);
            try
            {
                xw.Formatting = Formatting.Indented;//换行加缩进
                xw.WriteStartDocument();//开始节点
                //第一行
                xw.WriteStartElement("SelfAdaptionParameter");//开始文档内容
                xw.WriteAttributeString("identification", "Interactive_XML");//添加一个属性
                 xw.WriteAttributeString("Chip", TKStart.tKChipItem.ChipItemName);//添加一个属性
                creatButtonSettingXmlFile(xw);//生成子节点
                return 0;
            }
            catch
            {
                return -1;
            }
            finally
            {
                xw.Flush();//结束文档  
                xw.Close();//关闭文档
            }
        }
        /// <summary>
        /// Stores everything as attributes of a single ButtonSetting/Buttons/item element.
        /// ALLSlider is written only in unified mode and Slider{i} only in per-channel mode,
        /// matching what readButtonSettingXmlFile reads in each mode. The three WriteEndElement
        /// calls close item, Buttons and ButtonSetting.
        /// </summary>
        void creatButtonSettingXmlFile(XmlTextWriter xw)
        {          
            xw.WriteStartElement("ButtonSetting");//开始文档内容
            //将量化之后的值保存    
            xw.WriteStartElement("Buttons");//开始文档内容
            xw.WriteStartElement("item");//开始文档内容
            xw.WriteAttributeString("TK_NUM", Convert.ToString(selfAdaptionDebugThree.ChannelNumber));//添加一个属性,获取区域设置通道数
            xw.WriteAttributeString("AllChanel_Slider", unify_check.IsChecked.ToString());
            if (unify_check.IsChecked.Value == true)
            {
                xw.WriteAttributeString("ALLSlider", SelfAdaptionDebug.Slider_num.ToString());
            }
            for (int i = 0; i < selfAdaptionDebugThree.ChannelNumber; i++)
            {
                xw.WriteAttributeString("TK_Channel" + i.ToString(), ItemDict.my_dict["TK_Channel" + i.ToString()]);
                xw.WriteAttributeString("TK_Threshold_Channel" + i.ToString(), selfAdaptionDebugThree.channelToThreshold[i].ToString());
                if (!unify_check.IsChecked.Value) {
                    xw.WriteAttributeString("Slider"+ i.ToString() , SelfAdaptionDebug.channelToThresholdSlider["channel" + i.ToString()].ToString());
                }
             
            }
            xw.WriteAttributeString("Threshold", selfAdaptionDebugThree.Threshold.ToString());//灵敏度数据      
            xw.WriteAttributeString("Debounce", selfAdaptionDebugThree.Debounce.ToString());//debounce

            xw.WriteEndElement();//结束文档  
            xw.WriteEndElement();
            xw.WriteEndElement();
        }

        bool trySetChannel()
        {
            // Returns false when the frame cannot be built, because flag keeps its initial 0.
            // Otherwise the flag set by SendCommandsTKChannel decides, with 1 meaning success.
            byte[] config_data = null;
            byte flag = 0;

            if (CreateDataTKChannel(out config_data) != 1)
            {
                MessageBox.Show("发送失败，设置TK通道命令生成错误");
            }
            else
            {
                selfAdaptionDebugThree.Debugger.SendCommandsTKChannel(config_data, out flag);
            }


            return flag == 1;
        }
        bool trySetThreshold()
        {
            // The threshold frame is sent only after the channel frame succeeds; each failure
            // shows its own message box.
            byte[] config_data = null;
            byte flag = 0;
            //task是进行了通道配置
            if (trySetChannel() )
            {
                //生成寄存器门限设置命令
                if (CreateDataTKThreshold(out config_data) != 1)
                {
                    MessageBox.Show("发送失败，设置各通道门限命令生成错误");
                    return false;
                }
                else
                {
                    selfAdaptionDebugThree.Debugger.SendCommandsTKThreshold(config_data, out flag);
                }
                return flag == 1;

            }
            else
            {
                MessageBox.Show("由于TK通道配置失败，未能完成门限设置");
                return false;
            }

        }
        /// <summary>
        /// Builds the channel-select frame: 'R', 'T', a length byte of count + 1, the count, one
        /// byte per chip channel parsed from its name after the first two characters, and a
        /// checksum. For TK3 and TK5 the bytes 0x52, 0x54, 3, 2, 3, 5 add up to 179, so the last
        /// byte is 0xB3. The byte sum wraps modulo 256.
        /// </summary>
        public int CreateDataTKChannel(out byte[] config_data)
        {

            int dataLen;
            int channel_num = selfAdaptionDebugThree.ChannelNumber;
            byte sum = 0;
            dataLen = channel_num + 5;
            config_data = new byte[dataLen];
            config_data[0] = (byte)'R';
            config_data[1] = (byte)'T';

            try
            {
                // Convert.ToByte throws above 255; the catch turns that, or a failed name lookup
                // or parse, into -1.
                config_data[2] = Convert.ToByte(channel_num + 1);
                config_data[3] = Convert.ToByte(channel_num);
                for (int i = 0; i < channel_num; i++)
                {
                    int channel_value = Convert.ToInt32(ItemDict.my_dict["TK_Channel" + i.ToString()].Substring(2));//TK0 形式
                    config_data[i + 4] = Convert.ToByte(channel_value);
                }
                for (int i = 0; i < config_data.Length - 1; i++)
                {
                    sum += config_data[i];
                }
                config_data[config_data.Length - 1] = sum;
                return 1;
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// Builds the threshold frame: 'R', 'U', a length byte of 2n + 1, a debounce byte, a
        /// big-endian 16-bit threshold per channel, and the same wrapping checksum as the channel
        /// frame, for a total length of 2n + 5.
        /// </summary>
        public int CreateDataTKThreshold(out byte[] config_data)
        {

            int dataLen;
            int channel_num = selfAdaptionDebugThree.ChannelNumber;
            byte sum = 0;
            dataLen = channel_num * 2 + 5;
            config_data = new byte[dataLen];
            config_data[0] = (byte)'R';
            config_data[1] = (byte)'U';

            try
            {
                config_data[2] = Convert.ToByte(channel_num * 2 + 1);
                // offset is the slider position minus 8, and each step scales the threshold by 5
                // percent. The debounce byte uses this shared offset in both modes, and
                // Convert.ToByte rejects a sum outside 0 to 255.
                int offset = SelfAdaptionDebug.Slider_num - 8;//【-8,8】每级5 1-17；8为基准线
                config_data[3] = Convert.ToByte(selfAdaptionDebugThree.Debounce + offset);
                if (unify_check.IsChecked == true)
                {

                    // Slider 10 gives offset 2 and factor 1.10, so a stored threshold of 110
                    // becomes 121 (0x00, 0x79 in the frame). Slider 1 gives offset -7 and factor
                    // 0.65. The int cast truncates the product toward zero.
                    float percent = 1 + offset * 5 / 100f;

                    for (int i = 0; i < channel_num; i++)
                    {
                        int channel_value = (int)(selfAdaptionDebugThree.channelToThreshold[i] * (percent));

                        // The (byte) casts take the high and low byte without range checks.
                        config_data[2 * i + 4] = (byte)(channel_value / 256);
                        config_data[2 * i + 5] = (byte)(channel_value % 256);

                    }
                }
                else
                {
                    for (int i = 0; i < channel_num; i++)
                    {

                        
                        // In per-channel mode each channel's offset comes from its own slider
                        // value, stored under "channel"+i.
                        int chanel_offset = SelfAdaptionDebug.channelToThresholdSlider["channel" + i.ToString()] - 8;//【-8,8】每级5 1-17；8为对应channel滑动条基准线

                        float percent = 1 + chanel_offset * 5 / 100f;

                       int channel_value = (int)(selfAdaptionDebugThree.channelToThreshold[i] * (percent));

                        config_data[2 * i + 4] = (byte)(channel_value / 256);
                        config_data[2 * i + 5] = (byte)(channel_value % 256);

                    }

                   
                }

                for (int i = 0; i < config_data.Length - 1; i++)
                {
                    sum += config_data[i];
                }
                config_data[config_data.Length - 1] = sum;
                return 1;
            }
            catch
            {
                return -1;
            }
        }
        //生成项目文件
        public void set_generate_project()
        {          
            // Writes a filled-in tkm_config.h to a temp file, lets the user choose a folder, and
            // copies the chip's project template for the selected application mode into it. The
            // header then goes to WindowHelper.dirInc when that is non-empty, otherwise to the
            // folder root. dirInc is cleared afterwards so a later run does not reuse it. The
            // chosen folder becomes the next default and is opened in the shell at the end.
            TKStart.tKChip.SelectedTKApplication = TKStart.tKChip.ApplicationChoice[0];

            //写tkm_config.h 
            string filepath = TKStart.exe_path+ "\\temp";
            if (createFile(filepath) == 0)
            {
                string dirPath;
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                fbd.Description = @"选择或新建生成项目文件夹";

                if (TKStart.interactivefile_save_path != null)
                {
                    fbd.SelectedPath = TKStart.interactivefile_save_path;
                }
     
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    dirPath = fbd.SelectedPath;
                    TKStart.interactivefile_save_path =  fbd.SelectedPath;
                }
                else{

                    return;
                }              
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(dirPath);              

                string templatePath = TKStart.exe_path+ "\\Configure\\TKMlib";
                templatePath = System.IO.Path.Combine(templatePath, TKStart.tKChip.TKMlibName,TKStart.tKChip.SelectedTKApplication.ApplicationModeDirectory);
               
                if (!Directory.Exists(templatePath))
                {
                   MessageBox.Show("项目模板不存在，导致生成失败");
                    return;

                }

                WindowHelper.CopyDirectory(templatePath, dirPath, true);
                if (WindowHelper.dirInc != "")
                {
                    File.Copy(filepath, Path.Combine(WindowHelper.dirInc, "tkm_config.h"), true);
                    File.Delete(filepath);
                }
                else
                {
                    File.Copy(filepath, Path.Combine(dirPath, "tkm_config.h"), true);
                    File.Delete(filepath);
                }

                WindowHelper.dirInc = "";

                MessageBox.Show(string.Format("iDesigner项目已经生成在{0}", dirPath));
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = dirPath, UseShellExecute = true }); //打开项目目录
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + ",导致项目生成失败");
                }
            }
            else
            {
                // When the header write fails, the partial temp file is deleted and no folder is
                // asked for.
                File.Delete(filepath);
                MessageBox.Show("项目生成失败");
            }
        }

        /// <summary>
        /// Copies the GB2312 header template line by line up to the first line containing the
        /// marker, which itself is dropped. It then inserts the generated button settings when the
        /// first setting is visible, and copies the rest. Without a marker, the whole template is
        /// copied and the generated text ends the file. Lines end with "\n" only. Returns 0, or -1
        /// on any exception; the finally closes all three streams.
        /// </summary>
        int createFile(string filept) //打开模板并写入用户选择
        {
            StreamReader streamReader = new StreamReader(TKStart.exe_path+ "\\Configure\\TKMHeaderFiles\\" + TKStart.tKChip.SelectedTKApplication.ApplicationHeaderFileName, Encoding.GetEncoding("gb2312"));
            FileStream fs = new FileStream(filept, FileMode.Create);
            StreamWriter streamWriter = new StreamWriter(fs, Encoding.GetEncoding("gb2312"));
            try
            {
                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    if (line.Contains(@"%%%%%%%%%%"))
                    {
                        break;
                    }
                    streamWriter.Write(line + "\n");
                }
                if (TKStart.tKChip.SelectedTKApplication.TKSettings[0].IsSettingVisuable)//是否有按键配置
                {//打开项目模板中的配置.h文件进行替换
                    streamWriter.Write(createButtonSetting());
                }
                while ((line = streamReader.ReadLine()) != null)
                {
                    streamWriter.Write(line + "\n");
                }

                return 0;
            }
            catch
            {
                return -1;
            }
            finally
            {
                streamReader.Close();
                streamWriter.Flush();
                streamWriter.Close();
                fs.Close();
            }
        }
        //生成.h文本
        private string createButtonSetting()
        {
            // Emits, in order: TK_NUM, the TK_Channel_Sel mask, one TK_Channel{i} define per
            // channel, the scaled thresholds, and the remaining settings.
            StringBuilder context = new StringBuilder();
            List<TKSettingItem> tkSettingItems = (((TKButtonSetting)TKStart.tKChip.SelectedTKApplication.TKSettings[0])).Buttons;
            context.Append("#define  TK_NUM  " + selfAdaptionDebugThree.ChannelNumber.ToString());

            context.Append( "        /*" + tkSettingItems[0].Comment + "*/\n\n");

            context.Append(createTK_reg_TKSEL());
            //写入TK数量及通道号初始化FLASH/RAM
            for (int i = 0; i < selfAdaptionDebugThree.ChannelNumber; i++)
            {
                context.Append("#define  TK_Channel" + i.ToString() + "  " + ItemDict.my_dict["TK_Channel"+i.ToString()]);               

                // Only the first channel define carries the range comment, from TK0 up to the
                // chip's last channel.
                if (i == 0) { context.Append("          /*TK0--TK" + (TKStart.tKChip.TKChannelNumber - 1).ToString() + "  可重复定义 不同门限*/"); }

                context.Append("\n");
               
            }
            context.Append("\n\n");

            // Thresholds use the same scaling as CreateDataTKThreshold, so the header matches what
            // the chip was sent for the same slider positions.
            int offset = SelfAdaptionDebug.Slider_num - 8;//【-8,8】每级5 1-17；8为基准线
            //统一灵敏度标识写入具体数值
            if (unify_check.IsChecked == true)
            {


                float percent = 1 + offset * 5 / 100f;

                for (int i = 0; i < selfAdaptionDebugThree.ChannelNumber; i++)
                {

                    context.Append("#define  TK_Threshold_Channel" + i.ToString() + "  " + ((int)(selfAdaptionDebugThree.channelToThreshold[i] * (percent))).ToString());

                    if (i == 0) { context.Append("          /*视具体情况而定 " + tkSettingItems[0].MinimumText.ToString() + "--" + tkSettingItems[0].MaximumText.ToString() + "*/"); }
                    context.Append("\n");
                }
                context.Append("\n\n");
            }
            else
            {
                for (int i = 0; i < selfAdaptionDebugThree.ChannelNumber; i++)
                {
                    int chanel_offset = SelfAdaptionDebug.channelToThresholdSlider["channel" + i.ToString()] - 8;//【-8,8】每级5 1-17；8为对应channel滑动条基准线

                    float percent = 1 + chanel_offset * 5 / 100f;
                    context.Append("#define  TK_Threshold_Channel" + i.ToString() + "  " + ((int)(selfAdaptionDebugThree.channelToThreshold[i]*(percent))).ToString());

                    if (i == 0) { context.Append("          /*视具体情况而定 " + tkSettingItems[0].MinimumText.ToString() + "--" + tkSettingItems[0].MaximumText.ToString() + "*/"); }
                    context.Append("\n");
                }
                context.Append("\n\n");
            }

       

            OtherSettingControl otherSettingControl = new OtherSettingControl();
            otherSettingControl.Init(((TKButtonSetting)TKStart.tKChip.SelectedTKApplication.TKSettings[0]).Others);            
            Dictionary<string, Tuple<int, int>> name_range = otherSettingControl.NameToTextBoxRange;
            Dictionary<string, string> name_comment = otherSettingControl.NameToComment;
            Dictionary<string, Tuple<string, Control>> name_inputtype = otherSettingControl.NameToInputControl;
            // Values come from the stored Others settings of the selected application, read
            // through a fresh OtherSettingControl that also supplies the comments.
            Dictionary<string, string> name_value = otherSettingControl.GetNameToValue(((TKButtonSetting)TKStart.tKChip.SelectedTKApplication.TKSettings[0]).Others);
            // Some names form pairs that become one define: the first half opens "(value*" and the
            // second half closes "value)". Timeout values 5 and 100 give "#define
            // TK_Press_timeout  (5*100)". Each pair therefore depends on the dictionary
            // enumerating its first half directly before its second half.
            foreach (KeyValuePair<string, string> pair in name_value)
            {
                string name = pair.Key;
                string value = pair.Value;
                if (name == "TK_Press_timeout1")
                {
                    // Replace removes every '1' in the name, so TK_Press_timeout1 becomes
                    // TK_Press_timeout.
                    context.Append("#define  " + name.Replace("1", "") + "  (" + value + "*");//删除特定字符的操作，防止重复define

                }
                else if (name == "TK_Press_timeout2")
                {
                    context.Append(value + ")");
                    context.Append("            /*" + name_comment[name] + "*/\n");
                }
                else if (name == "TK_Threshold_release")
                {
                    // The release value is multiplied by 10 and truncated, so "0.65" gives 6;
                    // double.Parse uses the current culture.
                    context.Append("#define  " + name + "  " + ((int)(double.Parse(value) * 10)).ToString());
                    context.Append("            /*" + name_comment[name] + "*/\n");
                }
                else if (name == "MU01_TK_Mode0_nokeytoswitch_time")
                {
                    context.Append("#define  TK_Mode0_nokeytoswitch_time  (" + value + "*");//删除特定字符的操作，防止重复define

                }
                else if (name == "MU02_TK_Mode0_nokeytoswitch_time")
                {
                    context.Append(value + ")");
                    context.Append("            /*" + name_comment[name] + "*/\n");
                }
                else if (name == "TK_Debounce_press")
                {
                    // The debounce written is the tuned selfAdaptionDebugThree.Debounce, not the
                    // stored setting value.
                    context.Append("#define  " + name + "  " + selfAdaptionDebugThree.Debounce.ToString());
                    context.Append("          /*" + selfAdaptionDebugThree.Debounce.ToString() + "*/\n");
                }
                else {
                    context.Append("#define  " + name + "  " + value);
                    context.Append("          /*" + name_comment[name] + "*/\n");
                }
            }

            context.Append("\n\n");
            return context.ToString();
        }
        /// <summary>
        /// Splits the channel mask across two byte registers. Channels 0 to 7 set bits of TKSELL,
        /// channels 8 to 15 set bits of TKSELH, and higher numbers set nothing. The lists make a
        /// repeated channel count once. TK3 and TK9 give TKSELL 0x08 and TKSELH 0x02.
        /// </summary>
        private string createTK_reg_TKSELLAndTK_reg_TKSELH()
        {
            StringBuilder context = new StringBuilder();
           int TK_reg_TKSELL = 0;//每一位 对应switch数量0-7
           int TK_reg_TKSELH = 0;//每一位 可对应switch数量8-16
            List<int> listMin = new List<int>();
            List<int> listMax = new List<int>();
            for (int i = 0; i < selfAdaptionDebugThree.ChannelNumber; i++)
            {
                int keynum = Int32.Parse(ItemDict.my_dict["TK_Channel" + i.ToString()].Substring(2));
                if (keynum < 8)
                {
                    if (!listMin.Contains(keynum))
                    {
                        TK_reg_TKSELL += (int)Math.Pow(2, keynum);
                    }
                    listMin.Add(keynum);
                }
                else if (keynum < 16)
                {
                    if (!listMax.Contains(keynum))
                    {
                        TK_reg_TKSELH += (int)Math.Pow(2, (keynum - 8));
                    }
                    listMax.Add(keynum);
                }

            }
            context.Append("#define  TK_reg_TKSELL  0x" + TK_reg_TKSELL.ToString("X").PadLeft(2, '0'));
            context.Append("\n");
            context.Append("#define  TK_reg_TKSELH  0x" + TK_reg_TKSELH.ToString("X").PadLeft(2, '0'));
            context.Append("\n\n");
            return context.ToString();
        }
        private string createTK_reg_TKSEL()
        {
            
            StringBuilder context = new StringBuilder();
            // Sets one bit per chip channel across all configured channels, counting a repeated
            // channel once. TK0, TK3 and TK3 give 1 + 8 = 9, written as 0x00000009 after padding
            // to 8 hex digits.
            int TK_reg_TKSEL = 0;//将所有通道
           
           
            List<int> listMin = new List<int>();
            for (int i = 0; i < selfAdaptionDebugThree.ChannelNumber; i++)
            {
                int Channel_num = Int32.Parse(ItemDict.my_dict["TK_Channel" + i.ToString()].Substring(2));
              
                    if (!listMin.Contains(Channel_num))
                    {
                        TK_reg_TKSEL += (int)Math.Pow(2, Channel_num);
                    }
                    listMin.Add(Channel_num);

            }
            context.Append("#define  TK_Channel_Sel  0x" + TK_reg_TKSEL.ToString("X").PadLeft(8, '0'));
            context.Append("\n\n");
            return context.ToString();
        }
       
        //各通道滑动条较改变
        private void select_chanel_sensitivity_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        #region 滑动条控制模块

        //统一灵敏度选择选中
        private void unify_check_Checked(object sender, RoutedEventArgs e)
        {
           
            // Turns on the shared slider and its step buttons and locks every per-channel slider;
            // nothing happens while AllChanel_Slider is still null.
            if (AllChanel_Slider != null)
            {
                this.AllChanel_Slider.IsEnabled = true;
                this.stabilization.IsEnabled = true;
                this.delicacy.IsEnabled = true;
                foreach (SliderItemControl sliderItemControl in Sliders_StackPanel.Children)
                {
                    sliderItemControl.SetControlEnabled( false);
                }
            }
            
        }
        //各个根据测量结果进行调节
        private void btn_single_Click(object sender, RoutedEventArgs e)
        {            
            // Opens the per-channel threshold window modally on the shared settings.
            new SetThresholdSensitivityWindow(selfAdaptionDebugThree).ShowDialog();
        }
        //统一灵敏度选项不选中
        private void unify_check_Unchecked(object sender, RoutedEventArgs e)
        {
            
            // Reverse of unify_check_Checked: the shared controls are locked and each per-channel
            // slider is unlocked.
            AllChanel_Slider.IsEnabled = false;
            this.delicacy.IsEnabled = false;
            this.stabilization.IsEnabled = false;
            foreach (SliderItemControl sliderItemControl in Sliders_StackPanel.Children)
            {          
                sliderItemControl.SetControlEnabled(true);
            }
        }
        //精细调节
        private void delicacy_Click(object sender, RoutedEventArgs e)
        {
            // Steps the shared slider down by one, not below 1; stabilization_Click steps it up to
            // at most 17. Through ValueChanged, each step moves the scale factor by 5 percent.
            if (AllChanel_Slider.Value > 1)
            {
                AllChanel_Slider.Value = AllChanel_Slider.Value - 1;
            }
        }
        //迟钝
        private void stabilization_Click(object sender, RoutedEventArgs e)
        {
            if (AllChanel_Slider.Value < 17)
            {
                AllChanel_Slider.Value = AllChanel_Slider.Value + 1;
            }
        }
        //折叠与非折叠
        private void btn_fold_image_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the slider row between 50 px and 200 px and swaps the icon to match.
            if (isfold)//如果是折叠态，则时间展开
            {
                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                logo.UriSource = new Uri(@"/TKM;component/TKMImage/unfold.jpg", UriKind.RelativeOrAbsolute);
                logo.EndInit();
                this.fold_image.Source = logo;
                this.GridSlider.Height = new GridLength(50);
                isfold = false;
            }
            else {
                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                logo.UriSource = new Uri(@"/TKM;component/TKMImage/fold.jpg", UriKind.RelativeOrAbsolute);
                logo.EndInit();
                this.fold_image.Source = logo;

                this.GridSlider.Height = new GridLength(200);
                isfold = true;
            }
        }
        #endregion

        #region 计时器识别参数判断
        /// <summary>
        /// Starts the live key view only if the timer is off, so repeated calls do not restart the
        /// debugger. The debugger flags are set before debugger.Start, and ticks come every 10 ms.
        /// </summary>
        public void StartSwitch() {
            if (!timer_light.IsEnabled)
            {
                timer_light.IsEnabled = true;
                timer_light.Interval = TimeSpan.FromMilliseconds(10);

                debugger.keyFlag = 1;
                debugger.dataFlag = 0;
                debugger.Start();
                timer_light.Start();
            }

        }
        /// <summary>
        /// Stops only the timer and clears keyFlag; btn_write_configparameter_Click interrupts the
        /// debugger itself separately through Break.
        /// </summary>
        public void Close_SwitchLights() {
            timer_light.IsEnabled = false;
            debugger.keyFlag = 0;
            timer_light.Stop();

        }
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so the Dispatcher.Invoke calls in SwitchLights
        /// run inline.
        /// </summary>
        private void Timer_light_Tick(object sender, EventArgs e)
        {
            SwitchLights();
        }
        private void SwitchLights()
        {
            // XOR leaves a 1 in every bit that changed since the last tick. The loop reads the
            // lowest bit and then shifts right, so step i examines bit i. With light_state 0101
            // and KeyPressData 0110 the result is 0011. Bit 0 was set, so tile 0 returns to
            // selected; bit 1 was clear, so tile 1 becomes success.
            int changedMask = light_state ^ debugger.KeyPressData;
            for (int i = 0; i < debugger.ChannelCount; i++)
            {
                if (changedMask % 2 == 1)
                {

                    if ((light_state >> i) % 2 == 1)//检测位是否为1
                    {
                        Channel_WrapPanel.Dispatcher.Invoke(() => {
                            foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                            {
                                if (i == Convert.ToInt32(interactiveChannelControl.TK_num.Content.ToString()))
                                {
                                    interactiveChannelControl.now_image = InteractiveChannelControl.imagestate.selected;
                                    interactiveChannelControl.Setimage();

                                }
                            }
                        });
                    }
                    else
                    { 
                        Channel_WrapPanel.Dispatcher.Invoke(() => {
                            foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                            {
                                if (i == Convert.ToInt32(interactiveChannelControl.TK_num.Content.ToString()))
                                {
                                    interactiveChannelControl.now_image = InteractiveChannelControl.imagestate.success;
                                    interactiveChannelControl.Setimage();

                                }
                            }
                        });
                    }
                }
                changedMask = changedMask >> 1;
            }

            // Keeps this tick's mask for the next comparison.
            light_state = debugger.KeyPressData;

            // With no key pressed, every tile from 0 to ChannelCount-1 is set back to selected on
            // each tick, whatever state earlier ticks left it in.
            if (debugger.KeyPressData == 0 &&selfAdaptionDebugThree.Channels.Count!=0)
            {
                //判断预设通道相关位
                for (int i = 0; i < debugger.ChannelCount; i++)
                {
                    
                    Channel_WrapPanel.Dispatcher.Invoke(() => {
                        foreach (InteractiveChannelControl interactiveChannelControl in Channel_WrapPanel.Children)
                        {
                            if (i == Convert.ToInt32(interactiveChannelControl.TK_num.Content.ToString()))
                            {
                                interactiveChannelControl.now_image = InteractiveChannelControl.imagestate.selected;
                                interactiveChannelControl.Setimage();

                            }
                        }
                    });
                }

            }
   

        }

     
        
        #endregion

        /// <summary>
        /// Rebuilds the header on every size change, so the number of column groups follows the
        /// width.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {//根据仓口大小更新标题
            SetTitle();
        }
    }
}

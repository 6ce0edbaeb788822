/*
 * Keeps a panel of per-channel setting items whose count follows the cb_count combo box. When the
 * selected count changes, items are added or removed at the end of Channel_WrapPanel. The new
 * count and a list of generated channel names then go to the linked slider, wheel,
 * second-programme and matrix controls or, when the control is used for self-adaption, to the
 * SelfAdaptionDebug singleton. New items take the threshold and range set by InitDefaultValue at
 * the moment they are created, so that call belongs before the count is selected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// ChannelSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChannelSettingControl : UserControl
    {
        /// <summary>
        /// Shared by every instance: each Init overwrites it with the selected count, so it holds
        /// the value from whichever control was initialised last.
        /// </summary>
        public static int tk_num = 0;
        private int max_count;
        private int current_count;
        private string[] ports;
        String prefix = "TK_Ch";
        /// <summary>
        /// Channel names passed to the linked slider, wheel and matrix controls; rebuilt on every
        /// count change from ConstantDefine.MaxChannel, not from ports or prefix.
        /// </summary>
        private string[] ports1;
        private SliderSettingControl sliderSettingControl1;
        private WheelSettingControl wheelSettingControl1;
        private SecondProgramme secondProgramme1;
        private MatrixColumesSetting matrixColumnSetting1;
        private MatrixRowSetting matrixRowSetting1;
        private int threshold;
        private int minValue;
        private int maxValue;
        /// <summary>
        /// Set by the Init overload used: true sends count changes to SelfAdaptionDebug and creates
        /// items in self-adaption mode, false sends them to the linked controls.
        /// </summary>
        private bool isSelfAdaptionControl;

        public ChannelSettingControl()
        {
            InitializeComponent();
            // PreviewKeyDown tunnels before the text box handles the key, so
            // TKStart.TK_d_Input_KeyPress sees each key press in the threshold box first.
            yuzhi_txt.PreviewKeyDown += new KeyEventHandler(TKStart.TK_d_Input_KeyPress);
        }

        /// <summary>
        /// 默认阈值
        /// </summary>
        public int Threshold { get => threshold; set => threshold = value; }
        /// <summary>
        /// 默认阈值最小值
        /// </summary>
        public int MinValue { get => minValue; set => minValue = value; }
        /// <summary>
        /// 默认阈值最大值
        /// </summary>
        public int MaxValue { get => maxValue; set => maxValue = value; }

        /// <summary>
        /// 初始化默认阈值
        /// </summary>
        /// <param name="threshold">默认值</param>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        public void InitDefaultValue(int threshold, int minValue, int maxValue)
        {
            // These values are read only when RedrawItems creates an item, so items that already
            // exist keep their old threshold and range.
            Threshold = threshold;
            MinValue = minValue;
            MaxValue = maxValue;
            // Shows the allowed range, for example minValue 0 and maxValue 255 give "(0-255)".
            yuzhi_size.Content = "(" + minValue + "-" + maxValue + ")";
        }

        /// <summary>
        /// 是否是自检使用的按键阈值设置控制器
        /// </summary>
        public bool IsSelfAdaptionControl { get => isSelfAdaptionControl; set => isSelfAdaptionControl = value; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="prefix">按键前缀</param>
        /// <param name="max_count">最大通道数</param>
        /// <param name="default_count">默认通道数</param>
        /// <param name="ports">引脚列表</param>
        public void Init(string title, string prefix, int max_count, int default_count, string[] ports, SliderSettingControl _sliderSettingControl1, WheelSettingControl _wheelSettingControl1, SecondProgramme _secondProgramme1, MatrixColumesSetting _matrixColumnSetting1, MatrixRowSetting _matrixRowSetting1)
        {
            // The selection-changed handler uses prefix, ports and the linked controls, so they
            // are all assigned before the selection below is changed.
            this.IsSelfAdaptionControl = false;
            this.prefix = prefix;
            this.ports = ports;

            sliderSettingControl1 = _sliderSettingControl1;
            wheelSettingControl1 = _wheelSettingControl1;
            secondProgramme1 = _secondProgramme1;
            matrixColumnSetting1 = _matrixColumnSetting1;
            matrixRowSetting1 = _matrixRowSetting1;

            this.max_count = max_count;
            cb_count.Items.Clear();
            // Items are boxed ints 1..max_count, so count n sits at index n - 1; max_count 4 gives
            // 1, 2, 3, 4.
            for (int i = 1; i <= max_count; i++)
            {
                cb_count.Items.Add(i);
            }
            current_count = default_count;
            // default_count must lie in 1..max_count: 0 gives SelectedIndex -1, no selected item,
            // and the cast to int on the next line then has no value to unbox.
            cb_count.SelectedIndex = current_count - 1;
            tk_num = (int)cb_count.SelectedItem;
            lb_title.Content = title;

        }

        public void Init(string title, string prefix, int max_count, int default_count, string[] ports)
        {
            // Self-adaption overload: no linked controls are stored, so count changes go only to
            // SelfAdaptionDebug.
            this.IsSelfAdaptionControl = true;
            this.prefix = prefix;
            this.ports = ports;

            this.max_count = max_count;
            cb_count.Items.Clear();
            for (int i = 1; i <= max_count; i++)
            {
                cb_count.Items.Add(i);
            }
            current_count = default_count;
            cb_count.SelectedIndex = current_count - 1;
            tk_num = (int)cb_count.SelectedItem;
            lb_title.Content = title;

        }

        private void cb_count_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the items in Init leaves no selection, so a null item is ignored instead of
            // being converted.
            if (cb_count.SelectedItem != null)
            {
                current_count = Convert.ToInt32(cb_count.SelectedItem);
                RedrawItems();
                // Names every channel up to MaxChannel, e.g. MaxChannel 3 gives TK_Ch0, TK_Ch1,
                // TK_Ch2, whatever the current count or prefix.
                ports1 = ChangeItems(TKControlLibrary.TKDebugManage.ConstantDefine.MaxChannel, "TK_Ch");
                if (!IsSelfAdaptionControl)
                {
                    sliderSettingControl1.Change(current_count, "TK_Slider_level", "TK_Ch", ports1);
                    wheelSettingControl1.Change(current_count, "TK_Wheel_level", "TK_Ch", ports1);
                    // The second programme control receives the pin list given to Init rather than
                    // the generated names.
                    secondProgramme1.Change(current_count, ports);
                    matrixRowSetting1.Change(current_count, "TK_Matrix_Row", "TK_Ch", ports1);
                    matrixColumnSetting1.Change(current_count, "TK_Matrix_Column", "TK_Ch", ports1);
                }
                else
                {
                    SelfAdaptionDebug.GetInstance().ChannelNumber = current_count;
                }

                // Runs in both modes after the new count has been applied.
                PinControl.InitPin();
            }
        }

        public string[] ChangeItems(int num, string lable)
        {
            // num 0 returns an empty array; each name is the label followed by its zero-based
            // index.
            string[] ports = new string[num];
            for (int i = 0; i < num; i++)
            {
                ports[i] = lable + i;
            }
            return ports;
        }

        private void RedrawItems()
        {
            // Existing items are kept and only the tail is trimmed or extended, so values typed
            // into lower channels survive a count change; going from 5 to 3 removes the items for
            // channels 4 and 3.
            if (Channel_WrapPanel.Children.Count > current_count)
            {
                while (Channel_WrapPanel.Children.Count > current_count)
                {
                    Channel_WrapPanel.Children.RemoveAt(Channel_WrapPanel.Children.Count - 1);
                }
            }
            else if (Channel_WrapPanel.Children.Count < current_count)
            {
                while (Channel_WrapPanel.Children.Count < current_count)
                {
                    int child_index = Channel_WrapPanel.Children.Count;
                    // Each new item is named by prefix plus its index, e.g. prefix TK_Ch and index
                    // 2 give TK_Ch2.
                    string title = prefix + Channel_WrapPanel.Children.Count;
                    // Preselects the pin with the same index, clamped to the last pin; with 4
                    // ports, channel 6 gets index 3.
                    int default_index = Channel_WrapPanel.Children.Count < ports.Length ? Channel_WrapPanel.Children.Count : ports.Length - 1;
                    string my_t_name = "TK_Threshold_Channel" + Channel_WrapPanel.Children.Count;
                    if (IsSelfAdaptionControl)
                    {
                        // The true argument creates the item in self-adaption mode, and the mode
                        // flag is also passed to its Init.
                        ChannelSettingItem item = new ChannelSettingItem(true);
                        item.Name = title;
                        item.Init(title, ports, default_index, Threshold, MinValue, MaxValue, IsSelfAdaptionControl,my_t_name,child_index);
                        Channel_WrapPanel.Children.Add(item);
                    }
                    else
                    {
                        ChannelSettingItem item = new ChannelSettingItem();
                        item.Name = title;
                        item.Init(title, ports, default_index, Threshold, MinValue, MaxValue,my_t_name,child_index);


                        Channel_WrapPanel.Children.Add(item);
                    }
                }
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Copies the trimmed common threshold into every channel item; this relies on each
            // item's fourth child being a TextBox.
            foreach (ChannelSettingItem item in Channel_WrapPanel.Children)
            {
                (item.Children[3] as System.Windows.Controls.TextBox).Text = yuzhi_txt.Text.Trim();
            }
        }
    }
}

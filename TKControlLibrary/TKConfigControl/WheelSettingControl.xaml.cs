/*
 * Configures wheel levels the same way the slider control does: a levels box holding 1 to the
 * maximum drives a panel of SliderSettingItem rows, each naming a level and binding it to a port.
 * Change stores the ports and name prefixes, resizes the levels box, and refreshes the port lists
 * of rows already shown. It then selects a count, which reaches RedrawItems through the selection
 * handler. With WheelSettingFlag at 1 the handler disables rows after redrawing. Init starts the
 * ON/OFF switch at OFF.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// WheelSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class WheelSettingControl : UserControl
    {
        /// <summary>
        /// Only the value 1 makes the levels handler disable rows; this class never changes it.
        /// </summary>
        public int WheelSettingFlag = 0;
        private int max_count;
        private int current_count;
        private string prefix = "TK_Wheel_level";
        private string slider = "TK_Ch";
        /// <summary>
        /// Null until Change runs. RedrawItems reads its length, so Change must come first.
        /// </summary>
        private string[] ports;
        public WheelSettingControl()
        {
            InitializeComponent();
            TK_Wheel_Function.Items.Add("ON");
            TK_Wheel_Function.Items.Add("OFF");
            TK_Wheel_poles_setting.PreviewKeyDown += TKControlLibrary.TKDebugManage.TKStart.TK_d_Input_KeyPress;
        }
        public void Init(string title, string prefix, string slider, int max_count, int default_count, string[] ports)
        {
            this.prefix = prefix;
            this.slider = slider;
            this.current_count = default_count;
            this.lb_wheel_levels.Content = title;
            this.TK_Wheel_Function.SelectedIndex = 1;
        }

        private void RedrawItems()
        {


            if (this.Wheel_WrapPanel.Children.Count > this.current_count)
            {
                while (this.Wheel_WrapPanel.Children.Count > this.current_count)
                {
                    this.Wheel_WrapPanel.Children.RemoveAt(this.Wheel_WrapPanel.Children.Count - 1);
                }

            }
            else if (this.Wheel_WrapPanel.Children.Count < this.current_count)
            {
                // New rows are appended one at a time. Each is named by the prefix plus its index
                // and given the port at that index, clamped to the last port; e.g. 3 ports and row
                // 3 yield index 2.
                while (this.Wheel_WrapPanel.Children.Count < this.current_count)
                {
                    int count = this.Wheel_WrapPanel.Children.Count;
                    var item = prefix + this.Wheel_WrapPanel.Children.Count.ToString();
                    var slider = this.slider + this.Wheel_WrapPanel.Children.Count.ToString();
                    int selecedIndex = this.Wheel_WrapPanel.Children.Count < this.ports.Length ? this.Wheel_WrapPanel.Children.Count : this.ports.Length - 1;
                    var channelItem = new SliderSettingItem();

                    channelItem.Name = item;
                    channelItem.Init(item, this.ports, selecedIndex, slider, count);

                    this.Wheel_WrapPanel.Children.Add(channelItem);
                }
            }
        }
        /// <summary>
        /// 改变组件
        /// </summary>
        public int Change(int _current_count, string prefix, string slider, string[] _ports)
        {
            this.ports = _ports;
            this.prefix = prefix;
            this.slider = slider;
            max_count = _current_count;
            if (this.TK_Wheel_Levels.Items.Count < max_count)
            {
                for (int start = this.TK_Wheel_Levels.Items.Count + 1; start <= max_count; start++)
                {

                    TK_Wheel_Levels.Items.Add(start);
                }
            }
            else
            {
                // Shrinking removes the top values first, e.g. 8 items and a max of 6 remove 8,
                // then 7.
                for (int start = this.TK_Wheel_Levels.Items.Count; start >= max_count + 1; start--)
                {
                    TK_Wheel_Levels.Items.Remove(start);
                }
            }
            // Rows kept through the later redraw are not rebuilt, so they receive the new port
            // list here.
            if (this.Wheel_WrapPanel.Children.Count != 0)
            {
                foreach (SliderSettingItem item in this.Wheel_WrapPanel.Children)
                {
                    item.InitPorts(this.ports);
                }
            }
            // If the stored count is too large, the last item is selected; e.g. count 9 with max 6
            // sets index 5, which is item 6, and the handler then stores 6.
            if (this.TK_Wheel_Levels.Items.Count < this.current_count)
            {
                this.current_count = _current_count - 1;
                this.TK_Wheel_Levels.SelectedIndex = this.current_count;
            }
            else
            {
                this.TK_Wheel_Levels.SelectedIndex = this.current_count-1;
            }
            return 0;
        }

        private void TK_Wheel_Levels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.TK_Wheel_Levels.SelectedItem != null)
            {
                this.current_count = Convert.ToInt32(TK_Wheel_Levels.SelectedItem);
                this.RedrawItems();


                if (WheelSettingFlag == 1)   // 电极键配置界面
                {
                    // Rows match only if named with the literal "TK_Wheel_level" prefix. With that
                    // prefix, every shown row ends up disabled.
                    for (int i = 0; i < Convert.ToInt32(TK_Wheel_Levels.SelectedItem); i++)
                    {
                        foreach (SliderSettingItem item in Wheel_WrapPanel.Children)
                        {
                            if (item.name == "TK_Wheel_level" + i.ToString())
                            {
                                item.IsEnabled = false;
                            }
                        }
                    }
                }
                
            }

        }
    }
}

/*
 * Lets the user pick how many slider levels to configure, and keeps a panel filled with one
 * SliderSettingItem per level, each binding a level name to an available port. Change stores the
 * port list and name prefixes, fills the levels box with 1 to the maximum, and pushes the new port
 * list into existing rows. It then selects a count, and the selection handler redraws the rows to
 * match. When SliderSettingFlag is 1 the handler also disables matching rows after redrawing. Init
 * starts the ON/OFF switch at OFF.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// SliderSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class SliderSettingControl : UserControl
    {
        /// <summary>
        /// Set to 1 to make the levels handler disable level rows after each redraw; any other
        /// value leaves the rows enabled.
        /// </summary>
        public int SliderSettingFlag = 0;

        private int max_count;
        private int current_count;
        private string prefix = "TK_Slider_level";
        private string slider = "TK_Ch";
        private string[] ports;
        public SliderSettingControl()
        {
            InitializeComponent();
            TK_Slider_Function.Items.Add("ON");
            TK_Slider_Function.Items.Add("OFF");
            TK_Slider_poles_setting.PreviewKeyDown += TKControlLibrary.TKDebugManage.TKStart.TK_d_Input_KeyPress;
        }

        public void Init(string title, string prefix, string slider, int max_count, int default_count, string[] ports)
        {

            this.prefix = prefix;
            this.slider = slider;
            this.current_count = default_count;

            this.lb_slider_levels.Content = title;
            // Index 1 selects "OFF", the second choice added in the constructor.
            this.TK_Slider_Function.SelectedIndex = 1;
        }




        private void TK_Slider_Levels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.TK_Slider_Levels.SelectedItem != null)
            {
                this.current_count = Convert.ToInt32(TK_Slider_Levels.SelectedItem);
                this.RedrawItems();

                if (SliderSettingFlag == 1)   // 电极键配置界面
                {
                    // Matching uses the literal "TK_Slider_level" rather than the prefix field, so
                    // rows are disabled only when that prefix is in use. With that prefix, every
                    // row from 0 to count-1 is disabled.
                    for (int i = 0; i < Convert.ToInt32(TK_Slider_Levels.SelectedItem); i++)
                    {
                        foreach (SliderSettingItem item in Slider_WrapPanel.Children)
                        {
                            if (item.name == "TK_Slider_level" + i.ToString())
                            {
                                item.IsEnabled = false;
                            }
                          
                        }
                    }
                }
     
            }
        }

        public void RedrawItems()
        {


            if (this.Slider_WrapPanel.Children.Count > this.current_count)
            {
                while (this.Slider_WrapPanel.Children.Count > this.current_count)
                {
                    this.Slider_WrapPanel.Children.RemoveAt(this.Slider_WrapPanel.Children.Count - 1);
                }

            }
            else if (this.Slider_WrapPanel.Children.Count < this.current_count)
            {
                while (this.Slider_WrapPanel.Children.Count < this.current_count)
                {
                    int count = this.Slider_WrapPanel.Children.Count;
                    var item = prefix + this.Slider_WrapPanel.Children.Count.ToString();
                    var slider = this.slider + this.Slider_WrapPanel.Children.Count.ToString();
                    // The default port equals the row index, clamped to the last port, e.g. row 5
                    // with 4 ports gets index 3.
                    int selecedIndex = this.Slider_WrapPanel.Children.Count < this.ports.Length ? this.Slider_WrapPanel.Children.Count : this.ports.Length - 1;
                    var channelItem = new SliderSettingItem();

                    channelItem.Name = item;
                    channelItem.Init(item, this.ports, selecedIndex, slider, count);

                    this.Slider_WrapPanel.Children.Add(channelItem);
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
            if (this.TK_Slider_Levels.Items.Count < max_count)
            {
                // Items are the ints 1 to max in order. Growing appends the missing numbers;
                // shrinking removes values above max from the top down.
                for (int start = this.TK_Slider_Levels.Items.Count + 1; start <= max_count; start++)
                {

                    TK_Slider_Levels.Items.Add(start);
                }
            }
            else
            {
                for (int start = this.TK_Slider_Levels.Items.Count; start >= max_count + 1; start--)
                {
                    TK_Slider_Levels.Items.Remove(start);
                }
            }
           
            // Existing rows get the new port list before the count changes, because rows that
            // survive a redraw are never re-initialised.
            if (this.Slider_WrapPanel.Children.Count != 0)
            {
                foreach (SliderSettingItem item in this.Slider_WrapPanel.Children)
                {
                    item.InitPorts(this.ports);
                }
            }
            // When the stored count exceeds the item count, e.g. 7 with a max of 5, index 4
            // selects the last item, 5. Otherwise the item equal to the stored count is selected.
            // A changed selection runs the handler, which redraws.
            if (this.TK_Slider_Levels.Items.Count < this.current_count)
            {
                this.current_count = _current_count - 1;
                this.TK_Slider_Levels.SelectedIndex = this.current_count;
            }
            else
            {
                this.TK_Slider_Levels.SelectedIndex = this.current_count-1;
            }
            return 0;
        }
    }
}

/*
 * Keeps a row of SliderSettingItem controls for I/O outputs, one per output, next to a count combo
 * and an ON/OFF function combo. Init fills the count combo and selects the default count. The
 * count combo's selection handler turns the chosen index into current_count and calls RedrawItems,
 * which trims or appends rows until they match. RedrawItems reads ports, so Init must run before
 * any redraw.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// IoSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class IoSettingControl : UserControl
    {
        public IoSettingControl()
        {
            InitializeComponent();
            // Index 0 is ON and index 1 is OFF; Init selects index 1, so OFF is the starting
            // choice.
            TK_IOoutput_function.Items.Add("ON");
            TK_IOoutput_function.Items.Add("OFF");
        }
        private int max_count;
        private int current_count;
        private string prefix = "TK_Filter2Channel";
        private string[] ports;
        public void Init(string title, string prefix, int max_count, int default_count, string[] ports)
        {
            this.prefix = prefix;
            this.ports = ports;
            this.max_count = max_count;
            // The combo items are the counts 1 to max_count, so index i stands for count i+1; a
            // default_count of 4 selects index 3.
            for (var count = 1; count <= max_count; count++)
            {
                TK_IOoutput_NUM.Items.Add(count);
            }
            current_count = default_count;
            TK_IOoutput_NUM.SelectedIndex = current_count - 1;
            fc_title.Content = title;
            TK_IOoutput_function.SelectedIndex = 1;
        }

        private void TK_IOoutput_NUM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This maps the index back to a count, the reverse of Init: index 3 gives 4 rows.
            current_count = TK_IOoutput_NUM.SelectedIndex + 1;
            RedrawItems();
        }
        /// <summary>
        /// Changes only as many rows as needed, removing or appending at the end, so the existing
        /// rows and their settings stay in place. A new row at position i is named prefix+i and
        /// starts on port i, capped at the last port: with 3 ports, row 4 starts on port 2.
        /// </summary>
        private void RedrawItems()
        {
            if (IoSetting_WrapPanel.Children.Count > current_count)
            {
                while (IoSetting_WrapPanel.Children.Count > current_count)
                {
                    IoSetting_WrapPanel.Children.RemoveAt(IoSetting_WrapPanel.Children.Count - 1);
                }
            }
            else if (IoSetting_WrapPanel.Children.Count < current_count)
            {
                while (IoSetting_WrapPanel.Children.Count < current_count)
                {
                    var cur_idx = IoSetting_WrapPanel.Children.Count;
                    string _name = this.prefix + IoSetting_WrapPanel.Children.Count.ToString();
                    int defval = IoSetting_WrapPanel.Children.Count <ports.Length ? IoSetting_WrapPanel.Children.Count : ports.Length - 1;
                    SliderSettingItem setting_item = new SliderSettingItem();
                    setting_item.Init(_name, ports, defval,"", cur_idx);
                    setting_item.Name = _name;
                    IoSetting_WrapPanel.Children.Add(setting_item);
                }
            }
        }

        public void SetClassicMod()
        {

        }

        public void SetSensitiveMod()
        {

        }
        public void SetStableMod()
        {
            
        }
        public void SetLowpowerMod()
        {
            
        }
    }
}

/*
 * Keeps a row of SliderSettingItem controls for matrix rows, one per row, with the count chosen in
 * a combo and an ON/OFF function combo beside it. Init stores the name prefixes, the ports and the
 * default count. Change sets new ports and prefixes and rebuilds the count combo to hold 1 to the
 * given maximum. It then passes the ports to the existing rows and reselects a count. The count
 * combo's selection handler takes the selected value as current_count and calls RedrawItems, which
 * adds or removes rows at the end.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// MatrixRowSetting.xaml 的交互逻辑
    /// </summary>
    public partial class MatrixRowSetting : UserControl
    {
        public MatrixRowSetting()
        {
            InitializeComponent();
            // Index 0 is ON and index 1 is OFF.
            TK_Matrix_Function.Items.Add("ON");
            TK_Matrix_Function.Items.Add("OFF");
        }
        private int current_count;
        private string prefix = "TK_Matrix_Row_NUM";
        private string slider = "TK_Ch";
        public string[] ports;
        public void Init(string title, string prefix, string slider, int max_count, int default_count, string[] ports)
        {
            this.prefix= prefix;
            this.slider = slider;
            this.ports = ports;
            current_count = default_count;
        }
        private void TK_Matrix_Row_NUM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null SelectedItem means nothing is selected, and the rows are then left unchanged.
            if (TK_Matrix_Row_NUM.SelectedItem != null)
            {
                // The combo items are the counts 1 to the maximum, so the selected value is used
                // directly as the number of rows.
                current_count = Convert.ToInt32(TK_Matrix_Row_NUM.SelectedItem);
                RedrawItems();
            }
            
        }
        private void RedrawItems()
        {
            if (MatrixRow_WrapPanel.Children.Count > current_count)
            {
                while (MatrixRow_WrapPanel.Children.Count > current_count)
                {
                    MatrixRow_WrapPanel.Children.RemoveAt(MatrixRow_WrapPanel.Children.Count - 1);
                }
            }
            else if (MatrixRow_WrapPanel.Children.Count < current_count)
            {
                while (MatrixRow_WrapPanel.Children.Count < current_count)
                {
                    var cur_idx = MatrixRow_WrapPanel.Children.Count;
                    // Row i is named prefix+i and its sliders use slider+i. Its starting port is
                    // i, capped at the last port: with 2 ports, row 3 starts on port 1.
                    string _name = this.prefix + MatrixRow_WrapPanel.Children.Count.ToString();
                    string  slider_prefix = this.slider + MatrixRow_WrapPanel.Children.Count.ToString();
                    int defval = MatrixRow_WrapPanel.Children.Count < ports.Length ? MatrixRow_WrapPanel.Children.Count:ports.Length-1;
                    SliderSettingItem setting_item = new SliderSettingItem();
                    // The control's Name is set to the same generated name that Init receives.
                    setting_item.Name = _name;
                    setting_item.Init(_name, ports, defval,slider_prefix, cur_idx);
                    MatrixRow_WrapPanel.Children.Add(setting_item);
                }
            }
        }
        public int Change(int _current_count, string prefix , string slider , string[] ports)
        {
            this.ports = ports;
            this.prefix = prefix;
            this.slider = slider;
            int max_line =_current_count;

            // The count combo is brought to exactly 1 to max_line. Missing counts are appended,
            // and counts above max_line are removed by value from the highest down.
            if (TK_Matrix_Row_NUM.Items.Count < max_line)
            {
                for (var count = TK_Matrix_Row_NUM.Items.Count+1; count <= max_line; count++)
                {

                    TK_Matrix_Row_NUM.Items.Add(count);
                }

            }
            else
            {
                for (var count = TK_Matrix_Row_NUM.Items.Count; count >= max_line+1; count--)
                {
                    TK_Matrix_Row_NUM.Items.Remove(count);
                }

            }
            if (MatrixRow_WrapPanel.Children.Count != 0)
            {
                // All children are SliderSettingItem rows from RedrawItems, so the cast holds, and
                // each one is given the new ports.
                foreach (SliderSettingItem line in MatrixRow_WrapPanel.Children)
                {
                    line.InitPorts(ports);
                }
            }

            // When the old count exceeds the new list, the last item is selected (max 4 gives
            // index 3) and the handler sets the count to 4. Otherwise the current count is
            // selected at index current_count-1.
            if (TK_Matrix_Row_NUM.Items.Count < current_count)
            {
                current_count =_current_count-1;
                TK_Matrix_Row_NUM.SelectedIndex = current_count;
            }
            else
            {
                TK_Matrix_Row_NUM.SelectedIndex = current_count-1;
            }
            // The method returns 0 on every path.
            return 0;
        }
    }
}

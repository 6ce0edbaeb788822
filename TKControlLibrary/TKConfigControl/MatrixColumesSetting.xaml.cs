/*
 * Keeps a row of SliderSettingItem controls for matrix columns, one per column, with the count
 * chosen in a combo. Init only stores the name prefixes and the default count. Change sets the
 * ports and prefixes and rebuilds the combo to hold 1 to the given maximum. It then passes the new
 * ports to the existing rows and reselects a count. The combo's selection handler reads the
 * selected value as current_count and calls RedrawItems, which trims or appends rows to match.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// MatrixColumesSetting.xaml 的交互逻辑
    /// </summary>
    public partial class MatrixColumesSetting : UserControl
    {
        public MatrixColumesSetting()
        {
            InitializeComponent();
        }
        private int current_count;
        private string prefix = "TK_Matrix_Column_NUM";
        private string slider = "TK_Ch";
        public string[] ports;

        public void Init(string title, string prefix, string slider, int max_count, int default_count, string[] ports)
        {
            this.prefix= prefix;
            this.slider = slider;
            current_count = default_count;
        }
        private void TK_Matrix_Column_NUM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when nothing is selected; such events leave the rows as they
            // are.
            if(TK_Matrix_Column_NUM.SelectedItem != null)
            {
                // The items are the counts themselves, added by Change, so the selected value, not
                // its index, is the number of rows.
                current_count = Convert.ToInt32(TK_Matrix_Column_NUM.SelectedItem);
                RedrawItems();
            }
            
        }
        private void RedrawItems()
        {
            if (MatrixColumes_WrapPanel.Children.Count > current_count)
            {
                while (MatrixColumes_WrapPanel.Children.Count > current_count)
                {
                    MatrixColumes_WrapPanel.Children.RemoveAt(MatrixColumes_WrapPanel.Children.Count - 1);
                }
            }
            else if (MatrixColumes_WrapPanel.Children.Count < current_count)
            {
                while (MatrixColumes_WrapPanel.Children.Count < current_count)
                {
                    // New row i gets the name prefix+i and the slider prefix slider+i. It starts
                    // on port i, capped at the last port.
                    var cur_idx = MatrixColumes_WrapPanel.Children.Count;
                    string _name = this.prefix + MatrixColumes_WrapPanel.Children.Count.ToString();
                    string slider_prefix = this.slider + MatrixColumes_WrapPanel.Children.Count.ToString();
                    int defval = MatrixColumes_WrapPanel.Children.Count <ports.Length ? MatrixColumes_WrapPanel.Children.Count : ports.Length - 1;
                    SliderSettingItem setting_item = new SliderSettingItem();
                    setting_item.Init(_name, ports, defval, slider_prefix, cur_idx);
                    MatrixColumes_WrapPanel.Children.Add(setting_item);
                }
            }
        }
        public int Change(int _current_count, string prefix, string slider, string[] ports)
        {
            this.ports = ports;
            this.prefix = prefix;
            this.slider = slider;
            int max_line = _current_count;
            // Grows the combo by appending the missing counts, or shrinks it by removing each
            // count above max_line from the top down: with 6 items and a max of 4, it removes 6,
            // then 5.
            if (TK_Matrix_Column_NUM.Items.Count < max_line)
            {
                for (var count = TK_Matrix_Column_NUM.Items.Count + 1;count <= max_line; count++)
                {

                    TK_Matrix_Column_NUM.Items.Add(count);
                }

            }
            else
            {
                for (var count = TK_Matrix_Column_NUM.Items.Count; count >= max_line + 1; count--)
                {
                    TK_Matrix_Column_NUM.Items.Remove(count);
                }

            }
            if (MatrixColumes_WrapPanel.Children.Count != 0)
            {
                // Every child is a SliderSettingItem, because RedrawItems adds nothing else. Rows
                // already shown keep their place but get the new port list.
                foreach (SliderSettingItem line in MatrixColumes_WrapPanel.Children)
                {
                    line.InitPorts(ports);
                }
            }
            // If the old count no longer fits, the highest count is selected: with a max of 3,
            // index 2 is chosen and the handler then sets current_count to 3. Otherwise the same
            // count is chosen again at index current_count-1.
            if (TK_Matrix_Column_NUM.Items.Count < current_count )
            {
                current_count = _current_count - 1;
                TK_Matrix_Column_NUM.SelectedIndex =current_count;
            }
            else
            {
                 TK_Matrix_Column_NUM.SelectedIndex = current_count-1;
            }
            // The result is always 0.
            return 0;
        }
    }
}

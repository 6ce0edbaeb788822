/*
 * Hosts an ON/OFF switch and a combo box of channel counts, and keeps a panel filled with one
 * ChannelSettingItem row per selected count. Change stores the port list and fills the count box
 * with the numbers 1 to the maximum. Selecting a count then runs RedrawItems, which trims rows
 * from the end or appends new ones. Threshold, MinValue and MaxValue set through InitDefaultValue
 * reach only rows created afterwards. The mode setters flip the switch, and SetLowpowerMod also
 * forces a threshold onto every existing row.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// SecondProgramme.xaml 的交互逻辑
    /// </summary>
    public partial class SecondProgramme : UserControl
    {
        public static int tkmode2_num = 0;

        public int max_count;
        /// <summary>
        /// Number of rows the panel should hold, taken directly from the selected item's value in
        /// the count box, so an item of 1 means one row.
        /// </summary>
        public int current_count;

        /// <summary>
        /// Port names offered to each row. This stays null until Change runs, so Change has to come
        /// before any count selection reaches RedrawItems.
        /// </summary>
        private string[] ports;
        public SecondProgramme()
        {
            InitializeComponent();
            TK_MODE2.Items.Add("ON");
            TK_MODE2.Items.Add("OFF");
        }

        public int Threshold { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public void InitDefaultValue(int threshold, int minValue, int maxValue)
        {
            Threshold = threshold;
            MinValue = minValue;
            MaxValue = maxValue;

        }
        public string prefix = "TKMODE2_Channel";
        public void Init(string _title, string _prefix, int _numcount, int default_count, string[] ports, ChannelSettingControl _ChannelSettingControl)
        {
            prefix = _prefix;
            this.current_count = default_count;
            // Index 1 is "OFF", the second choice the constructor adds.
            TK_MODE2.SelectedIndex = 1;
        }


        /// <summary>
        /// Builds num labels by appending each index, e.g. num 3 and "Ch" give Ch0, Ch1 and Ch2;
        /// num 0 gives an empty array.
        /// </summary>
        public string[] ChangeItems(int num, string lable)
        {
            var result = new string[num];

            for (int i = 0; i < num; i++)
            {
                result[i] = lable + i.ToString();
            }

            return result;
        }

        private void tkmode2_num_combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (this.tkmode2_num_combobox.SelectedItem != null)
            {
                // Items are the ints added by Change, so the item value itself is the row count.
                this.current_count = Convert.ToInt32(tkmode2_num_combobox.SelectedItem);


                this.RedrawItems();
            }
        }
        private void RedrawItems()
        {


            // Rows are only removed from or added at the end, so each surviving row keeps its
            // index-based name across redraws.
            if (this.Second_WrapPanel.Children.Count > this.current_count)
            {
                while (this.Second_WrapPanel.Children.Count > this.current_count)
                {
                    this.Second_WrapPanel.Children.RemoveAt(this.Second_WrapPanel.Children.Count - 1);
                }

            }
            else if (this.Second_WrapPanel.Children.Count < this.current_count)
            {
                while (this.Second_WrapPanel.Children.Count < this.current_count)
                {
                    int count = this.Second_WrapPanel.Children.Count;
                    var item = prefix + this.Second_WrapPanel.Children.Count.ToString();
                    // The default port is the row's index, clamped to the last port: with 3 ports,
                    // row 4 gets index 2.
                    int selecedIndex = this.Second_WrapPanel.Children.Count < this.ports.Length ? this.Second_WrapPanel.Children.Count : this.ports.Length - 1;
                    // The Threshold property is passed as the value and this name as the row key.
                    string thresholdName = "TKMODE2_Threshold_Channel" + this.Second_WrapPanel.Children.Count.ToString();

                    var channelItem = new ChannelSettingItem();

                    channelItem.Name = item;
                    channelItem.Init(item, this.ports, selecedIndex, this.Threshold, MinValue, MaxValue, thresholdName,count);

                    this.Second_WrapPanel.Children.Add(channelItem);
                }

            }
        }
        /// <summary>
        /// 改变组件
        /// </summary>
        public int Change(int _current_count, string[] _ports)
        {
            this.ports = _ports;
            this.max_count = _current_count;
            // The count box holds the numbers 1 to max in order. With 4 items and a max of 6 this
            // adds 5 and 6; with 6 items and a max of 4 the else branch removes 6, then 5.
            if (this.tkmode2_num_combobox.Items.Count < this.max_count)
            {
                for (int start = this.tkmode2_num_combobox.Items.Count + 1; start <= this.max_count; start++)
                {

                    tkmode2_num_combobox.Items.Add(start);
                }

            }

            else
            {
                for (int start = this.tkmode2_num_combobox.Items.Count; start >= this.max_count + 1; start--)
                {
                    tkmode2_num_combobox.Items.Remove(start);
                }
            }
          
            // A changed selection fires the handler, which redraws the rows. If the stored count
            // no longer fits, e.g. count 8 with max 6, index 5 selects the last item, 6, and the
            // handler then sets current_count to 6.
            if (this.tkmode2_num_combobox.Items.Count < this.current_count)
            {
                this.current_count = _current_count - 1;
                this.tkmode2_num_combobox.SelectedIndex = this.current_count;
            }
            else
            {
                this.tkmode2_num_combobox.SelectedIndex = this.current_count-1;
            }
            return 0;
        }


        public void SetClassicMod()
        {
            TK_MODE2.SelectedItem = "OFF";


        }

        public void SetSensitiveMod()
        {


            TK_MODE2.SelectedItem = "OFF";
        }
        public void SetStableMod()
        {


            TK_MODE2.SelectedItem = "OFF";
        }
        public void SetLowpowerMod()
        {


            TK_MODE2.SelectedItem = "ON";
            if (this.Second_WrapPanel.Children.Count != 0)
            {
                // The cast holds because RedrawItems adds only ChannelSettingItem rows to this
                // panel.
                foreach (ChannelSettingItem item in this.Second_WrapPanel.Children)
                {

                   item.SetThreshold(160);
                }
            }
        }
    }

   
    }

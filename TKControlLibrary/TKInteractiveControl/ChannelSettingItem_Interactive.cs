/*
 * Builds one row of a channel settings panel: a name label and a channel drop-down, plus a
 * threshold label and text box that InitComponents does not add to the panel. Init fills the row.
 * The two change handlers copy the selection and threshold into the shared ItemDict.my_dict and
 * the threshold into SelfAdaptionDebug's channelToThreshold. Each channel change also calls
 * PinControl.SetPin. The handlers are attached in the constructor, so Init and SetValue already
 * trigger them.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using TKControlLibrary.TKDebugManage;
using TKChipClassLibrary;

namespace TKControlLibrary.TKInteractiveControl
{
    public class ChannelSettingItem_Interactive : WrapPanel
    {
        public Label lb_name = new Label();
        public ComboBox cb_channel = new ComboBox();
        public Label lb_threshold = new Label();
        public TextBox tb_threshold = new TextBox();
        private Button button = new Button();
       
        public ChannelSettingItem_Interactive()
        {
            InitComponents(false);
        }
        public ChannelSettingItem_Interactive(bool selfAdaption)
        {
            InitComponents(selfAdaption);
        }
        /// <summary>
        /// Puts the caret in the threshold box and selects all of its text so a rejected value can
        /// be typed over at once; the text itself is kept.
        /// </summary>
        public void SetError()
        {
            tb_threshold.Focus();
            tb_threshold.SelectAll();
        }
        /// <summary>
        /// Assigning SelectedItem and Text runs the two change handlers, so the new port and
        /// threshold reach ItemDict.my_dict and PinControl.SetPin with no further calls.
        /// </summary>
        public void SetValue(string port,int threshold)
        {
            cb_channel.SelectedItem = port;
            tb_threshold.Text= threshold.ToString();
        }
        public void SetThreshold(int threshold)
        {
            tb_threshold.Text = threshold.ToString();
        }
        /// <summary>
        /// Order matters: lb_name.Content is set before SelectedIndex because changing the index
        /// raises SelectionChanged, whose handler keys the dictionary by that name. Likewise
        /// tb_threshold.Name is set before Text so the TextChanged handler stores under it. With
        /// minValue 0 and maxValue 255 the label reads 门限(0-255):.
        /// </summary>
        public void Init(string name, string[] channels, int default_channel, int threshold,int minValue,int maxValue, string thresholdname, int k)
        {
            lb_name.Content = name;
            for (int i = 0; i < channels.Length; i++)
            {
                cb_channel.Items.Add(channels[i]);
            }
            cb_channel.SelectedIndex = default_channel;
            lb_threshold.Content = "门限(" + minValue.ToString() + "-" + maxValue.ToString() + "):";
            tb_threshold.Name = thresholdname;
            tb_threshold.Text = threshold.ToString();
            
        }
        /// <summary>
        /// Runs the full Init, then replaces the range label with a fixed one that shows no minimum
        /// or maximum.
        /// </summary>
        public void Init(string name, string[] channels, int default_channel, int threshold, int minValue, int maxValue, bool selfAdaption, string thresholdname, int k)
        {
            Init(name, channels, default_channel, threshold,minValue,maxValue, thresholdname, k);
            lb_threshold.Content = "        门限:";
        }
        /// <summary>
        /// Every edit, including text set from code, rewrites the entry keyed by the text box Name.
        /// </summary>
        private void tb_threshold_TextChanged(object sender, EventArgs e)
        {
            if (ItemDict.my_dict.ContainsKey(tb_threshold.Name))
                ItemDict.my_dict[tb_threshold.Name] = tb_threshold.Text;
            else
                ItemDict.my_dict.Add(tb_threshold.Name,tb_threshold.Text);

            // For a name like "TK_Channel3", the suffix 3 becomes the channelToThreshold key.
            // Other names are not stored. Text that doesn't parse is stored as 0.
            if (lb_name.Content.ToString().StartsWith("TK_Channel", StringComparison.Ordinal))
            {
                int value; int.TryParse(tb_threshold.Text, out value);
                // A suffix that is not an integer, as in TK_ChannelA, makes int.Parse throw.
                SelfAdaptionDebug.GetInstance().channelToThreshold[int.Parse(lb_name.Content.ToString().Substring(10))] = value;
            }
        }
        /// <summary>
        /// Stores the selected item's text, or null when nothing is selected, under the channel
        /// name, then calls PinControl.SetPin.
        /// </summary>
        private void cb_channel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ItemDict.my_dict.ContainsKey(lb_name.Content.ToString()))
            {
               if (cb_channel.SelectedItem== null)
                    ItemDict.my_dict[lb_name.Content.ToString()] =null;
                else
                    ItemDict.my_dict[lb_name.Content.ToString()] =cb_channel.SelectedItem.ToString();
            }
               
            else
            {
                if (cb_channel.SelectedItem == null)
                    ItemDict.my_dict.Add(lb_name.Content.ToString(), null);
                else
                    ItemDict.my_dict.Add(lb_name.Content.ToString(), cb_channel.SelectedItem.ToString());
            }                  
            PinControl.SetPin();
        }
        private void InitComponents(bool selfAdaption)
        {
            this.Margin = new Thickness(50, 3, 6, 3);
            lb_name.Width = 90;
            cb_channel.Width = 60;
            cb_channel.Height = 20;
            cb_channel.SelectionChanged += new SelectionChangedEventHandler(this.cb_channel_SelectedIndexChanged);
            // MaxLength limits typing to five characters; text set from code is not limited.
            tb_threshold.MaxLength = 5;
            tb_threshold.Width = 40;
            tb_threshold.Height = 20;
          
            tb_threshold.TextChanged += new TextChangedEventHandler(this.tb_threshold_TextChanged);
            

            this.Children.Add(lb_name);
            this.Children.Add(cb_channel);
            
        }
       
        private void button_Click(object sender, EventArgs e)
        {
            
        }
    }
}

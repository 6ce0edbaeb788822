/*
 * Builds one settings row in a WrapPanel. The row holds a name label, a channel combo box, a
 * threshold label and a threshold box of up to five characters. A button is added only when the
 * constructor flag is true. Call Init after construction to fill the row. From then on, the change
 * handlers write each edit into the shared ItemDict.my_dict, keyed by the name label for the
 * channel and by the text box Name for the threshold. Rows whose name starts with TK_Channel also
 * copy their threshold into SelfAdaptionDebug.
 */
using System;
using TKControlLibrary.TKDebugManage;
using System.Windows.Controls;
using System.Windows.Input;

namespace TKControlLibrary.TKConfigControl
{
    public class ChannelSettingItem :WrapPanel 
    {
        public Label lb_name = new Label();
        public ComboBox cb_channel = new ComboBox();
        Label lb_threshold = new Label();
        public TextBox tb_threshold = new TextBox();
        Button button = new Button();
        /// <summary>
        /// Focuses the threshold box and selects all its text, so a rejected value can be retyped
        /// at once.
        /// </summary>
        public void SetError()
        {
            this.tb_threshold.Focus();
            this.tb_threshold.SelectAll();
        }

        public ChannelSettingItem()
        {
            InitComponents(false);
        }
        public ChannelSettingItem(bool selfAdaption)
        {
            InitComponents(selfAdaption);
        }
        /// <summary>
        /// Both assignments raise the change handlers below when the value differs, so ItemDict is
        /// updated as well.
        /// </summary>
        public void SetValue(string port, int threshold)
        {
            this.cb_channel.SelectedItem = port;
            this.tb_threshold.Text = threshold.ToString();
        }

        public void SetThreshold(int threshold)
        {
            this.tb_threshold.Text = threshold.ToString();
        }

        /// <summary>
        /// Order matters here. lb_name.Content is set before SelectedIndex because the
        /// SelectionChanged it raises uses the name as the ItemDict key. tb_threshold.Name is set
        /// before Text for the same reason in the TextChanged handler. Items are appended, so a
        /// second call adds the channels again. With minValue 0 and maxValue 255 the label reads
        /// 门限(0-255):.
        /// </summary>
        public void Init(string name, string[] channels, int default_channel, int threshold, int minValue, int maxValue,string thresholdname,int k)
        {
            this.lb_name.Content = name;
            for (int i = 0; i < channels.Length; i += 1)
            {
                this.cb_channel.Items.Add(channels[i]);
            }
            this.cb_channel.SelectedIndex = default_channel;
            this.lb_threshold.Content = "门限(" + minValue.ToString() + "-" + maxValue.ToString() + "):";
            this.tb_threshold.Name = thresholdname;
            this.tb_threshold.Text = threshold.ToString();
        }
        /// <summary>
        /// Runs the first overload, then replaces the range text with a label that shows no limits.
        /// </summary>
        public void Init(string name, string[] channels, int default_channel, int threshold, int minValue, int maxValue, bool selfAdaption, string thresholdname, int k)
        {
            this.Init(name, channels, default_channel, threshold, minValue, maxValue, thresholdname, k);
            this.lb_threshold.Content = "        门限:";
        }

        /// <summary>
        /// Adds or overwrites the threshold text in ItemDict under the text box Name. For a row
        /// named TK_Channel3, Substring(10) gives "3" and the parsed value goes to entry 3 of
        /// channelToThreshold. Text that does not parse stores 0, since TryParse leaves th at zero.
        /// A non-numeric suffix makes int.Parse throw.
        /// </summary>
        void tb_threshold_TextChanged(object sender, EventArgs e)
        {
            if (ItemDict.my_dict.ContainsKey(this.tb_threshold.Name))
            {
                ItemDict.my_dict[this.tb_threshold.Name] = this.tb_threshold.Text;
            }
            else
            {
                ItemDict.my_dict.Add(this.tb_threshold.Name, this.tb_threshold.Text);
            }
            if (this.lb_name.Content.ToString().StartsWith("TK_Channel", StringComparison.Ordinal))
            {
                int th;
                int.TryParse(this.tb_threshold.Text, out th);
                SelfAdaptionDebug.GetInstance().channelToThreshold[int.Parse(this.lb_name.Content.ToString().Substring(10))] = th;
            }
        }

        /// <summary>
        /// Adds or overwrites the selected channel text under the row name, storing null when
        /// nothing is selected. PinControl.InitPin is called only after the map holds the new
        /// value.
        /// </summary>
        void cb_channel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ItemDict.my_dict.ContainsKey(this.lb_name.Content.ToString()))
            {
                if (this.cb_channel.SelectedItem == null)
                {
                    ItemDict.my_dict[this.lb_name.Content.ToString()] = null;
                }
                else
                {
                    ItemDict.my_dict[this.lb_name.Content.ToString()] = this.cb_channel.SelectedItem.ToString();
                }
            }
            else
            {
                if (this.cb_channel.SelectedItem == null)
                {
                    ItemDict.my_dict.Add(this.lb_name.Content.ToString(), null);
                }
                else
                {
                    ItemDict.my_dict.Add(this.lb_name.Content.ToString(), this.cb_channel.SelectedItem.ToString());
                }
            }
            PinControl.InitPin();
        }
        /// <summary>
        /// Children are added in display order. Key presses in the threshold box first pass through
        /// the shared TKStart.TK_d_Input_KeyPress handler.
        /// </summary>
        void InitComponents(bool selfAdaption)
        {
            this.Margin = new System.Windows.Thickness(4, 3, 6, 3);
            this.cb_channel.Width = 60;
            this.cb_channel.Height = 20;
            this.cb_channel.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(cb_channel_SelectedIndexChanged);
            this.tb_threshold.MaxLength = 5;
            this.tb_threshold.Width = 40;
            this.tb_threshold.Height = 20;
            this.tb_threshold.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(TKStart.TK_d_Input_KeyPress);
            this.tb_threshold.TextChanged += new System.Windows.Controls.TextChangedEventHandler(tb_threshold_TextChanged);
            this.Children.Add(this.lb_name);
            this.Children.Add(this.cb_channel);
            this.Children.Add(this.lb_threshold);
            this.Children.Add(this.tb_threshold);
            if (selfAdaption)
            {
                this.button.Width = 40;
                this.button.Height = 25;
                this.button.Click += new System.Windows.RoutedEventHandler(button_Click);
                this.Children.Add(button);
            }

        }
        /// <summary>
        /// Stores this row's name as SelfAdaptionDebug's ChannelString.
        /// </summary>
        void button_Click(object sender, EventArgs e)
        {
            SelfAdaptionDebug.GetInstance().ChannelString = lb_name.Content.ToString();
        }


    }
}

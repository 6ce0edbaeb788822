/*
 * A WPF user control that hosts the debug panel. It creates a Debugger, a start control and up to
 * nine DebugGraphicsControl graphs laid out in a grid. Every 10 ms a timer moves text from the
 * static MessageQueue into the message list and passes StatusQueue entries to setstartmsg; both
 * queues are locked while they are read. Checkbox states across the visible graphs are combined
 * into the debugger's flags. Numeric boxes set the read interval and the repaint interval, and
 * buttons open the channel settings, open the key panel or reset the chip.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;
using static TKControlLibrary.TKDebugManage.Debugger;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using TKControlLibrary.TKDebugControl;
using TKControlLibrary.TKDebugManage;
namespace TKControlLibrary.TKDebugManage
{
    /// <summary>
    /// DebugMainControl.xaml 的交互逻辑
    /// </summary>
    public partial class DebugMainControl : UserControl
    {
       
        KeyPanelWindow keyPanelWindow;
       
        DebugStartControl debugStartControl;
        SerialComm comm;
        Debugger debugger;
        DebugGraphicsControl[] paints;
        /// <summary>
        /// InitDebugPanel replaces both static queues, so each new instance of this control swaps
        /// them out for every producer that reads the static fields.
        /// </summary>
        public static Queue<string> MessageQueue;
        DispatcherTimer message_timer;
        string[] ports;
        public static Queue<string> StatusQueue = new Queue<string>();
       
        /// <summary>
        /// The allowed graph counts; ResetPaintsLayout has a grid shape only for these four values.
        /// </summary>
        List<int> cb_paint_list = new List<int>() { 1,4,6,9};
        public delegate void Setstartmsg(string str);
        public event Setstartmsg setstartmsg;
        public bool CommIsOk = true;
        public DebugMainControl()
        {
            InitializeComponent();
            cb_paint_count.ItemsSource = cb_paint_list;

           numeric_read_tick.numbericTxt.TextChanged += ReadTick_TextChanged;
          numeric_read_tick.numbericTxt.PreviewKeyDown += TKStart.TK_d_Input_KeyPress;
          numeric_refresh_tick.numbericTxt.TextChanged += RefreshTick_TextChanged;
          
          numeric_refresh_tick.numbericTxt.PreviewKeyDown += TKStart.TK_d_Input_KeyPress;
            // InitDebugPanel must run first, because it creates the debugger and the paints array
            // that debugInit receives.
            InitDebugPanel();

            debugStartControl = new DebugStartControl();
            debugStartControl.setstartmsg += new DebugStartControl.Setstartmsg(Debugstartcontrol_setstartmsg);
            debugStartControl.setChannlNum += new DebugStartControl.SetChannlNum(DebugStartControl_setChannlNum);
          
            debugStartControl.debugInit(comm, debugger, paints, paint_count);

            debug_start_panel.Children.Add(debugStartControl);
            
           
            // Fills each of the nine slots of the polyline, label and ellipse arrays.
            for (int i = 0; i < polyline.Length; i++)
            {
                polyline[i] = new Polyline();
                label[i] = new Label
                {
                    FontSize = 16
                };
                ellipse[i] = new Ellipse
                {
                    Fill = System.Windows.Media.Brushes.Gray,
                    Width = 20,
                    Height = 20
                };
            }
            lvap = new ListViewAutomationPeer(lb_message);
        }

        int numchannel;
        private void DebugStartControl_setChannlNum(int num)
        {
            Setchannel(num);
            numchannel = num;
        }
        /// <summary>
        /// Replaces the header with one label: "TK_Channel" followed by each channel index
        /// right-aligned in a nine-character column. For example, num = 3 appends "        0", "
        /// 1" and "        2".
        /// </summary>
        public void Setchannel(int num)
        {
            int numchar = 9;//以这个数为间隔
            dataName_WrapPanel.Children.Clear();
            FontFamily fontFamily = new FontFamily("YouYuan");
            Label named_label = new Label
            {
                Content = "TK_Channel      ",
                FontFamily = fontFamily,
                FontSize = 14
            };


            string channel = "TK_Channel      ";
            dataName_WrapPanel.Children.Add(named_label);
            for (int i = 0; i < num; i++)
            {
                channel += i.ToString().PadLeft(numchar, ' ');
            }

            named_label.Content = channel;
        }
        private void Debugstartcontrol_setstartmsg(string str)
        {
            if (this.setstartmsg != null)
            {
                setstartmsg(str);
            }
        }
     
        private void RefreshTick_TextChanged(object sender, TextChangedEventArgs e)
        {
            
            // Empty text or "0" is ignored, so the timer interval never becomes zero. Values above
            // 100 push the box back to 100, and the interval is then taken from the box text in
            // milliseconds.
            if (((TextBox)sender).Text.Trim() == ""|| ((TextBox)sender).Text.Trim()=="0")
            {
                return;
            }
            if (Convert.ToInt32(((TextBox)sender).Text.Trim()) > 100)
            {
                numeric_refresh_tick.NumericValue = 100;

            }

            timer_paint.Interval = TimeSpan.FromMilliseconds(Convert.ToInt32(((TextBox)sender).Text.Trim()));

        }
        private void ReadTick_TextChanged(object sender, TextChangedEventArgs e)
        {

            
            if (((TextBox)sender).Text.Trim() == ""|| ((TextBox)sender).Text.Trim() == "0")
            {
                return;
            }
            if (Convert.ToInt32(((TextBox)sender).Text.Trim()) > 100)
            {
                numeric_read_tick.NumericValue = 100;

            }

            // Sets the debugger's sampling interval and updates the unit caption on each graph up
            // to the selected count, so the captions show the same millisecond value.
            debugger.ReadDataInterval = Convert.ToInt32(((TextBox)sender).Text.Trim());
            for (int i=0;i<(int)cb_paint_count.SelectedItem;i++)
            {
                paints[i].label_unit.Content = "(单位:"+ Convert.ToInt32(((TextBox)sender).Text.Trim()).ToString() + "ms)";
            }

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
         

        }

        
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
           
        }
        DispatcherTimer timer_paint = new DispatcherTimer();
      
        private void Break_btn_Click(object sender, RoutedEventArgs e)
        {



        }

        Polyline[] polyline = new Polyline[9];
        Label[] label = new Label[9];
        Ellipse[] ellipse = new Ellipse[9];
        /// <summary>
        /// Redraws only the graphs currently in use; the slots above paint_count may hold hidden
        /// instances.
        /// </summary>
        private void Timer_paint_Tick(object sender, EventArgs e)
        {
            
                for (int i = 0; i < paint_count; i++)
            {
                    paints[i].PaintGraphics();
            }
        }

        private int paint_count;
        /// <summary>
        /// Creates the debugger before the combo boxes are filled, because their selection handlers
        /// read it. The output items are listed in order, so their indexes 0 to 3 become
        /// debugger.OutputType. SetPaintCount(1) returns early if the selection change has already
        /// set one graph.
        /// </summary>
        private void InitDebugPanel()
        {
            debugger = new Debugger();
            MessageQueue = new Queue<string>();
            StatusQueue = new Queue<string>();
            message_timer = new DispatcherTimer();
            message_timer.Tick += Message_timer_Tick;
            message_timer.Interval = TimeSpan.FromMilliseconds(10);
            message_timer.Start();

            cb_output.Items.Add("采样数据");
            cb_output.Items.Add("滤波数据");
            cb_output.Items.Add("基线数据");
            cb_output.Items.Add("差值");
            cb_output.SelectedIndex = 0;
            paints = new DebugGraphicsControl[9];
            cb_paint_count.SelectedIndex = 0;
            SetPaintCount(1);
        }

        /// <summary>
        /// 把调试器放入队列的数据行移到列表中并显示最新一行，状态信息交给setstartmsg
        /// </summary>
        private void Message_timer_Tick(object sender, EventArgs e)
        {
            // Takes one reference to the queue so that the lock and the dequeuing work on the same
            // object. The list scrolls only when new items arrived.
            Queue<string> messages = MessageQueue;
            int count = lb_message.Items.Count;
            lock (messages)
            {
                while (messages.Count > 0)
                {
                    lb_message.Items.Add(messages.Dequeue());
                }
            }
            if (lb_message.Items.Count > count)
            {
                lb_message.ScrollIntoView(lb_message.Items[lb_message.Items.Count - 1]);
            }
            // Status texts are copied out under the lock and the event is raised afterwards, so
            // subscribers never run while the queue is locked.
            List<string> status = new List<string>();
            lock (StatusQueue)
            {
                while (StatusQueue.Count > 0)
                {
                    status.Add(StatusQueue.Dequeue());
                }
            }
            foreach (string str in status)
            {
                setstartmsg?.Invoke(str);
            }
        }

        private void SListView_ItemDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// When the count shrinks, the extra graphs are disabled and removed from the panel but
        /// kept in the array. When it grows, only empty slots get a new graph, with checkbox
        /// handlers and data queue set up. For example, going from 9 to 4 and then to 6 reuses the
        /// graphs in slots 4 and 5. The static DebugStartControl.paint_count is updated as well.
        /// </summary>
        private void SetPaintCount(int count)
        {
            if (count == paint_count)
            {
                return;
            }
            else if (paint_count > count)
            {
                for (int i = count; i < paint_count; i++)
                {
                    paints[i].Disable();
                    paint_panel.Children.Remove(paints[i]);
                }
            }
            else if (paint_count < count)
            {
                for (int i = paint_count; i < count; i++)
                {
                    if (paints[i] == null)
                    {
                        paints[i] = new DebugGraphicsControl();
                        paints[i].cb_sample.Checked += Cb_sample_Checked;
                        paints[i].cb_filter.Checked += Cb_sample_Checked;
                        paints[i].cb_baseline.Checked += Cb_sample_Checked;
                        paints[i].cb_delta.Checked += Cb_sample_Checked;
                        paints[i].cb_sample.Unchecked += Cb_sample_Checked;
                        paints[i].cb_filter.Unchecked += Cb_sample_Checked;
                        paints[i].cb_baseline.Unchecked += Cb_sample_Checked;
                        paints[i].cb_delta.Unchecked += Cb_sample_Checked;
                        paints[i].InitDataQueue(debugger);
                        paints[i].InitChannelCount();
                    }
                    paint_panel.Children.Add(paints[i]);
                }
            }
            paint_count = count;
            DebugStartControl.paint_count = count;
            ResetPaintsLayout();
        }

        /// <summary>
        /// Each debugger flag is 1 only when every visible graph has that box checked; one
        /// unchecked box sets it to 0. Hidden graphs are not counted. The flags are written under a
        /// lock on the debugger.
        /// </summary>
        private void Cb_sample_Checked(object sender, RoutedEventArgs e)
        {
            bool sample = true;
            bool filter = true;
            bool baseline = true;
            bool delta = true;
            for (int i = 0; i < paint_count; i++)
            {
                sample = sample && paints[i].cb_sample.IsChecked.Value;
                filter = filter && paints[i].cb_filter.IsChecked.Value;
                baseline = baseline && paints[i].cb_baseline.IsChecked.Value;
                delta = delta && paints[i].cb_delta.IsChecked.Value;
            }

            lock (this.debugger)
            {
                if (!sample)
                {
                    this.debugger.sampleFlag = 0;
                }
                else
                {
                    this.debugger.sampleFlag = 1;
                }

                if (!filter)
                {
                    this.debugger.filterFlag = 0;
                }
                else
                {
                    this.debugger.filterFlag = 1;
                }

                if (!baseline)
                {
                    this.debugger.baselineFlag = 0;
                }
                else
                {
                    this.debugger.baselineFlag = 1;
                }

                if (!delta)
                {
                    this.debugger.deltaFlag = 0;
                }
                else
                {
                    this.debugger.deltaFlag = 1;
                }
            }
        }

        /// <summary>
        /// Builds a 3x3 grid, then trims it: 1 graph has no rows or columns, 4 gives 2x2, 6 gives
        /// two rows of three and 9 keeps 3x3.
        /// </summary>
        private void ResetPaintsLayout()
        {
            paint_panel.RowDefinitions.Clear();
            paint_panel.ColumnDefinitions.Clear();
            RowDefinition row1 = new RowDefinition();
            RowDefinition row2 = new RowDefinition();
            RowDefinition row3 = new RowDefinition();
            ColumnDefinition column1 = new ColumnDefinition();
            ColumnDefinition column2 = new ColumnDefinition();
            ColumnDefinition column3 = new ColumnDefinition();
            paint_panel.RowDefinitions.Add(row1);
            paint_panel.RowDefinitions.Add(row2);
            paint_panel.RowDefinitions.Add(row3);
            paint_panel.ColumnDefinitions.Add(column1);
            paint_panel.ColumnDefinitions.Add(column2);
            paint_panel.ColumnDefinitions.Add(column3);
            paint_panel.ShowGridLines = true;
            switch (paint_count)
            {
                case 1:
                    {
                        paint_panel.RowDefinitions.Clear();
                        paint_panel.ColumnDefinitions.Clear();
                    }
                    break;
                case 4:
                    {
                        paint_panel.RowDefinitions.Remove(row3);
                        paint_panel.ColumnDefinitions.Remove(column3);
                    }
                    break;
                case 6:
                    {
                        paint_panel.RowDefinitions.Remove(row3);
                    }
                    break;
                case 9:
                    {

                    }
                    break;
            }

            if (paint_count == 4)
            {
                // Counts 4: graphs 0 and 1 go to row 0 and graphs 2 and 3 to row 1. j wraps after
                // column 1, so both rows use columns 0 and 1.
                int j = 0;
                for (int i = 0; i < paint_count; i++)
                {
                    if (j > 1)
                    {
                        j = 0;
                    }
                    if (i <= 1)
                    {

                        Grid.SetRow(paints[i], 0);
                        Grid.SetColumn(paints[i], j);
                        j++;
                    }
                    else
                    {
                        Grid.SetRow(paints[i], 1);
                        Grid.SetColumn(paints[i], j);
                        j++;
                    }
                }
            }

            if (paint_count > 4)
            {
                // Counts above 4 are placed three per row. For example, graph 4 goes to row 1,
                // column 1. Only in this case is each graph repainted right after it is placed.
                int j = 0;
                for (int i = 0; i < paint_count; i++)
                {
                    if (j > 2)
                    {
                        j = 0;
                    }
                    if (i <= 2)
                    {

                        Grid.SetRow(paints[i], 0);
                        Grid.SetColumn(paints[i], j);
                        j++;
                    }
                    if (i > 2 && i <= 5)
                    {
                        Grid.SetRow(paints[i], 1);
                        Grid.SetColumn(paints[i], j);
                        j++;
                    }
                    if (i > 5 && i <= 8)
                    {
                        Grid.SetRow(paints[i], 2);
                        Grid.SetColumn(paints[i], j);
                        j++;
                    }
                    paints[i].PaintGraphics();
                }
            }

        }

        private void cb_checkedChanged(object sender, EventArgs e)
        {
        }
      
        public ListViewAutomationPeer lvap;
        private void cb_output_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            // The selected index maps to the order of the output items, and the header is rebuilt
            // using the last channel count received from the start control.
            debugger.OutputType = ((ComboBox)sender).SelectedIndex;
            Setchannel(numchannel);


        }

       


        private void btn_ChannelSetting_Click(object sender, RoutedEventArgs e)
        {
            // An existing settings window is reused while it is still loaded; otherwise a new one
            // is created and given the debugger, then shown modally.
            if (channel_setting == null || !this.channel_setting.IsLoaded)
            {
                channel_setting = new ChannelSettingWindow();
                channel_setting.init(debugger);
               
            }
            channel_setting.Owner = Application.Current.MainWindow;
            channel_setting.ShowDialog();
        }

        public static int y_px;
        private void btn_key_Click(object sender, RoutedEventArgs e)
        {
            // The key flag is set before the key panel opens. The window is created again only if
            // none exists or the previous one is no longer loaded.
            debugger.keyFlag = 1;
            if (keyPanelWindow == null || !  (this.keyPanelWindow.IsLoaded))
            {
                keyPanelWindow = new KeyPanelWindow();
                keyPanelWindow.InitLights(debugger);
            }
          keyPanelWindow.Show();
            keyPanelWindow.StartSwitch();
            keyPanelWindow.Show();
        }
         ChannelSettingWindow channel_setting;
        private void cb_paint_count_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // The item is parsed from its text, so only the int values in cb_paint_list reach
            // SetPaintCount.
            SetPaintCount(int.Parse(cb.SelectedItem.ToString()));
        }

     
        private void save_check_Checked(object sender, RoutedEventArgs e)
        {



            // Turning saving on also makes the debugger switch its log path; the Unchecked handler
            // below only copies the state.
            debugger.savedataFlag = (sender as CheckBox).IsChecked.Value;
            if (debugger.savedataFlag == true)
            {
                debugger.SwitchLogPath();
            }

        }

        private void save_check_Unchecked(object sender, RoutedEventArgs e)
        {
            debugger.savedataFlag = (sender as CheckBox).IsChecked.Value;
        }

        private void chip_reset_Click(object sender, RoutedEventArgs e)
        {
           

            // A reset needs the serial port to be open and the debugger to be stopped. It sends
            // command 93 and shows success or failure, and any exception gets its own message.
            if (!TKStart.com_start)
            {
                MessageBox.Show("串口未打开！");
                return;
            }
                
            if (debugger.State != Debugger.DebugState.Stop)
            {
                MessageBox.Show("请先停止！");
                return;
            }
            try
            {
                byte[] reseiceMessage = new byte[0];
                if (!debugger.SendCommand(93, out reseiceMessage))
                {
                    MessageBox.Show("芯片复位失败！");
                }
                else
                    MessageBox.Show("芯片复位成功！");
            }
            catch
            {
                MessageBox.Show("命令发送异常！");
            }
        }
    }
}

/*
 * Lets the user choose how many touch-key channels to use and which port each one maps to, sends
 * that channel list to the device, and imports the settings from an interactive XML file. Init
 * fills the count combo and selects a default count. The count handler then rebuilds one
 * ChannelSettingItem_Interactive row per channel in Channel_WrapPanel, records the count and
 * refreshes the pin setup. The OK button reads each channel's port from the static
 * ItemDict.my_dict, builds a framed command with a checksum and sends it through the Debugger. It
 * reports the outcome through setstartmsg. Init has to run before the count changes, because rows
 * are built from its ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TKControlLibrary.TKDebugManage;
using System.Xml;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// ChannelSetControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChannelSetControl : UserControl
    {
        public static ChannelSetControl channel;
        /// <summary>
        /// Set by Init to the count selected at start; later count changes do not update it.
        /// </summary>
        public static int tk_num;
        /// <summary>
        /// Rows are named with this prefix plus their index. XML import looks rows up by
        /// "TK_Channel" plus index, so it only finds them when this prefix is "TK_Channel".
        /// </summary>
        private string prefix = "TK_Ch";
        private SelfAdaptionDebug selfAdaptionDebugTwo;

        //芯片单次最大支持TKped个数
        private int max_count;
     
        /// <summary>
        /// Number of rows that RedrawItems keeps in the panel.
        /// </summary>
        private int current_count;
        /// <summary>
        /// Port names every row can choose from. Row i preselects ports[i], or the last port once i
        /// runs past the end.
        /// </summary>
        private string[]  ports;

        /// <summary>
        /// Names TK_Ch0 up to MaxChannel-1, rebuilt on each count change for the non-adaptive
        /// setting controls.
        /// </summary>
        private string[] ports1;
        /// <summary>
        /// These setting controls get the new count only when IsSelfAdaptionControl is false.
        /// </summary>
        private TKConfigControl.SliderSettingControl sliderSettingControl1;
        private TKConfigControl.WheelSettingControl wheelSettingControl1;
        private TKConfigControl.SecondProgramme secondProgramme1;
        private TKConfigControl.MatrixColumesSetting matrixColumnSetting1;
        private TKConfigControl.MatrixRowSetting matrixRowSetting1;


        public delegate void Setstartmsg(string str);
        public event Setstartmsg setstartmsg; 
        /// <summary>
        /// Registers this instance in TKInteractive.stepTwoform_channelSetControl, attaches the
        /// debugger to the given SelfAdaptionDebug and resets its ChannelNumber to 0.
        /// </summary>
        public ChannelSetControl(TKDebugManage.Debugger debugger,SelfAdaptionDebug selfAdaptionDebug)
        {

            InitializeComponent();
            TKInteractive.stepTwoform_channelSetControl = this;
            selfAdaptionDebugTwo = selfAdaptionDebug;
          
            selfAdaptionDebugTwo.Debugger = debugger;
     
            selfAdaptionDebugTwo.ChannelNumber = 0;
        }

        private int threshold;

        public int Threshold
        {
            get { return threshold; }
            set{threshold = value;}
        }

        private int minValue;

        public int MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

 
        private int maxValue;

        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        /// <summary>
        /// These values are handed to each row that RedrawItems creates afterwards; rows that
        /// already exist keep their old values. Call it before Init so the first rows get them.
        /// </summary>
        public void InitDefaultValue(int threshold, int minValue, int maxValue) 
        {
            this.Threshold = threshold;
            this.MinValue = minValue;
            this.MaxValue =maxValue;
        
        }


        private bool isSelfAdaptionControl;

        public bool IsSelfAdaptionControl
        {
            get { return isSelfAdaptionControl; }
            set { isSelfAdaptionControl = value; }
        }

        /// <summary>
        /// Switches to self-adaption mode and fills the count combo with 1..max_count.
        /// default_count must be within that range. For example, max 8 and default 4 select index
        /// 3, which is item 4, so tk_num becomes 4. A default of 0 selects index -1, which leaves
        /// SelectedItem null, and the int cast then throws.
        /// </summary>
        public void Init(string title,string prefix, int max_count, int default_count, string[] ports)
        {
            IsSelfAdaptionControl = true;
            this.prefix = prefix;
            this.ports = ports;
            this.max_count = max_count;

            //添加

            cb_count.Items.Clear();
            for (int i = 1; i <= max_count; i++)
            {
                cb_count.Items.Add(i);
            }


            current_count = default_count;
            // Changing the selection raises SelectionChanged, so the count handler builds the rows
            // from here.
            this.cb_count.SelectedIndex = current_count - 1;
            tk_num = (int)cb_count.SelectedItem;
            this.lb_title.Content = title;

        
        }


        /// <summary>
        /// Builds num names from label plus an index starting at 0. For example, (3, "TK_Ch") gives
        /// TK_Ch0, TK_Ch1 and TK_Ch2.
        /// </summary>
        public string[] ChangeItems(int num,string lable)
        {

            string[] arr = new string[num];
          
           
                for (int i = 0; i < num; i++)
                {

                    arr[i] = lable + (i).ToString();
                }

            return arr;
        }

        /// <summary>
        /// Trims rows from the end, or appends new ones, until the panel holds exactly
        /// current_count rows. Rows that survive keep their settings.
        /// </summary>
        private void RedrawItems()
        {
            if (this.Channel_WrapPanel.Children.Count > current_count)
            {
                while (this.Channel_WrapPanel.Children.Count > current_count)
                {
                    this.Channel_WrapPanel.Children.RemoveAt(Channel_WrapPanel.Children.Count - 1);
                }
            }
            else if (this.Channel_WrapPanel.Children.Count < current_count)
            {

                while (this.Channel_WrapPanel.Children.Count < current_count)
                {
                    int index=this.Channel_WrapPanel.Children.Count;
                    string name=prefix+this.Channel_WrapPanel.Children.Count.ToString();

                    // Example: with 3 ports, row 5 preselects index 2. With an empty ports array
                    // this gives -1.
                    int select_index = this.Channel_WrapPanel.Children.Count < ports.Length ? this.Channel_WrapPanel.Children.Count : ports.Length-1;

                    string tag= "TK_Threshold_Channel"+this.Channel_WrapPanel.Children.Count.ToString();
                    // The mode picks the constructor and the Init overload; only the adaptive
                    // variant receives the IsSelfAdaptionControl flag.
                    if ( IsSelfAdaptionControl)
                    {
                        ChannelSettingItem_Interactive  cs = new ChannelSettingItem_Interactive( true);
                        cs.Name = name;
                        cs.Init(name,this.ports, select_index, Threshold, MinValue, MaxValue, IsSelfAdaptionControl, tag, index);
                        this.Channel_WrapPanel.Children.Add(cs);
                    }
                    else
                    {
                        ChannelSettingItem_Interactive cs = new ChannelSettingItem_Interactive();
                        cs.Name = name;
                        cs.Init(name,this.ports, select_index,  Threshold, MinValue, MaxValue,  tag, index);
                        this.Channel_WrapPanel.Children.Add(cs);
                    }

                }


            }
        }

        private void cb_count_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Convert.ToInt32 turns a null selection into 0. So when Init clears the items, the
            // count drops to 0 and every row is removed.
            current_count = Convert.ToInt32(cb_count.SelectedItem);
            RedrawItems();

            ports1 = ChangeItems(TKDebugManage.ConstantDefine.MaxChannel, "TK_Ch");

            if (!IsSelfAdaptionControl)
            {

                sliderSettingControl1.Change(current_count, "TK_Slider_level", "TK_Ch", ports1);
                wheelSettingControl1.Change(current_count, "TK_Wheel_level", "TK_Ch", ports1);
                secondProgramme1.Change(current_count, ports);
                matrixRowSetting1.Change(current_count, "TK_Matrix_Row", "TK_Ch", ports1);
                matrixColumnSetting1.Change(current_count, "TK_Matrix_Column", "TK_Ch", ports1);


            }
            else 
            {
                // In self-adaption mode only the channel count is recorded, on the
                // SelfAdaptionDebug singleton.
                TKDebugManage.SelfAdaptionDebug.GetInstance().ChannelNumber = current_count;
            }

            // Pin configuration is refreshed after every count change, whichever mode is active.
            TKDebugManage.PinControl.SetPin();
        }

        private void channel_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Sending needs an open serial port, which TKStart.com_start tracks.
            if (TKStart.com_start == false)
            {
                MessageBox.Show("串口未打开！");
                return;
            }

            // Every channel up to ChannelNumber must have a non-null port in ItemDict before
            // anything is sent.
            for (int i = 0; i < selfAdaptionDebugTwo.ChannelNumber; i++)
            {
                if (ItemDict.my_dict["TK_Channel" + i.ToString()] == null)
                {
                    System.Windows.Forms.MessageBox.Show("通道选择为空");
                    return;
                }
            }

            // The list is rebuilt from scratch as 0..ChannelNumber-1, so entries from an earlier
            // count do not remain.
            selfAdaptionDebugTwo.Channels.Clear();
            for (int i = 0; i < selfAdaptionDebugTwo.ChannelNumber; i++)
            {
                selfAdaptionDebugTwo.Channels.Add(i);
            }


            if (trySetChannel())
            {
                setstartmsg("TK通道配置成功");
            }
            else
            {
                setstartmsg("TK通道配置失败");
            }
        }

        /// <summary>
        /// Returns true only when the command was built and the debugger sets result_valid to 1. A
        /// build failure leaves result_valid at 0, so the caller's failure message follows the
        /// build error message.
        /// </summary>
        private bool trySetChannel()
        {

           
            byte[] bytes_send = null;
            byte result_valid = 0;
            if (CreateDataTKChannel(out bytes_send) != 1)
            {
                setstartmsg("发送失败，设置TK通道命令生成错误");
            }
            else
            {
                selfAdaptionDebugTwo.Debugger.SendCommandsTKChannel(bytes_send, out result_valid);
            }
            return result_valid == 1;
        }


        /// <summary>
        /// Frame layout is FRAME_HEAD, 84, N+1, N, one port byte per channel, then the checksum, so
        /// the length is N+5. Each port byte comes from the ItemDict value with its first two
        /// characters dropped; the rest must parse as 0–255. Any conversion error returns -1.
        /// </summary>
        public int CreateDataTKChannel(out byte[] config_data)
        {
            int config_data_length;
            int Channel_number = selfAdaptionDebugTwo.ChannelNumber;
            byte checksum = 0;

            config_data_length = Channel_number + 5;


            config_data = new byte[config_data_length];

            config_data[0] = Debugger.FRAME_HEAD;
            config_data[1] = 84;

            try
            {
                // Convert.ToByte throws once N+1 passes 255, so a count that large ends in -1.
                config_data[2] = Convert.ToByte(Channel_number + 1);
                config_data[3] = Convert.ToByte(Channel_number);
                for (int i = 0; i < Channel_number; i++)
                {
                    int ChannelIndex = Convert.ToInt32(ItemDict.my_dict["TK_Channel" + i.ToString()].Substring(2));
                    config_data[i + 4] = Convert.ToByte(ChannelIndex);
                }

                for (int i = 0; i < config_data.Length - 1; i++)
                {
                    // The byte sum wraps modulo 256; for example, bytes totalling 300 give a
                    // checksum of 44.
                    checksum += config_data[i];
                }

                config_data[config_data.Length - 1] = checksum;
                return 1;
            }

            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves url empty, so nothing is loaded. Result codes: 0 loaded, 2
        /// wrong chip, 3 not an interactive XML, and anything else is a general failure.
        /// </summary>
        private void import_TKnum_Click(object sender, RoutedEventArgs e)
        {
            string url = "";
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "H Files|*.xml";
            if (dlg.ShowDialog() == true)
            {

                url = dlg.FileName;
            }
            if (url != "")
            {
                System.Xml.XmlReader reader = System.Xml.XmlReader.Create(url);

                int result = readXmlFile(reader);
                if (result == 0)
                {
                    MessageBox.Show("载入成功");
                }
                else if (result == 2)
                {
                    MessageBox.Show("载入失败,芯片型号错误");
                }
                else if (result == 3)
                {
                    MessageBox.Show("载入失败,该XML不是互动模块XML");
                }
                else
                {
                    MessageBox.Show("载入失败");
                }
            }
        }
        /// <summary>
        /// Finds the first SelfAdaptionParameter element. It needs identification "Interactive_XML"
        /// and a Chip attribute equal to the current chip item name, then passes each ButtonSetting
        /// element inside to readButtonSettingXmlFile. Any exception, including parse errors from
        /// there, returns 1. The finally block closes the reader on every path.
        /// </summary>
        private int readXmlFile(System.Xml.XmlReader reader)
        {
           
            try
            {
                if (reader.ReadToFollowing("SelfAdaptionParameter"))
                {
                    if (reader.GetAttribute("identification") == "Interactive_XML")
                    {
                        if (TKStart.tKChipItem.ChipItemName == reader.GetAttribute("Chip"))
                        {
                            XmlReader sub_reader = reader.ReadSubtree();

                            while (sub_reader.Read())
                            {
                                if (sub_reader.IsStartElement())
                                {
                                    if (sub_reader.Name == "ButtonSetting")
                                    {
                                        readButtonSettingXmlFile(sub_reader);
                                    }
                                }
                            }
                            return 0;
                        }
                        else
                        { return 2; }
                    }
                    else
                    { return 3; }
                }
                else
                {
                    return 1;
                }
            }
            catch
            {
                return 1;
            }
            finally 
            {
                reader.Close();
            }
        }
        /// <summary>
        /// Walks the Buttons elements. Each node named item may set the channel count from TK_NUM.
        /// Then, for every channel i, the row named TK_Channel{i} gets its port from attribute
        /// TK_Channel{i} and its threshold from TK_Threshold_Channel{i}.
        /// </summary>
        private void readButtonSettingXmlFile(System.Xml.XmlReader sub_reader)
        {
            XmlReader sub_reader2 = sub_reader.ReadSubtree();

            while (sub_reader2.Read())
            {
                if (sub_reader2.IsStartElement())
                {
                    if (sub_reader2.Name == "Buttons")
                    {
                       
                        XmlReader reader = sub_reader2.ReadSubtree();
                        while (reader.Read())
                        {
                           

                            if (reader.Name == "item")
                            {
                                if (reader.GetAttribute("TK_NUM") != null)
                                {
                                    selfAdaptionDebugTwo.ChannelNumber = int.Parse(reader.GetAttribute("TK_NUM"));
                                    // Selecting the count runs the count handler, which creates
                                    // the rows before the loop below fills them.
                                    this.cb_count.SelectedItem = int.Parse(reader.GetAttribute("TK_NUM"));
                                }


                                for (int i = 0; i < selfAdaptionDebugTwo.ChannelNumber; i++)
                                {
                                        foreach (ChannelSettingItem_Interactive cs in this.Channel_WrapPanel.Children)
                                        {
                                            if(cs.Name=="TK_Channel"+i.ToString())
                                            {
                              
                                                cs.SetValue(reader.GetAttribute("TK_Channel"+i.ToString()), int.Parse(reader.GetAttribute("TK_Threshold_Channel"+i.ToString())));
                                            }
                                        }
                                

                                }


                            }
                        }
                    }
                }
            }
        }


    }
  
   
    /// <summary>
    /// Holds one static dictionary shared by all callers. It maps keys such as "TK_Channel0" to a
    /// port string, and the OK handler and CreateDataTKChannel read it.
    /// </summary>
    public class ItemDict
    {
        public static Dictionary<string, string> my_dict = new Dictionary<string, string> { };
        public ItemDict()
        {

        }
    }
}

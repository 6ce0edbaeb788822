/*
 * Lets the user pick serial-port settings, open or close the port, and start, pause, resume or
 * stop a Debugger that reads through it, while a 100 ms DispatcherTimer repaints a set of
 * DebugGraphicsControl instances. debugInit or InteractiveInit must run first: they store the
 * shared SerialComm and Debugger, fill the setting combo boxes through ComInit and load the port
 * list through ComboBoxComReset. The open, start and pause buttons keep their state in their own
 * captions, and status text goes out through the setstartmsg event. Once loaded, the control hooks
 * its window's messages so that a device change either refreshes the port list or, if the open
 * port vanished, runs the close path of the open button.
 */
using System;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKDebugControl
{
    /// <summary>
    /// DebugStartControl.xaml 的交互逻辑
    /// </summary>

    public class AvailableCom
    {

        /// <summary>
        /// Wraps one system port name so the combo box can show it through DisplayMemberPath "Com".
        /// </summary>
        public AvailableCom(string str)
        {
            Com = str;
        }
        public string Com { get; private set; }
    }
    public partial class DebugStartControl : UserControl
    {
        /// <summary>
        /// Handed to the Debugger through SetSerialComm once the port opens, and replaced with a
        /// new instance when the open port is unplugged.
        /// </summary>
        SerialComm comm = null;
        Debugger debugger = null;
        /// <summary>
        /// Only the first paint_count entries are initialised on start and repainted on each timer
        /// tick.
        /// </summary>
        DebugGraphicsControl[] paints = null;
        public delegate void Setstartmsg(
            string str);//设置是否成功的信息的控件委托
        public event Setstartmsg setstartmsg;//委托的名字

        public delegate void SetChannlNum(
                int num);//设置通道数
        public event SetChannlNum setChannlNum;//委托的名字

        /// <summary>
        /// Static, so every instance of this control shares one count; each debugInit call
        /// overwrites it.
        /// </summary>
        public static int paint_count = 0;

        /// <summary>
        /// Set true by ComboBoxComReset when at least one port is listed; nothing here sets it back
        /// to false.
        /// </summary>
        public bool CommIsOk = true;
        /// <summary>
        /// Static; updated only when a setstartmsg handler is attached at the moment the port is
        /// opened or closed.
        /// </summary>
        public static bool OpenCommIsOk = false;

        DispatcherTimer timer_paint = new DispatcherTimer();

        /// <summary>
        /// Being observable, clearing and refilling it updates cb_name without rebinding.
        /// </summary>
        ObservableCollection<AvailableCom> ComList = new ObservableCollection<AvailableCom>();
        public DebugStartControl()
        {
            InitializeComponent();
           
        }

        /// <summary>
        /// Full setup for the graphing view; paints must hold at least paint_count controls, since
        /// start and each tick index it up to that count.
        /// </summary>
        public void debugInit(SerialComm comm1, Debugger debugger1, DebugGraphicsControl[] paints1, int paint_count1)
        {
            comm = comm1;
            debugger = debugger1;
            paints = paints1;

            paint_count = paint_count1;
            ComInit();

            cb_name.ItemsSource = ComList;
            cb_name.DisplayMemberPath = "Com";
            ComboBoxComReset();
        }

        /// <summary>
        /// Setup without graphics: paints stays null and the Start and Break buttons are hidden, so
        /// only opening and closing the port are offered.
        /// </summary>
        public void InteractiveInit(SerialComm comm1, Debugger debugger1)
        {
            comm = comm1;
            debugger = debugger1;
     
            ComInit();
            Start_btn.Visibility = Visibility.Hidden;
            Break_btn.Visibility = Visibility.Hidden;
            cb_name.ItemsSource = ComList;
            cb_name.DisplayMemberPath = "Com";
            ComboBoxComReset();
        }
        /// <summary>
        /// Defaults are the third entry of SupportBaudRate, 8 data bits, the first Parity name and
        /// one stop bit; the same values are copied into comm, creating one if none was passed.
        /// </summary>
        public void ComInit()
        {
            // 波特率
            cb_baudrate.Items.Clear();
            //停止位
            cb_stopbits.Items.Clear();

            cb_baudrate.Items.Clear();
            foreach (int x in ConstantDefine.SupportBaudRate)
            {
                cb_baudrate.Items.Add(x);
            }
            cb_baudrate.SelectedIndex = 2;
          

            // 数据位
            string[] str = new string[] { "5", "6", "7", "8" };
            // The items are strings, so DataBits parses the selection and Init searches by the
            // string form.
            cb_databit.ItemsSource = str;
            cb_databit.SelectedIndex = 3;

            //奇偶位
            cb_parity.ItemsSource = Enum.GetNames(typeof(Parity));
            // Enum.GetNames lists names in value order and Parity runs 0 to 4 without gaps, so the
            // Parity property can cast SelectedIndex directly; index 0 is None.
            cb_parity.SelectedIndex = 0;


            // The order 1, 2, 1.5 here is what the StopBits property and Init map to indices 0, 1
            // and 2.
            cb_stopbits.Items.Clear();
            cb_stopbits.Items.Add(1);
            cb_stopbits.Items.Add(2);
            cb_stopbits.Items.Add(1.5);
            cb_stopbits.SelectedIndex = 0;

            if (comm == null)
            {
                comm = new SerialComm();
            }
            comm.BaudRate = BaudRate;
            comm.DataBits = DataBits;
            comm.Parity = Parity;
            comm.StopBits = StopBits;
        }

        /// <summary>
        /// These getters read the current combo selections and rely on each combo having one, which
        /// ComInit and ComboBoxComReset set.
        /// </summary>
        public string PortName { get { return ((AvailableCom)cb_name.Items[cb_name.SelectedIndex]).Com; } }
        /// <summary>
        /// Works by index because ComInit added the SupportBaudRate values in their own order.
        /// </summary>
        public int BaudRate { get { return ConstantDefine.SupportBaudRate[cb_baudrate.SelectedIndex]; } }
        public int DataBits { get { return int.Parse(cb_databit.SelectedItem.ToString()); } }
        public Parity Parity { get { return (Parity)cb_parity.SelectedIndex; } }
        public StopBits StopBits { get { if (cb_stopbits.SelectedIndex == 0) { return StopBits.One; } else if (cb_stopbits.SelectedIndex == 1) { return StopBits.Two; } else { return StopBits.OnePointFive; } } }

        /// <summary>
        /// Reverse of ComInit: moves an existing SerialComm's settings into the combo boxes. A baud
        /// rate or data-bit count not in the lists gives IndexOf -1 and leaves that combo without a
        /// selection.
        /// </summary>
        public void Init(SerialComm comm)
        {
            // 可用端口
            if (cb_name.Items.Count>0)
            {
                // The items are AvailableCom objects, so the port is found by its Com name.
                AvailableCom com = cb_name.Items.OfType<AvailableCom>().FirstOrDefault(c => c.Com == comm.PortName);
                if (com != null)
                {
                    cb_name.SelectedItem = com;
                }
                else
                {
                    // Falls back to the first listed port when the saved name is no longer
                    // present.
                    cb_name.SelectedIndex = 0;
                }
            }
              
          
            // 波特率
            this.cb_baudrate.SelectedIndex = cb_baudrate.Items.IndexOf(comm.BaudRate);
            // 数据位
            this.cb_databit.SelectedIndex = cb_databit.Items.IndexOf(comm.DataBits.ToString());
            //奇偶位
            this.cb_parity.SelectedIndex = (int)comm.Parity;
         

            // 停止位
            if (comm.StopBits == StopBits.One)
            {
                this.cb_stopbits.SelectedIndex = 0;
            }
            else if (comm.StopBits == StopBits.Two)
            {
                this.cb_stopbits.SelectedIndex = 1;
            }
            else
            {
                this.cb_stopbits.SelectedIndex = 2;
            }

        }

        /// <summary>
        /// Toggles on the caption: anything but "关闭" means open. Opening copies the combo settings
        /// into comm and treats an Open() result of 0 as success; closing stops the debugger and
        /// detaches it before the port is closed.
        /// </summary>
        private void Open_btn_Click(object sender, RoutedEventArgs e)
        {
            if (comm == null)
            {
                setstartmsg?.Invoke("请检查设备,并进行刷新");
                return;
            }
            // 打开
            if (Open_btn.Content.ToString() != "关闭")
            {
                if (cb_name.Text == "")
                {
                    MessageBox.Show("请选择串口号!");
                    return;
                }
                // cb_name.Text is the displayed Com name of the selected AvailableCom.
                comm.PortName = cb_name.Text;
                comm.BaudRate = BaudRate;
                comm.DataBits = DataBits;
                comm.Parity = Parity;
                comm.StopBits = StopBits;
                if (comm.Open() == 0)
                {
                    debugger.SetSerialComm(comm);

                    // Static flag on TKStart, set true only after a successful open and false
                    // again on close.
                    TKStart.com_start = true;

                    this.Open_btn.Content = "关闭";

                    PortIsOpen = true;
                    ControlChange(true);
                    if (setstartmsg != null)
                    {
                        setstartmsg("串口已打开！");
                        OpenCommIsOk = true;
                    }

                }
                else if (setstartmsg != null)
                {
                    setstartmsg("打开串口失败");
                    OpenCommIsOk = false;

                }
            }
            else
            {
                Start_btn.Content = "启动";
                Break_btn.Content = "暂停";
                debugger.Stop();
                debugger.SetSerialComm(null);
                comm.Close();

                TKStart.com_start = false;

                this.Open_btn.Content = "打开";
                Open_btn.IsEnabled = true;
                if (setstartmsg != null)
                {
                    setstartmsg("串口已关闭！");
                    OpenCommIsOk = false;

                }
                PortIsOpen = false;
                ControlChange(false);
            }
        }

        /// <summary>
        /// If the port is not open it is opened first through the open handler; debugger.Start then
        /// decides whether the run begins. In any state other than Stop the click stops the run.
        /// </summary>
        private void Start_btn_Click(object sender, RoutedEventArgs e)
        {
            if (comm == null)
            {
                setstartmsg?.Invoke("请检查设备,并进行刷新");
                return;
            }
            if (!comm.IsOpen())
            {
                Open_btn_Click(null, null);
            }
            if (debugger.State == Debugger.DebugState.Stop)
            {
                if (debugger.Start())
                {
                    // Each graph's channel setup is initialised on every successful start.
                    for (int i = 0; i < paint_count; i++)
                    {
                        paints[i].InitChannelCount();
                    }
                    // Removing before adding keeps exactly one Tick handler however many times
                    // Start is pressed; at 100 ms the graphs redraw ten times per second.
                    timer_paint.Tick -= Timer_paint_Tick1;
                    timer_paint.Tick += Timer_paint_Tick1;
                    timer_paint.Interval = TimeSpan.FromMilliseconds(100);
                    timer_paint.IsEnabled = true;
                    timer_paint.Start();

                    this.Start_btn.Content = "停止";
                    // While a run is active the port cannot be closed; the stop branch re-enables
                    // the button.
                    Open_btn.IsEnabled = false;

                    setstartmsg?.Invoke("成功启动!");

                    if (setChannlNum != null)
                    {
                        setChannlNum(debugger.ChannelCount);
                    }
                }
                else if (setstartmsg != null)
                {
                    setstartmsg("未成功启动！请检查硬件接口");
                }
            }
            else
            {
                Start_btn.Content = "启动";
                Break_btn.Content = "暂停";
                debugger.Stop();

                // Disabling the timer freezes the graphs at their last frame while the port stays
                // open.
                timer_paint.IsEnabled = false;

                this.Start_btn.Content = "启动";
                Open_btn.IsEnabled = true;
                if (setstartmsg != null)
                {
                    setstartmsg("已停止！");

                }
            }
            this.Break_btn.Content = "暂停";
        }

        /// <summary>
        /// Does nothing while the debugger is in Stop; Break resumes and Transfer pauses, with the
        /// timer following so drawing halts during a pause.
        /// </summary>
        private void Break_btn_Click(object sender, RoutedEventArgs e)
        {
            if (debugger.State == Debugger.DebugState.Break)
            {
                debugger.Resume();
                timer_paint.IsEnabled = true;
                this.Break_btn.Content = "暂停";
                if (setstartmsg != null)
                {
                    setstartmsg("已恢复！");

                }
            }
            else if (debugger.State == Debugger.DebugState.Transfer)
            {
                debugger.Break();
                timer_paint.IsEnabled = false;
                this.Break_btn.Content = "恢复";
                if (setstartmsg != null)
                {
                    setstartmsg("已暂停！");

                }
            }
        }

        /// <summary>
        /// DispatcherTimer raises Tick on the UI thread, so the graphics controls can be drawn
        /// directly.
        /// </summary>
        private void Timer_paint_Tick1(object sender, EventArgs e)
        {
            for (int i = 0; i < paint_count; i++)
            {
                paints[i].PaintGraphics();
            }
        }

        private void btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxComReset();
        }

        /// <summary>
        /// Closes comm before rescanning, then rebuilds ComList from SerialPort.GetPortNames and
        /// selects the first port. With no ports the list stays empty and CommIsOk keeps its
        /// previous value.
        /// </summary>
        private void ComboBoxComReset()
        {
            if (comm != null)
            {
                comm.Close();
            }
           
            string[] portNames = SerialPort.GetPortNames();
            ComList.Clear();
            foreach (string portName in portNames)
            {
                ComList.Add(new AvailableCom(portName));
            }
            if (cb_name.Items.Count > 0)
            {
                cb_name.SelectedIndex = 0;
                CommIsOk = true;
            }

            // Ensures a SerialComm exists after a refresh even when none was supplied.
            if (CommIsOk && comm == null)
                comm = new SerialComm();
        }


        /// <summary>
        /// While the port is open the name, refresh and setting controls are disabled so the
        /// settings in use cannot change.
        /// </summary>
        private void ControlChange(bool portOpen)
        {
            cb_name.IsEnabled = !portOpen;
            btn_Refresh.IsEnabled = !portOpen;
            cb_baudrate.IsEnabled = !portOpen;
            cb_databit.IsEnabled = !portOpen;
            cb_parity.IsEnabled = !portOpen;
            cb_stopbits.IsEnabled = !portOpen;

            // Only the open case is set here; the close branch of Open_btn_Click re-enables Open_btn
            // itself.
            if (portOpen)
            {
                Open_btn.IsEnabled = portOpen;
            }


        }

        /// <summary>
        /// Set by Open_btn_Click and read by DeviceChanged when a removal event arrives.
        /// </summary>
        bool PortIsOpen = false;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            cb_name.ItemsSource = ComList;
            cb_name.DisplayMemberPath = "Com";
       
            TKInteractive.InteractiveState Now = TKInteractive.Interactive_Now_State;

            //以下两行为监听串口插拔的方法,可以不用管。
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;//监听插拔串口，，需要一个句柄所以需要窗体名称
            // FromVisual returns null while the control is not in a window, and then no
            // device-change hook is attached. Loaded fires again each time the control is shown
            // anew, so the hook is removed before it is added, and the window holds it once.
            if (source != null)
            {
                source.RemoveHook(DeviceChanged);
                source.AddHook(DeviceChanged);
            }

        }
        public const int WM_DEVICECHANGE = 0x0219;//这个是串口监听的常量
        public const int DBT_DEVICEARRIVAL = 0x8000;//这个是监听的参数1
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;//这个是监听的参数2


        /// <summary>
        /// Runs for every message of the host window; it returns IntPtr.Zero and leaves handled
        /// false, so the message still reaches other handlers.
        /// </summary>
        private IntPtr DeviceChanged(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //表示LPARAM参数是一个与平台有关的指针
            if (msg == WM_DEVICECHANGE)
            {
                // The caption "关闭" marks an open port; with the port closed, any device change
                // simply rescans the port list.
                if (Open_btn.Content.ToString() == "关闭")
                {
                    bool portRemoved = true;
                    string[] portNames = SerialPort.GetPortNames();
                    for (int i = 0; i < portNames.Length; i++)
                    {
                        // portRemoved stays true only when the open port's name is missing from the
                        // current system port list, meaning the device was unplugged.
                        if (comm.PortName == portNames[i])
                        {
                            portRemoved = false;
                        }
                    }
                    if (portRemoved)
                    {
                        if (comm != null)
                        {
                            comm.Close();
                            // The port is closed and replaced before Open_btn_Click runs, so the
                            // close branch below acts on the new SerialComm object.
                            comm = new SerialComm();
                        }

                        // The caption is still "关闭", so this runs the close branch: stops the
                        // debugger, detaches and closes the port, clears PortIsOpen and unlocks
                        // the settings.
                        Open_btn_Click(null, null);
                    }
                }
                else
                {
                    ComboBoxComReset();
                }

                // wParam holds the device-change event code; the arrival branch is empty.
                int x = wParam.ToInt32();
                if (x == DBT_DEVICEARRIVAL)//侦听到一个串口插入
                {

                }
                else if (x == DBT_DEVICEREMOVECOMPLETE)//侦听到一个串口被拔出

                {
                    // The unplug path above has already cleared PortIsOpen, so this runs only when
                    // the open port is still listed and some other device was removed; the
                    // settings then stay locked.
                    if (PortIsOpen)
                    {
                        PortIsOpen = false;

                        ControlChange(true);
                    }



                }
            }
            return IntPtr.Zero;
        }
    }
}

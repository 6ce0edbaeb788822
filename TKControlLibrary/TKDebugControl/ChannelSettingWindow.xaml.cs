/*
 * Lets the user choose which debugger channels are on. init must run before the window is used: it
 * reads the Debugger's channel count and states and builds one check box per channel in
 * Channel_WrapPanel. btn_save_Click turns the boxes back into 1/0 values, gives them to the
 * Debugger under a lock on that object, and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKDebugControl
{
    /// <summary>
    /// ChannelSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChannelSettingWindow : Window
    {
        /// <summary>
        /// Set by init and used again in btn_save_Click, so saving before init throws a
        /// NullReferenceException.
        /// </summary>
        private Debugger debugger;
        private int channel_count;
        private CheckBox[] channels;
        private int[] channel_state;

        public ChannelSettingWindow()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Example: ChannelCount 3 and ChannelState {1,0,1} give boxes TK_Channel0 (checked),
        /// TK_Channel1 (unchecked) and TK_Channel2 (checked). Each call adds boxes to
        /// Channel_WrapPanel without clearing it.
        /// </summary>
        public void init(Debugger debugger)
        {
            this.debugger = debugger;
            this.channel_count = debugger.ChannelCount;
            channels = new CheckBox[channel_count];
            channel_state = new int[channel_count];
            for (int i = 0; i < channel_count; i++)
            {
                // The array was just allocated, so every slot is null here and every box is built
                // fresh.
                if (channels[i] == null)
                {
                    channels[i] = new CheckBox();
                    channels[i].Margin = new Thickness(6);
                    channels[i].Width = 100;
                    channels[i].Content = "TK_Channel" + i;
                    // Only the value 1 counts as enabled; any other stored value shows as
                    // unchecked.
                    if (debugger.ChannelState[i] == 1)
                    {
                        channels[i].IsChecked = true;
                    }
                    else
                    {
                        channels[i].IsChecked = false;
                    }
                }
                Channel_WrapPanel.Children.Add(channels[i]);
            }
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < channel_count; i++)
            {
                // IsChecked is a nullable bool, so an indeterminate (null) box is saved as 0.
                if (channels[i].IsChecked == true)
                {
                    channel_state[i] = 1;
                }
                else
                {
                    channel_state[i] = 0;
                }
            }
            // Other code that locks the same Debugger object cannot run alongside this assignment.
            lock (debugger)
            {
                debugger.ChannelState = channel_state;
            }
            this.Close();
        }
    }
}

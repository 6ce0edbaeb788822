/*
 * Shows a WPF dialog where the user picks one burn setting (device model, chip type, voltage or
 * burn port) from a combo box and stores it in the shared static TKInteractive fields. The
 * constructor hides every tab header and opens the tab whose index the caller passes in. It fills
 * the device and voltage lists from TKStart.tKChip and preselects their current values. Each
 * confirm handler copies its selection into TKInteractive, reports it through interactive_Msg and
 * closes the window. The next and back handlers move between tabs instead.
 */
using System.Windows;
using System.Windows.Controls;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// BurnOperationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BurnOperationWindow : Window
    {
        /// <summary>
        /// Subscribers get a status text naming the chosen value. Every raise checks for null
        /// first, so the dialog also works with no subscriber.
        /// </summary>
        public delegate void Interactive_Msg(string str);
        public event Interactive_Msg interactive_Msg; 
        /// <summary>
        /// num is the index of the tab to open. With the headers collapsed, this and the next/back
        /// handlers are the only ways to change tabs.
        /// </summary>
        public BurnOperationWindow(int num)
        {
            InitializeComponent();
            this.tab_equipment_select.Visibility = System.Windows.Visibility.Collapsed;
            this.tab_chipType_select.Visibility = System.Windows.Visibility.Collapsed;
            this.tab_voltage_select.Visibility = System.Windows.Visibility.Collapsed;
            this.tab_burnEntrance_select.Visibility = System.Windows.Visibility.Collapsed;
            this.tabCon_One.SelectedIndex = num;
            this.Com_equipment.ItemsSource = TKStart.tKChip.SupportDevice;
            this.Com_voltage.ItemsSource = TKStart.tKChip.VTK;
            this.Com_equipment.SelectedItem = TKInteractive.device;
            this.Com_voltage.SelectedItem = TKInteractive.vtk;

            // Making the main window the owner keeps the dialog above it.
            this.Owner = Application.Current.MainWindow;
        }


        private void btn_equipment_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the click does nothing and the window stays open.
            if (Com_equipment.SelectedItem == null)
            {
                return ;
            }
            TKInteractive.device = Com_equipment.SelectedItem.ToString();
            if (interactive_Msg != null)
            {
                interactive_Msg("当前设备型号：" + TKInteractive.device);
            }
            // When MCUType is "0403", the voltage preselected in Com_voltage is committed straight
            // away, so no separate voltage step is shown. That handler ignores its arguments, so
            // null is passed.
            if (TKStart.tKChip.MCUType == "0403")
            {
                btn_voltage_Click(null,null);
            }
            this.Close();
        }


        private void btn_chipType_Click(object sender, RoutedEventArgs e)
        {

            if (Com_chipType.SelectedItem == null)
            {
                return;
            }
            TKInteractive.chip = Com_chipType.SelectedItem.ToString();
            if (interactive_Msg != null)
            {
                interactive_Msg("当前芯片型号：" + TKInteractive.chip);
            }
            this.Close();
        }

        private void btn_voltage_Click(object sender, RoutedEventArgs e)
        {

            if (Com_voltage.SelectedItem == null)
            {
                return;
            }
            TKInteractive.vtk = Com_voltage.SelectedItem.ToString();
            if (interactive_Msg != null)
            {
                interactive_Msg("当前电压：" + TKInteractive.vtk);
            }
            this.Close();
        }


        private void btn_burnEntrance_Click(object sender, RoutedEventArgs e)
        {

            if (Com_burnEntrance.SelectedItem == null)
            {
                return;
            }
            TKInteractive.icdsel = Com_burnEntrance.SelectedItem.ToString();
            if (interactive_Msg != null)
            {
                interactive_Msg("当前烧录口：" + TKInteractive.icdsel);
            }
            this.Close();
        }

        /// <summary>
        /// Unlike btn_equipment_Click, a missing selection does not block moving on; the stored
        /// device just stays as it was.
        /// </summary>
        private void btn_equipment_next_Click(object sender, RoutedEventArgs e)
        {
            if (Com_equipment.SelectedItem != null)
            {
                TKInteractive.device = Com_equipment.SelectedItem.ToString();
                if (interactive_Msg != null)
                {
                    interactive_Msg("当前设备型号：" + TKInteractive.device);
                }
            }
            if (TKStart.tKChip.MCUType == "0403")
            {
                btn_voltage_Click(null, null);
                // The return is needed because btn_voltage_Click has already closed the window, so
                // no tab change should follow.
                return;
            }
            tabCon_One.SelectedIndex = 2;
        }

        private void btn_chipType_back_Click(object sender, RoutedEventArgs e)
        {
            tabCon_One.SelectedIndex = 0;
        }

        private void btn_chipType_next_Click(object sender, RoutedEventArgs e)
        {
            if (Com_chipType.SelectedItem != null)
            {
                TKInteractive.chip = Com_chipType.SelectedItem.ToString();
                if (interactive_Msg != null)
                {
                    interactive_Msg("当前芯片型号：" + TKInteractive.chip);
                }
            }
            tabCon_One.SelectedIndex = 2;
        }

        private void btn_Com_voltage_back_Click(object sender, RoutedEventArgs e)
        {
            tabCon_One.SelectedIndex = 0;
        }

        private void btn_Com_voltage_next_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btn_burnEntrance_back_Click(object sender, RoutedEventArgs e)
        {
            tabCon_One.SelectedIndex = 2;
        }
    }
}

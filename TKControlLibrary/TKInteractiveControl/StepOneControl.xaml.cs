/*
 * The first setup step for loading firmware onto a chip. Three buttons each open a
 * BurnOperationWindow with a different argument, and its messages are forwarded to the parent's
 * output. The download button checks the chosen device and chip, then looks up firmware config and
 * file by the (vtk, chip) pair. Next it stores both in TKInteractive and configures Burner with
 * Callback, then shows a ProgressWindow that Callback feeds until the download ends. Init should
 * run first so that device and vtk hold defaults.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// Interaction logic for StepOneControl.xaml
    /// </summary>
    public partial class StepOneControl : UserControl
    {
        private InteractiveMainControl parent;
        private ProgressWindow prog_win;

        public StepOneControl(InteractiveMainControl control)
        {
            parent = control;

            InitializeComponent();
        }
        public void Init()
        {
            // Takes the first supported device and the first VTK entry as defaults.
            TKInteractive.device = TKStart.tKChip.SupportDevice[0];
            TKInteractive.vtk = TKStart.tKChip.VTK[0];
        }

   

        private void btn_device_Click(object sender, RoutedEventArgs e)
        {
            // The three selection buttons differ only in the argument passed here: 0, 1 or 2.
            BurnOperationWindow bow=new BurnOperationWindow(0);
          
            bow.interactive_Msg += Bow_interactive_Msg;
            bow.ShowDialog();
            
           
        }
        public void Bow_interactive_Msg(string str)
        {
            parent.OutputMsg(str);
        }

        private void btn_chipType_Click(object sender, RoutedEventArgs e)
        {
            BurnOperationWindow bow = new BurnOperationWindow(1);

            bow.interactive_Msg += Bow_interactive_Msg;
            bow.ShowDialog();
        }

        private void btn_voltage_Click(object sender, RoutedEventArgs e)
        {
            BurnOperationWindow bow = new BurnOperationWindow(2);

            bow.interactive_Msg += Bow_interactive_Msg;
            bow.ShowDialog();
        }

        private void btn_burn_entrance_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btn_download_Click(object sender, RoutedEventArgs e)
        {
            // An empty chip name from TKStart keeps whatever chip TKInteractive already holds.
            if (TKStart.tKChipItem.ChipItemName != "")
                TKInteractive.chip = TKStart.tKChipItem.ChipItemName;
            try
            {
                if (TKInteractive.device == "")
                {
                    MessageBox.Show("未选择设备!");
                    return;
                }
                if (TKInteractive.chip == "")
                {
                    MessageBox.Show("未选择芯片类型!");
                    return;
                }
                // The firmware table is keyed by the vtk and chip pair, so the same chip under
                // another vtk finds a different entry or none.
                Tuple<string, string> key = new Tuple<string, string>(TKInteractive.vtk, TKInteractive.chip);
                if (!TKStart.tKChip.InteractiveDatas.ContainsKey(key))
                {
                    MessageBox.Show("未找到匹配固件!");
                    return;
                }
                // Item2 is a file name relative to the executable folder. Item1, stored below, is
                // the config data passed to Burner.
                string filename = Path.Combine(TKStart.exe_path, TKStart.tKChip.InteractiveDatas[key].Item2);
                if(!File.Exists(filename))
                {
                    MessageBox.Show("固件文件不存在!");
                    return;
                }
                TKInteractive.Configdata = TKStart.tKChip.InteractiveDatas[key].Item1;
                TKInteractive.Hex = filename;
                Burner.SetParas(TKInteractive.device,TKInteractive.chip, TKInteractive.Configdata, filename, Callback);

                // Created before Download so that Callback has a window to update as soon as
                // Burner reports. ShowDialog then blocks until SetStatus sees -1 or the timeout
                // fires.
                prog_win = new ProgressWindow(parent) { Owner = Application.Current.MainWindow };
                Burner.Download();
                prog_win.ShowDialog();
            }
            catch(Exception ex)
            {
                // Any exception from the lookup or from starting the download is shown with its
                // stack trace, and no dialog is left open.
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
            }
           
               
           
           
            
        }

        private void Callback(string status, int progress)
        {
            prog_win.UpdateProgressStatus(status, progress);
            // Only statuses that contain a failure, error, success, completion or not-supported
            // keyword go to the main output. Other statuses update just the progress window.
            if(status.Contains("失败")|| status.Contains("错误")|| status.Contains("成功")|| status.Contains("完成") || status.Contains("不支持"))
            {
                parent.OutputMsg(status);
            }
        }
    }
}

/*
 * Shows a modal progress dialog for a firmware download that takes status updates from any thread
 * and closes itself when the download finishes or times out. UpdateProgressStatus queues each
 * update onto the window's dispatcher, where SetStatus shows the task text and the bar value. A
 * progress of -1 stops the timer and ends the dialog with a true result. A DispatcherTimer started
 * in the constructor measures time since construction. After 30 seconds it kills processes named
 * "Burner", reports through the main control and ends the dialog with false.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        private delegate void UpdateStatus(string task, int progress);
        private UpdateStatus delegate_update;
        private InteractiveMainControl main;

        private DateTime show_time;
        private DispatcherTimer timer;

        public ProgressWindow(InteractiveMainControl main)
        {
            InitializeComponent();
            this.main = main;
            delegate_update = new UpdateStatus(SetStatus);
            timer = new DispatcherTimer();
            timer.Tick += Timer_Tick;
            // The 30-second limit counts from construction, not from ShowDialog, so creating the
            // window long before showing it shortens the limit.
            show_time = DateTime.Now;
            timer.Start();
        }

        private void SetStatus(string task, int progress)
        {
            lable_text.Content = task;
            progress_bar.Value = progress;
            // -1 is the completion signal; setting DialogResult is what returns control from the
            // caller's ShowDialog, so it only works while the window is shown modally.
            if (progress == -1)
            {
                timer.Stop();

                this.DialogResult = true;
            }
        }

        public void UpdateProgressStatus(string task, int progress)
        {
            // BeginInvoke queues the call without waiting, so a worker-thread callback can report
            // progress without touching UI elements off the UI thread.
            Dispatcher.BeginInvoke(delegate_update, task, progress);
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            TKDebugManage.WindowHelper.RemoveCloseButton(this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TKDebugManage.WindowHelper.RemoveCloseButton(this);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // For example, a window built at 10:00:00 ends on the first tick after 10:00:30.
            if((DateTime.Now-show_time).TotalSeconds>30)
            {
                Process[] process_array = Process.GetProcessesByName("Burner");
                foreach(Process process_item in process_array)
                {
                    process_item.Kill();
                    process_item.Dispose();
                }
                main.OutputMsg("下载固件超时");
                timer.Stop();
                this.DialogResult=false;
            }
        }
    }
}

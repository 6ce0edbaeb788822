/*
 * Report dialog owned by the application's main window. SetText fills msg_text, and the button
 * sets DialogResult to true, which closes the window when it was opened with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using TKControlLibrary.TKDebugManage;
using TKChipClassLibrary;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// DebugReportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DebugReportWindow : Window
    {
        public DebugReportWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }
        public void SetText(string text)
        {
            msg_text.Text = text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}

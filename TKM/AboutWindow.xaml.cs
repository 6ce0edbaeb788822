/*
 * Shows the about dialog. On construction it fills two labels with the program name and version
 * held in TKStart, and its OK button closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TKChipClassLibrary;
using TKControlLibrary.TKDebugManage;
using TKControlLibrary.TKDebugControl;
using TKControlLibrary.TKConfigControl;
using TKControlLibrary.TKInteractiveControl;

namespace TKM
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            label_name.Content = TKStart.Name;
            label_ver.Content = TKStart.Version;
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

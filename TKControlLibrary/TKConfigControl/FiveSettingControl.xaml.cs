/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content and adds no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// FiveSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class FiveSettingControl : UserControl
    {
        public FiveSettingControl()
        {
            InitializeComponent();
        }
    }
}

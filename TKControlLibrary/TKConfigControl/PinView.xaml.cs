/*
 * Shows one pin as a WPF tile whose right-click menu lists every row of the active channel list as
 * a checkbox, ticked where that row's chosen pin equals this tile's label. The static
 * TKStart.startup picks the list: the touch setting form's channel panel when it is Setting,
 * otherwise the interactive step-two channel panel. Ticking or unticking a box goes through
 * SetChByCheckBox, which reads the same flag, so the menu and the write-back work on the same
 * rows. There it writes this tile's label (or null) into the matching row's combo box, and
 * PinControl then refreshes the tile.
 */
using System.Windows.Controls;
using System.Windows.Input;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// PinView.xaml 的交互逻辑
    /// </summary>
    public partial class PinView : UserControl
    {
        public string pinId;
        public PinView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The menu is rebuilt from scratch on each right-click, so it reflects the channel rows as
        /// they are now; with an empty label nothing is built and any earlier menu stays attached.
        /// </summary>
        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            //鼠标右键产生菜单
            if (Pin_display_name.Content.ToString() != "")
            {
                string str = Pin_display_name.Content.ToString();
                ContextMenu cm = new ContextMenu();//新建一个菜单
                // Every item in the chosen panel's Children is cast to that form's row type, so
                // each child must be a row of that type.
                if (TKStart.startup == TKStart.SelectForm.Setting)
                {
                    //对channel_WrapPanel内的每个元素依次操作，channel_WrapPanel是渠道列表
                    foreach (ChannelSettingItem item in TKStart.now_fsc.touch_setting.Channel_WrapPanel.Children)
                    {
                        // A row with no pin chosen is tested first so ToString is never called on
                        // a null selection; it always gets an unticked box.
                        if (item.cb_channel.SelectedItem == null)
                        {
                            //item.cb_channel.SelectedItem获取当前选择的渠道名称
                            CheckBox it_check = new CheckBox();//一个用户能够选中或反选的控件
                            it_check.IsChecked = false;//复选框选中状态设置为false
                            // The tile rides in Tag so the shared Checked and Unchecked handlers
                            // know which pin to write back.
                            it_check.Tag = this;
                            // Handlers are attached after IsChecked is set, so the starting state
                            // does not fire them and write to the channel while the menu is built.
                            it_check.Checked += CheckBox_Checked;  //绑定选中事件
                            it_check.Unchecked += CheckBox_Unchecked;  //绑定未选中事件
                            it_check.Content = item.lb_name.Content.ToString();//复选框内容lb_name是渠道名称
                            cm.Items.Add(it_check);//menu中添加内容为复选框
                        }
                        else if (item.cb_channel.SelectedItem.ToString() == str)//如果渠道名字是点击的渠道名字
                        {
                            // Ticked because this row already maps to the clicked pin: with label
                            // "P3" and the row's selection "P3", the box starts checked and
                            // unticking it clears the row.
                            CheckBox it_check = new CheckBox();
                            it_check.IsChecked = true;
                            it_check.Tag = this;
                            it_check.Checked += CheckBox_Checked;
                            it_check.Unchecked += CheckBox_Unchecked;
                            it_check.Content = item.lb_name.Content.ToString();
                            cm.Items.Add(it_check);
                        }
                        else
                        {
                            // The row holds some other pin, so the box starts unticked; ticking it
                            // moves that channel onto this pin.
                            CheckBox it_check = new CheckBox();
                            it_check.IsChecked = false;
                            it_check.Tag = this;
                            it_check.Checked += CheckBox_Checked;
                            it_check.Unchecked += CheckBox_Unchecked;
                            it_check.Content = item.lb_name.Content.ToString();
                            cm.Items.Add(it_check);
                        }
                    }
                }
                else
                {
                    // Same three cases as above, applied to the interactive form's rows.
                    foreach (TKInteractiveControl.ChannelSettingItem_Interactive item in TKInteractive.stepTwoform_channelSetControl.Channel_WrapPanel.Children)
                    {
                        if (item.cb_channel.SelectedItem == null)
                        {
                            CheckBox it_check = new CheckBox();
                            it_check.IsChecked = false;
                            it_check.Tag = this;
                            it_check.Checked += CheckBox_Checked;
                            it_check.Unchecked += CheckBox_Unchecked;
                            it_check.Content = item.lb_name.Content.ToString();
                            cm.Items.Add(it_check);
                        }
                        else if (item.cb_channel.SelectedItem.ToString() == str)
                        {
                            CheckBox it_check = new CheckBox();
                            it_check.IsChecked = true;
                            it_check.Tag = this;
                            it_check.Checked += CheckBox_Checked;
                            it_check.Unchecked += CheckBox_Unchecked;
                            it_check.Content = item.lb_name.Content.ToString();
                            cm.Items.Add(it_check);
                        }
                        else
                        {
                            CheckBox it_check = new CheckBox();
                            it_check.IsChecked = false;
                            it_check.Tag = this;
                            it_check.Checked += CheckBox_Checked;
                            it_check.Unchecked += CheckBox_Unchecked;
                            it_check.Content = item.lb_name.Content.ToString();
                            cm.Items.Add(it_check);
                        }
                    }
                }


                // An empty channel list leaves the tile's previous ContextMenu in place rather
                // than attaching an empty one.
                if (cm.Items.Count != 0)
                {
                    this.ContextMenu = cm;//设置为本页面的菜单
                }

            }
        }
        /// <summary>
        /// 将对应的channel内容取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unticking passes null, which clears the matching row's combo box selection.
            PinView pinView = ((sender as CheckBox).Tag as PinView);
            string cb_channel_name = (sender as CheckBox).Content.ToString();
            SetChByCheckBox(cb_channel_name, pinView, null);
        }
        /// <summary>
        /// 将对应的channel内容选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            PinView pinView = ((sender as CheckBox).Tag as PinView);
            string cb_channel_name = (sender as CheckBox).Content.ToString();
            // Ticking passes this tile's label as the pin name: checking "CH2" on tile "P3" makes
            // the CH2 row select "P3".
            SetChByCheckBox(cb_channel_name, pinView, pinView.Pin_display_name.Content.ToString());
        }

        /// <summary>
        /// channelName is the channel to find and pinName the pin it is set to. Only the first
        /// channel whose name matches is changed; with no match nothing changes, but the tile
        /// label is still refreshed.
        /// </summary>
        public void SetChByCheckBox(string channelName, PinView pinView, string pinName)
        {
            // Must read the same flag as the menu builder, or a box built from one list would
            // write to rows of the other.
            if (TKStart.startup == TKStart.SelectForm.Setting)
            {
                foreach (ChannelSettingItem item in TKStart.now_fsc.touch_setting.Channel_WrapPanel.Children)
                {
                    // Rows are matched by their label text, the same text that became the
                    // checkbox's Content.
                    if (item.lb_name.Content.ToString() == channelName)
                    {
                        // The break stops at the first row with that name, so later rows sharing
                        // the label are left unchanged.
                        item.cb_channel.SelectedItem = pinName;
                        break;
                    }
                }
                // Runs whether or not a row matched, so the tile label is refreshed even when
                // nothing changed.
                TKDebugManage.PinControl.Set_Ch_Name(pinView);
            }
            else
            {
                foreach (TKInteractiveControl.ChannelSettingItem_Interactive item in TKInteractive.stepTwoform_channelSetControl.Channel_WrapPanel.Children)
                {
                    if (item.lb_name.Content.ToString() == channelName)
                    {
                        item.cb_channel.SelectedItem = pinName;
                        break;
                    }
                }
                // The interactive branch refreshes through Set_Ch_Name2 instead of Set_Ch_Name.
                TKDebugManage.PinControl.Set_Ch_Name2(pinView);
            }

        }
    }
}

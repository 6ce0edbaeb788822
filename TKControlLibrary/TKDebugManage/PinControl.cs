/*
 * Shows on each pin of the chip drawing the names of the channels whose selected TK port equals
 * that pin's displayed port name. InitPin fills every pin in nameAndPin from the channel rows of
 * the settings page, and SetPin does the same from the interactive page. Both do nothing until
 * nameAndPin is set. Each pin's text is rebuilt from scratch as a comma-separated list in row
 * order.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using TKControlLibrary.TKConfigControl;
using TKControlLibrary.TKInteractiveControl;

namespace TKControlLibrary.TKDebugManage
{
    /// <summary>
    /// 在芯片图的引脚上显示分配到该TK口的触控通道
    /// </summary>
    public static class PinControl
    {
        /// <summary>
        /// 引脚号与引脚控件的对应关系，由ChipImageControl为当前芯片图建立
        /// </summary>
        public static Dictionary<string, PinView> nameAndPin;

        /// <summary>
        /// 设置界面：刷新所有引脚的通道名称
        /// </summary>
        public static void InitPin()
        {
            if (nameAndPin == null)
            {
                return;
            }
            foreach (PinView pin in nameAndPin.Values)
            {
                Set_Ch_Name(pin);
            }
        }

        /// <summary>
        /// 互动界面：刷新所有引脚的通道名称
        /// </summary>
        public static void SetPin()
        {
            if (nameAndPin == null)
            {
                return;
            }
            foreach (PinView pin in nameAndPin.Values)
            {
                Set_Ch_Name2(pin);
            }
        }

        /// <summary>
        /// 设置界面：写入选中该引脚TK口的通道名称
        /// </summary>
        public static void Set_Ch_Name(PinView pin)
        {
            // When the settings page does not exist, rows stays null and the pin's text is cleared
            // to empty.
            Panel rows = TKStart.now_fsc == null ? null : TKStart.now_fsc.touch_setting.Channel_WrapPanel;
            List<string> names = new List<string>();
            if (rows != null)
            {
                // The foreach casts every child of the panel to ChannelSettingItem, so any other
                // child type throws InvalidCastException.
                foreach (ChannelSettingItem item in rows.Children)
                {
                    AddName(names, pin, item.lb_name, item.cb_channel);
                }
            }
            pin.Pin_Ch_txt.Text = string.Join(",", names);
        }

        /// <summary>
        /// 互动界面：写入选中该引脚TK口的通道名称
        /// </summary>
        public static void Set_Ch_Name2(PinView pin)
        {
            Panel rows = TKInteractive.stepTwoform_channelSetControl == null ? null : TKInteractive.stepTwoform_channelSetControl.Channel_WrapPanel;
            List<string> names = new List<string>();
            if (rows != null)
            {
                foreach (ChannelSettingItem_Interactive item in rows.Children)
                {
                    AddName(names, pin, item.lb_name, item.cb_channel);
                }
            }
            pin.Pin_Ch_txt.Text = string.Join(",", names);
        }

        private static void AddName(List<string> names, PinView pin, Label lb_name, ComboBox cb_channel)
        {
            string port = pin.Pin_display_name.Content == null ? "" : pin.Pin_display_name.Content.ToString();
            // Compares the selected item's text with the pin name exactly, and a pin with no name
            // matches nothing. Example: pin "TK3" with rows A and B both on "TK3" shows "A,B".
            if (port != "" && cb_channel.SelectedItem != null && cb_channel.SelectedItem.ToString() == port)
            {
                names.Add(lb_name.Content.ToString());
            }
        }
    }
}

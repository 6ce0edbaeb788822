/*
 * Holds process-wide state shared across the tool: the start-up mode chosen by the user, the
 * loaded chip list and selection, the interactive configuration, and the paths for the executable
 * and for saved files. WindowHelper.LogWrite builds its log path from exe_path. Two KeyDown-style
 * handlers limit text boxes to decimal or hexadecimal digit keys by marking other keys as handled.
 */
using System;
using System.Collections.Generic;
using TKChipClassLibrary;
using System.Windows.Input;

namespace TKControlLibrary.TKDebugManage
{
    /// <summary>
    /// 工具开始类
    /// </summary>
    public static class TKStart
    {
        #region 定义一些程序中要用的全局变量

        public enum SelectForm
        {
            /// <summary>
            /// 仿真
            /// </summary>
            Debug,

            /// <summary>
            /// 设置
            /// </summary>
            Setting,

            /// <summary>
            /// 交互
            /// </summary>
            Interactive,

            /// <summary>
            /// 点击关闭或者是其他程序逻辑带来的取消
            /// </summary>
            Cancel
        };

        /// <summary>
        /// Stays Cancel until some other code sets a mode, so code that reads it before a choice is
        /// made treats the start as cancelled.
        /// </summary>
        public static SelectForm startup = SelectForm.Cancel;
        /// <summary>
        /// These are plain static fields with no locking, so every reader sees the last value any
        /// caller wrote.
        /// </summary>
        public static List<TKChip> chipList;
        public static TKChip tKChip;
        public static TKChipItem tKChipItem;

        public static string Version = "3.0.1.14";
        public static string Name = "GALDARA Tools V3";

        //控制是否启动程序，如果为否，直接关闭程序，貌似没有用了
        public static bool ShowSliderApplication = true;

        //交互配置
        public static TKInteractiveConfig tKInteractiveConfig;

        //exe程序路径
        public static string exe_path;

        //用户自己选择的目录
        public static string file_save_path;
        //配置过程中添加的三个通路
        public static TKControlLibrary.TKConfigControl.FiveSettingControl now_fsc;

        //用户自己选择的目录
        public static string interactivefile_save_path;

        public static bool com_start = false;

        #endregion 定义一些程序中要用的全局变量

        #region TK点TEXTBOX业务控制

        /// <summary>
        /// 用于处理TextBox的按键事件，让其只能输入数字和删除0
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void TK_d_Input_KeyPress(Object sender, KeyEventArgs e)
        {
            // Key.D0–D9 and Key.NumPad0–NumPad9 are each contiguous in the Key enum, so range
            // checks cover all twenty digit keys. Backspace and the Left and Right arrows are also
            // let through.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9)
             || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
             || e.Key == Key.Back
             || e.Key == Key.Left
             || e.Key == Key.Right
            )
            {
                // Leaving Handled false lets the key reach the text box. Setting it true stops the
                // key, so no character is entered.
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 用于处理TextBox的按键事件，让其只能输入十六进制数字和删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void TK_0X_Input_KeyPress(Object sender, KeyEventArgs e)
        {
            // Key.A–Key.F are contiguous, so A–F pass in either letter case because the key is
            // checked, not the character. Arrow keys are not accepted here, unlike the decimal
            // handler.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9)
             || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
             || (e.Key >= Key.A && e.Key <= Key.F)
             || e.Key == Key.Back
            )
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
        
        #endregion TK点TEXTBOX业务控制
    }
}

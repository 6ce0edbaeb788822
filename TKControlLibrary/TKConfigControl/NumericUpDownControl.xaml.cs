/*
 * Code-behind for a numeric spinner control: a label, a text box and step handlers tied to
 * dependency properties for label text, minimum, maximum, step, value and an id. The step handlers
 * parse the text box, move the value by OffsetValue clamped to MinValue or MaxValue, then write
 * both the text and NumericValue. The text-changed handler accepts typed digit strings only inside
 * the range and otherwise restores the last accepted number. The private currentValue field is the
 * state shared by all handlers, and the NumericValue change callback keeps it and the text box in
 * step with bindings.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using WF=System.Windows.Forms;
using System.Threading;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// NumericUpDownControl.xaml 的交互逻辑
    /// </summary>
    public partial class NumericUpDownControl : UserControl
    {
        public NumericUpDownControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 标签
        /// </summary>
        public string LabeContent
        {
            get
            {
                // Reads the stored value, which is "labelName" from the registration metadata
                // until something sets it.
                return GetValue(LabeContentProperty).ToString();
            }
            set { SetValue(LabeContentProperty, value); }
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public decimal MinValue
        {
            get
            {
                // MinValue, MaxValue and OffsetValue are registered without metadata, so each
                // starts at decimal zero; with the default maximum of 0 the increment handler does
                // nothing for any non-negative value.
                return Convert.ToDecimal(GetValue(MinValueProperty));
            }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public decimal MaxValue
        {
            get
            {
                return Convert.ToDecimal(GetValue(MaxValueProperty));
            }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// 偏移值
        /// </summary>
        public decimal OffsetValue
        {
            get
            {
                return Convert.ToDecimal(GetValue(OffsetValueProperty));
            }
            set { SetValue(OffsetValueProperty, value); }
        }

        /// <summary>
        /// 绑定值
        /// </summary>
        public decimal NumericValue
        {
            get
            {
                // Setting this runs NumericValueChangedCallback, which overwrites the text box and
                // currentValue, so bindings and the step handlers see the same number.
                return Convert.ToDecimal(GetValue(NumericValueProperty));
            }
            set { SetValue(NumericValueProperty, value); }
        }

        /// <summary>
        /// 通道Id
        /// </summary>
        public long CurrentId
        {
            get
            {
                // The id is also copied as a string into the text box Tag by
                // CurrentIdChangedCallback.
                return Convert.ToInt64(GetValue(CurrentIdProperty));
            }
            set { SetValue(CurrentIdProperty, value); }
        }
        #region 依赖属性

        // Using a DependencyProperty as the backing store for LabeContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LabeContentProperty =
            DependencyProperty.Register("LabeContent", typeof(string), typeof(NumericUpDownControl), new PropertyMetadata("labelName", new PropertyChangedCallback(LabelContentCallback)));

        // Using a DependencyProperty as the backing store for MinValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(decimal), typeof(NumericUpDownControl));

        // Using a DependencyProperty as the backing store for MaxValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(decimal), typeof(NumericUpDownControl));


        // Using a DependencyProperty as the backing store for OffsetValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OffsetValueProperty =
            DependencyProperty.Register("OffsetValue", typeof(decimal), typeof(NumericUpDownControl));

        // Using a DependencyProperty as the backing store for NumericValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty NumericValueProperty =
            DependencyProperty.Register("NumericValue", typeof(decimal), typeof(NumericUpDownControl), new PropertyMetadata(new PropertyChangedCallback(NumericValueChangedCallback)));

        // Using a DependencyProperty as the backing store for CurrentId.  This enables animation, styling, binding, etc... 
        public static readonly DependencyProperty CurrentIdProperty =
            DependencyProperty.Register("CurrentId", typeof(long), typeof(NumericUpDownControl), new PropertyMetadata(new PropertyChangedCallback(CurrentIdChangedCallback)));
        #endregion 依赖属性
        /// <summary>
        /// Mirrors each new label text into the labelName element's Content.
        /// </summary>
        private static void LabelContentCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as NumericUpDownControl).labelName.Content = e.NewValue.ToString();
        }

        /// <summary>
        /// Updates the shared currentValue first and then the text; the text write re-enters
        /// NumbericTxtTextChanged, where a non-integer such as 2.5 fails the digit regex and is
        /// left as is.
        /// </summary>
        private static void NumericValueChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as NumericUpDownControl).currentValue = Convert.ToDecimal(e.NewValue);
            (obj as NumericUpDownControl).numbericTxt.Text = e.NewValue.ToString();
        }

        private static void CurrentIdChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as NumericUpDownControl).numbericTxt.Tag = e.NewValue.ToString();
        }

        /// <summary>
        /// Last number accepted by any handler; NumbericTxtTextChanged restores it when typed input
        /// falls outside the range.
        /// </summary>
        private decimal currentValue;

        /// <summary>
        /// 自增按钮点击事件
        /// </summary>
        private void plusBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty box counts as 0, so a step from blank starts at zero instead of failing
                // to parse.
                if (numbericTxt.Text == "")
                {
                    numbericTxt.Text = "0";
                }
                decimal max_v = MaxValue;
                decimal offset_v = OffsetValue;
                currentValue = Convert.ToDecimal(numbericTxt.Text);
                decimal next_byte = currentValue;
                // Example: text 8, MaxValue 10, OffsetValue 5 gives 13, which is clamped to 10; a
                // value already at or above the maximum is left unchanged.
                if (currentValue < max_v)
                {
                    next_byte = currentValue + offset_v;
                    if (next_byte >= max_v)
                        next_byte = max_v;
                    // Writing the text raises TextChanged first, so the range check in
                    // NumbericTxtTextChanged runs on the new value; NumericValue is still assigned
                    // next because a fractional result such as 8.5 fails the digit regex there.
                    numbericTxt.Text = next_byte.ToString();
                    NumericValue = next_byte;
                }
            }
            catch (Exception ex)
            {
                // Reached when the text cannot be parsed as a decimal, such as letters; the value
                // and text are left as they were.
                MessageBox.Show("自增失败");
            }
        }

        /// <summary>
        /// 自减按钮点击事件
        /// </summary>
        private void reduceBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (numbericTxt.Text == "")
                {
                    numbericTxt.Text = "0";
                }
                decimal min_v = MinValue;
                decimal offset_v = OffsetValue;
                currentValue = Convert.ToDecimal(numbericTxt.Text);
                decimal next_byte = currentValue;
                // Example: text 3, MinValue 0, OffsetValue 5 gives -2, clamped to 0; at or below
                // the minimum nothing changes.
                if (currentValue > min_v)
                {
                    next_byte = currentValue - offset_v;
                    if (next_byte <= min_v)
                        next_byte = min_v;
                    numbericTxt.Text = next_byte.ToString();
                    NumericValue = next_byte;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("自减失败");
            }
        }


        /// <summary>
        /// TextBox 获得焦点事件
        /// </summary>
        private void NumbericTxtGotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tempTxt = sender as TextBox;
                // Captures the value on entry so later out-of-range edits roll back to it; empty
                // or non-numeric text throws here and shows the error box.
                currentValue = Convert.ToDecimal(tempTxt.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("输入有误");
            }
        }

        /// <summary>
        /// TextBox 值变化事件
        /// </summary>
        private void NumbericTxtTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox tempTxt = sender as TextBox;
                // Text that is not a pure digit string, including empty text, a minus sign or a
                // decimal point, is ignored here without reverting or updating anything.
                bool isMatch = num_reg.IsMatch(tempTxt.Text);
                decimal current_v = currentValue;
                if (isMatch)
                {
                    currentValue = Convert.ToDecimal(tempTxt.Text);
                    decimal min_v = MinValue;
                    decimal max_v = MaxValue;
                    // Example with MinValue 0 and MaxValue 100: typing 42 pushes 42 to
                    // NumericValue, while 150 is rejected.
                    if (currentValue >= min_v && currentValue <= max_v)
                    {
                        NumericValue = currentValue;
                    }
                    else
                    {
                        // Rolls back to the value held before this edit; setting the text
                        // re-enters this handler with that earlier value.
                        currentValue = current_v;
                        tempTxt.Text = current_v.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("失败");
            }
        }
        /// <summary>
        /// Matches one or more ASCII digits across the whole string, so only non-negative integers
        /// pass.
        /// </summary>
        private static readonly Regex num_reg = new Regex("^[0-9]+$");

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void Add()
        {

        }


        private bool isAddMouseDown;

        private double thisSetValue;

        /// <summary>
        /// Shows a Windows Forms message box, then runs one decrement step and blocks the calling
        /// thread for 100 milliseconds.
        /// </summary>
        private void reduceBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WF.MessageBox.Show("Test");
            // Passing null works because reduceBtnClick never reads its sender or event arguments.
            reduceBtnClick(null, null);
            Thread.Sleep(100);
        }

        private void reduceBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WF.MessageBox.Show("Test2");
        }

        private void reduceBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WF.MessageBox.Show("Test1");
        }

        private void TextBlock_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            // Each mouse press runs one decrement step through the same clamping logic as
            // reduceBtnClick.
            reduceBtnClick(null, null);
        }
    }


}

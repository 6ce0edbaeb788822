/*
 * Lays out one setting row on a fixed 350 by 20 canvas: a name label, an optional prefix label,
 * one input control chosen by the item's InputType, an optional suffix label and an optional range
 * label. Children are placed only by their Margin offsets, so the x positions and the widths set
 * later must fit together by hand. The constructor fills in defaults, limits and key handlers from
 * the item. OtherSettingControl then calls NameAndControl and NameAndTextBoxRange with the same
 * item to register the row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TKControlLibrary.TKConfigControl
{
    public class SettingItemPanel : Canvas
    {
        private Label nameLabel = new Label();
        private Label prefixLabel = new Label();
        private ComboBox comboBox = new ComboBox();
        private TextBox textBox = new TextBox();
        private NumericUpDownControl numericUpDown = new NumericUpDownControl();
        private Label suffixLabel = new Label();
        private Label rangeLabel = new Label();

        public SettingItemPanel(TKChipClassLibrary.TKSettingItem tKSettingItem)
        {
            Margin = new Thickness(5);
            Width = 350;
            Height = 20;

            nameLabel.Content = tKSettingItem.NameLabel;
            nameLabel.Margin = new Thickness(2, 2, 0, 0);
            Children.Add(nameLabel);

            // The prefix label sits at x=140, which is why each input control moves right to 160
            // when a prefix is present.
            if (tKSettingItem.PrefixLable != null)
            {
                prefixLabel.Content = tKSettingItem.PrefixLable;
                prefixLabel.Margin = new Thickness(140, 2, 0, 0);
                Children.Add(prefixLabel);
            }

            if (tKSettingItem.InputType == TKChipClassLibrary.InputType.ComboBox)
            {
                foreach (var item in tKSettingItem.Items)
                {
                    comboBox.Items.Add(item);
                }

                // The default is selected only when it equals one of the added items; otherwise
                // the combo box starts with no selection.
                comboBox.SelectedItem = tKSettingItem.DefaultValue;

                if (tKSettingItem.PrefixLable != null)
                {
                    comboBox.Margin = new Thickness(160, 2, 0, 0);
                }
                else
                {
                    comboBox.Margin = new Thickness(140, 2, 0, 0);
                }

                Children.Add(comboBox);
            }
            else if (tKSettingItem.InputType == TKChipClassLibrary.InputType.NumericUpDown)
            {
                // DefaultValue must parse as a decimal, or construction throws.
                numericUpDown.NumericValue = decimal.Parse(tKSettingItem.DefaultValue);
                if (tKSettingItem.PrefixLable != null)
                {
                    numericUpDown.Margin = new Thickness(160, 2, 0, 0);
                }
                else
                {
                    // Without a prefix the numeric control starts at x=135, five units left of
                    // where the combo box and text box start.
                    numericUpDown.Margin = new Thickness(135, 2, 0, 0);
                }

                numericUpDown.OffsetValue = tKSettingItem.Increment;
                numericUpDown.MinValue = tKSettingItem.Minimum;
                numericUpDown.MaxValue = tKSettingItem.Maximum;

                // Key presses in the numeric control's inner text box go to TK_d_Input_KeyPress2,
                // which handles every key.
                numericUpDown.numbericTxt.PreviewKeyDown += TK_d_Input_KeyPress2;

                Children.Add(numericUpDown);
            }
            else
            {
                textBox.Text = tKSettingItem.DefaultValue;
                if (tKSettingItem.PrefixLable != null)
                {
                    textBox.Margin = new Thickness(160, 2, 0, 0);
                }
                else
                {
                    textBox.Margin = new Thickness(140, 2, 0, 0);
                }
                textBox.MaxLength = tKSettingItem.MaxLength;

                // TK_0X_Input_KeyPress is attached only when the prefix is exactly "0x"; every
                // other text box, including one with no prefix, gets TK_d_Input_KeyPress.
                if ((tKSettingItem.PrefixLable != null) && (tKSettingItem.PrefixLable == "0x"))
                {
                    textBox.PreviewKeyDown += TKDebugManage.TKStart.TK_0X_Input_KeyPress;
                }
                else
                {
                    textBox.PreviewKeyDown += TKDebugManage.TKStart.TK_d_Input_KeyPress;
                }

                Children.Add(textBox);
            }

            if (tKSettingItem.SuffixLable != null)
            {
                suffixLabel.Content = tKSettingItem.SuffixLable;
                suffixLabel.Margin = new Thickness(215, 1, 0, 0);
                Children.Add(suffixLabel);
            }

            // All widths are set, even for controls that were not added. WPF reads them at layout
            // time, so setting them after Children.Add still takes effect.
            prefixLabel.Width = 25;
            suffixLabel.Width = 28;
            comboBox.Width = 100;
            numericUpDown.Width = 100;
            textBox.Width = 100;

            // Worked widths: a combo box with prefix and suffix gets 100 - 20 - 25 = 55 and,
            // starting at x=160, ends at 215, where the suffix label begins; a text box with only
            // a prefix gets 80, spanning 160 to 240.
            if (tKSettingItem.PrefixLable != null)
            {
                comboBox.Width = comboBox.Width - 20;
                numericUpDown.Width = numericUpDown.Width - 20;
                textBox.Width = textBox.Width - 20;
            }

            if (tKSettingItem.SuffixLable != null)
            {
                comboBox.Width = comboBox.Width - 25;
                numericUpDown.Width = numericUpDown.Width - 20;
                textBox.Width = textBox.Width - 20;
            }

            if (tKSettingItem.RangeLable != null)
            {
                rangeLabel.Content = tKSettingItem.RangeLable;
                rangeLabel.Margin = new Thickness(255, 2, 0, 0);
                Children.Add(rangeLabel);
            }

            // Collapsed also removes the row from the parent panel's layout instead of leaving an
            // empty gap.
            if (tKSettingItem.IsVisuable == false)
            {
                Visibility = Visibility.Collapsed;
            }
            // Only the combo box and text box are disabled; the numeric control keeps its enabled
            // state.
            if (tKSettingItem.IsEditable == false)
            {
                comboBox.IsEnabled = false;
                textBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// The kind strings are the exact values OtherSettingControl compares against. Any
        /// InputType other than ComboBox or NumericUpDown maps to "TextBox", matching the
        /// constructor's fallback branch.
        /// </summary>
        public Tuple<String, Control> NameAndControl(TKChipClassLibrary.TKSettingItem tKSettingItem)
        {
            if (tKSettingItem.InputType == TKChipClassLibrary.InputType.ComboBox)
            {
                return new Tuple<String, Control>("ComboBox", comboBox);
            }
            else if (tKSettingItem.InputType == TKChipClassLibrary.InputType.NumericUpDown)
            {
                return new Tuple<String, Control>("NumericUpDown", numericUpDown);
            }
            else
            {
                return new Tuple<String, Control>("TextBox", textBox);
            }
        }


        /// <summary>
        /// Only InputType.TextBox returns MinimumText and MaximumText; every other kind, including
        /// other types that the constructor still shows as a text box, returns (0, 0).
        /// </summary>
        public Tuple<Int32, Int32> NameAndTextBoxRange(TKChipClassLibrary.TKSettingItem tKSettingItem)
        {
            if (tKSettingItem.InputType == TKChipClassLibrary.InputType.TextBox)
            {
                return new Tuple<Int32, Int32>(tKSettingItem.MinimumText, tKSettingItem.MaximumText);
            }
            else
            {
                return new Tuple<Int32, Int32>(0, 0);
            }
        }

        /// <summary>
        /// Setting Handled in PreviewKeyDown stops the key before the text box's own input
        /// handling, so the numeric value cannot be typed in.
        /// </summary>
        private void TK_d_Input_KeyPress2(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}

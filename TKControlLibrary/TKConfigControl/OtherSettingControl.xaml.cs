/*
 * Builds a page of setting rows from TKSettingItem definitions, then reads and writes their values
 * by setting name. Init creates one SettingItemPanel per item. Under each item's name it records
 * the input kind with its control, the text range and the comment. GetNameToValue, SetSettingItem
 * and the LED handlers all look controls up in these maps, so Init must run first. Values travel
 * as strings in both directions: a leading "0x" is stripped on the way into a text box and added
 * back on the way out for 0x-prefixed items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Microsoft.Win32;

namespace TKControlLibrary.TKConfigControl
{
    public partial class OtherSettingControl : UserControl
    {
        public static Int32 filterChannelControl1_num;

        public static String filterChannelControl1_name;

        /// <summary>
        /// Maps a setting name to the kind string from SettingItemPanel.NameAndControl ("ComboBox",
        /// "NumericUpDown" or "TextBox") and the control holding the value; the kind decides which
        /// cast the readers and writers use.
        /// </summary>
        private Dictionary<String, Tuple<String, Control>> nameToInputControl = new Dictionary<string, Tuple<string, Control>>();

        public Dictionary<String, Tuple<String, Control>> NameToInputControl { get => nameToInputControl; set => nameToInputControl = value; }

        /// <summary>
        /// Holds MinimumText and MaximumText for text-box items and (0, 0) for every other kind.
        /// </summary>
        private Dictionary<String, Tuple<Int32, Int32>> nameToTextBoxRange = new Dictionary<string, Tuple<int, int>>();

        public Dictionary<String, Tuple<Int32, Int32>> NameToTextBoxRange { get => nameToTextBoxRange; set => nameToTextBoxRange = value; }

        private Dictionary<String, String> nameToComment = new Dictionary<String, String>();

        public Dictionary<String, String> NameToComment { get => nameToComment; set => nameToComment = value; }

        public OtherSettingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call only after Init has registered an item named LED_On, because the dictionary indexer
        /// throws when the key is absent; the handler is attached only when that item is a combo
        /// box.
        /// </summary>
        public void AddLED_On_SelectedIndexChanged()
        {
            if (NameToInputControl["LED_On"] != null && NameToInputControl["LED_On"].Item1 == "ComboBox")
            {
                (NameToInputControl["LED_On"].Item2 as ComboBox).SelectionChanged += new SelectionChangedEventHandler(LED_On_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Keeps LED_Off as the inverse flag of LED_On: selecting index 0 writes "1" into the
        /// LED_Off text box, and any other index writes "0". LED_Off must exist and be a text box.
        /// </summary>
        private void LED_On_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((sender as ComboBox).SelectedIndex == 0)
            {
                (NameToInputControl["LED_Off"].Item2 as TextBox).Text = "1";
            }
            else
            {
                (NameToInputControl["LED_Off"].Item2 as TextBox).Text = "0";
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated TKSettingItemName, so item names must be unique and
        /// Init must run only once per control.
        /// </summary>
        internal void Init(List<TKChipClassLibrary.TKSettingItem> tKSettingItems)
        {
            foreach (var tKSettingItem in tKSettingItems)
            {
                var settingItemPanel = new SettingItemPanel(tKSettingItem);
                this.otherSettingControlFlowLayoutPanel.Children.Add(settingItemPanel);
                var nameAndControl = settingItemPanel.NameAndControl(tKSettingItem);
                NameToInputControl.Add(tKSettingItem.TKSettingItemName, nameAndControl);
                var nameAndTextBoxRange = settingItemPanel.NameAndTextBoxRange(tKSettingItem);
                NameToTextBoxRange.Add(tKSettingItem.TKSettingItemName, nameAndTextBoxRange);
                NameToComment.Add(tKSettingItem.TKSettingItemName, tKSettingItem.Comment);
            }
        }

        /// <summary>
        /// Every item must already have been passed to Init. Example: a text item with prefix "0x"
        /// whose box shows "1F" yields "0x1F", while a combo box with no selection yields an empty
        /// string from Convert.ToString(null).
        /// </summary>
        public Dictionary<String, String> GetNameToValue(List<TKChipClassLibrary.TKSettingItem> tKSettingItems)
        {
            Dictionary<String, String> rtnValue = new Dictionary<String, String>();

            foreach (var tKSettingItem in tKSettingItems)
            {
                var name = tKSettingItem.TKSettingItemName;
                var type = NameToInputControl[name].Item1;
                Control value = NameToInputControl[name].Item2;

                if (type == "ComboBox")
                {
                    rtnValue.Add(name, Convert.ToString((value as ComboBox).SelectedItem));
                }
                else if (type == "NumericUpDown")
                {
                    rtnValue.Add(name, Convert.ToString((value as NumericUpDownControl).NumericValue));
                }
                else
                {
                    if ((tKSettingItem.PrefixLable != null) && (tKSettingItem.PrefixLable == "0x"))
                    {
                        rtnValue.Add(name, "0x" + (value as TextBox).Text);
                    }
                    else
                    {
                        rtnValue.Add(name, (value as TextBox).Text);
                    }
                }
            }

            return rtnValue;
        }

        /// <summary>
        /// Unknown names are ignored. Any text value starting with "0x" loses it, whatever the
        /// item's prefix, so "0x1F" shows as "1F", which GetNameToValue turns back into "0x1F" for
        /// a 0x-prefixed item. A combo box selects only an item equal to the string, and numeric
        /// values go through decimal.Parse, which throws on non-numeric text.
        /// </summary>
        public void SetSettingItem(String settingItemName, String value)
        {
            if (NameToInputControl.ContainsKey(settingItemName))
            {
                if (NameToInputControl[settingItemName].Item1 == "ComboBox")
                {
                    (NameToInputControl[settingItemName].Item2 as ComboBox).SelectedItem = value;
                }
                else if (NameToInputControl[settingItemName].Item1 == "NumericUpDown")
                {
                    (NameToInputControl[settingItemName].Item2 as NumericUpDownControl).NumericValue = decimal.Parse(value);
                }
                else
                {
                    if (value.StartsWith("0x"))
                    {
                        (NameToInputControl[settingItemName].Item2 as TextBox).Text = value.Substring(2);
                    }
                    else
                    {
                        (NameToInputControl[settingItemName].Item2 as TextBox).Text = value;
                    }
                }
            }
        }
    }
}

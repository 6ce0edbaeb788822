/*
 * Button settings group parsed from one XML node: the base constructor reads name and visibility,
 * then the Buttons and Others child elements each become an item list, and every item also enters
 * the inherited name lookup.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TKChipClassLibrary
{
    [Serializable]
    public class TKButtonSetting : TKSetting
    {
        /// <summary>
        /// 按键下的，设置按键的标签
        /// </summary>
        private List<TKSettingItem> buttons;
        /// <summary>
        /// 按键下的，设置其他类型的，comboBox标签
        /// </summary>
        private List<TKSettingItem> others;

        public List<TKSettingItem> Buttons { get => buttons; set => buttons = value; }
        public List<TKSettingItem> Others { get => others; set => others = value; }

        public TKButtonSetting(XmlNode tKSetting) : base(tKSetting)
        {
            Buttons = addSettingItem(tKSetting["Buttons"]);
            Others = addSettingItem(tKSetting["Others"]);
        }

    }
}

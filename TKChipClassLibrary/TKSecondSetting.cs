/*
 * Secondary planning settings group built from an XML node; after the base constructor sets name
 * and visibility, the Seconds and Others child elements each become an item list, and all items
 * also join the inherited lookup.
 */
using System.Collections.Generic;
using System.Xml;

namespace TKChipClassLibrary
{
    public class TKSecondSetting : TKSetting
    {
        /// <summary>
        /// 在算法模型下，未设置的按键，将根据权重分配剩余量
        /// </summary>
        private List<TKSettingItem> seconds;
        /// <summary>
        /// 其他设置项
        /// </summary>
        private List<TKSettingItem> others;

        public List<TKSettingItem> Seconds { get => seconds; set => seconds = value; }
        public List<TKSettingItem> Others { get => others; set => others = value; }

        public TKSecondSetting(XmlNode tKSetting) : base(tKSetting)
        {
            Seconds = addSettingItem(tKSetting["Seconds"]);
            Others = addSettingItem(tKSetting["Others"]);
        }
    }
}

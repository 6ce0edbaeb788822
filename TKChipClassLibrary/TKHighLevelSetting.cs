/*
 * Advanced settings group built from an XML node: after the base constructor takes name and
 * visibility, the SliderSetting and WheelSetting child elements each become an item list, and
 * every item also enters the inherited lookup, so names must differ across both lists.
 */
using System.Collections.Generic;
using System.Xml;

namespace TKChipClassLibrary
{
    public class TKHighLevelSetting : TKSetting
    {
        /// <summary>
        /// Slider相关的用户可设置选项
        /// </summary>
        private List<TKSettingItem> sliderSetting;
        /// <summary>
        /// WheelSetting相关的用户可设置选项
        /// </summary>
        private List<TKSettingItem> wheelSetting;

        public List<TKSettingItem> SliderSetting { get => sliderSetting; set => sliderSetting = value; }
        public List<TKSettingItem> WheelSetting { get => wheelSetting; set => wheelSetting = value; }

        public TKHighLevelSetting(XmlNode tKSetting) : base(tKSetting)
        {
            SliderSetting = addSettingItem(tKSetting["SliderSetting"]);
            WheelSetting = addSettingItem(tKSetting["WheelSetting"]);
        }
    }
}

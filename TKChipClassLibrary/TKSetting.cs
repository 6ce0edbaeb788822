/*
 * Base for all settings groups built from XML. The constructor reads the group's visibility and
 * name; subclass constructors then call addSettingItem once per named child element. Each call
 * turns every child node into a TKSettingItem, returns them as a list and records each one by name
 * in the single per-group dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TKChipClassLibrary
{
    public class TKSetting
    {
        /// <summary>
        /// 设置项名称
        /// </summary>
        private String tKSettingName;

        /// <summary>
        /// 设置项可见性
        /// </summary>
        private Boolean isSettingVisuable;

        /// <summary>
        /// 设置项的集合
        /// </summary>
        private Dictionary<String, TKSettingItem> nameToTKSettingItem=new Dictionary<string, TKSettingItem>();
        /// <summary>
        /// 触控设置选项，如TKButton，TKHighLevel等
        /// </summary>
        public String TKSettingName { get => tKSettingName; set => tKSettingName = value; }
        /// <summary>
        /// 设置项的集合
        /// </summary>
        public Dictionary<String, TKSettingItem> NameToTKSettingItem => nameToTKSettingItem;

        /// <summary>
        /// 添加一个TKSettingItem
        /// </summary>
        /// <param name="tkSettingItemName"></param>
        /// <param name="tkSettingItem"></param>
        public void AddTKSettingItem(String tkSettingItemName, TKSettingItem tkSettingItem)
        {
            // Dictionary.Add rejects a repeated name with ArgumentException, so item names must be
            // unique within the whole group, not just within one list.
            NameToTKSettingItem.Add(tkSettingItemName, tkSettingItem);
        }

        /// <summary>
        /// 设置项是否可见
        /// </summary>
        public bool IsSettingVisuable { get => isSettingVisuable; set => isSettingVisuable = value; }

        /*对SettingItem的构造方法*/
        public TKSetting(XmlNode tKSetting)
        {
            bool settingVisuable;
            // A missing or non-boolean isVisuable attribute makes TryParse fail and leaves the
            // group hidden; a node that is not an XmlElement makes the cast yield null and this
            // call throw.
            bool.TryParse((tKSetting as XmlElement).GetAttribute("isVisuable"), out settingVisuable);//控制Setting是否可见

            IsSettingVisuable = settingVisuable;
            // The first child node holds the group name, the same text TKSettingFactory matches to
            // choose the subclass.
            TKSettingName = tKSetting.ChildNodes[0].InnerText;//获取按键Setting的名称
        }
        /// <summary>
        /// 将xml节点中的配置项添加到对应的列表中
        /// </summary>
        /// <param name="tKSetting">xml配置节点</param>
        /// <returns>该节点中的配置项列表</returns>
        protected List<TKSettingItem> addSettingItem(XmlNode tKSetting)
        {

            List<TKSettingItem> list = new List<TKSettingItem>();
            foreach (XmlNode settingItem in tKSetting.ChildNodes)
            {
                //每个TKSettingItem
                TKSettingItem settingItemModel = new TKSettingItem();
                settingItemModel.TKSettingItemName = settingItem.Name;//TKSettingItem的名字，TOUCHKEY0_ARGUMENT_GUAD
                foreach (XmlNode attribute in settingItem.Attributes)
                {
                    // Attributes are applied in document order; SetAttribute ignores unknown
                    // names, while a malformed number or boolean throws and aborts building the
                    // whole group.
                    settingItemModel.SetAttribute(attribute.Name, attribute.Value);
                }
                //TKSetting的Add操作
                list.Add(settingItemModel); AddTKSettingItem(settingItemModel.TKSettingItemName, settingItemModel);
            }

            return list;
        }
    }
}

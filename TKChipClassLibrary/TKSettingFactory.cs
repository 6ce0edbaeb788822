/*
 * Chooses the TKSetting subclass for an XML node by the text of its first child, matching five
 * fixed names exactly.
 */
using System;
using System.Xml;

namespace TKChipClassLibrary
{
   public  static class TKSettingFactory
    {
        public static TKSetting CreatTKSetting(XmlNode tKSetting)
        {
            String SettingType = tKSetting.ChildNodes[0].InnerText;
            switch (SettingType)
            {
                case "按键设置": return new TKButtonSetting(tKSetting);
                case "高级设置": return new TKHighLevelSetting(tKSetting);
                case "二次规划": return new TKSecondSetting(tKSetting);
                case "矩阵设置": return new TKMatrixSetting(tKSetting);
                case "输出设置": return new TKOutputSetting(tKSetting);
                // Any other name still builds a button setting, which then requires Buttons and
                // Others child elements.
                default: return new TKButtonSetting(tKSetting);
            }
        }
    }
}

/*
 * Output settings group parsed from an XML node, with four item lists read from the IO, IOLED,
 * UART and HighLevel child elements in that order, looked up by exact element name. Every item
 * also goes into the inherited name lookup, so a name repeated in any two lists makes construction
 * throw, and a missing element fails when addSettingItem walks its children.
 */
using System.Collections.Generic;
using System.Xml;

namespace TKChipClassLibrary
{
    public class TKOutputSetting : TKSetting
    {
        /// <summary>
        /// I/O相关的用户可设置选项
        /// </summary>
        private List<TKSettingItem> io;
        /// <summary>
        /// IOLed相关的用户可设置选项
        /// </summary>
        private List<TKSettingItem> ioLED;
        /// <summary>
        /// Uart相关的用户可设置选项
        /// </summary>
        private List<TKSettingItem> uart;
        /// <summary>
        /// HighLevel相关的用户可设置选项
        /// </summary>
        private List<TKSettingItem> highLevel;

        public List<TKSettingItem> Io { get => io; set => io = value; }
        public List<TKSettingItem> IoLED { get => ioLED; set => ioLED = value; }
        public List<TKSettingItem> Uart { get => uart; set => uart = value; }
        public List<TKSettingItem> HighLevel { get => highLevel; set => highLevel = value; }

        public TKOutputSetting(XmlNode tKSetting) : base(tKSetting)
        {
            Io = addSettingItem(tKSetting["IO"]);
            IoLED = addSettingItem(tKSetting["IOLED"]);
            Uart = addSettingItem(tKSetting["UART"]);
            HighLevel = addSettingItem(tKSetting["HighLevel"]);
        }
    }
}

/*
 * Unit tests for parsing chip settings from XML. They cover the factory that picks a TKSetting
 * subclass by its Name child, attribute parsing in TKSettingItem, and the exceptions raised on bad
 * input. They also check the chip-wide item map for each application mode and the parser that
 * pairs TK ports with pins. All XML is built inline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TKChipClassLibrary;
using Xunit;

namespace TKChipClassLibrary.Tests
{
    public class TKChipClassLibraryTests
    {
        /// <summary>
        /// Parses the XML the way MainWindow.GetChipList loads TK_Chip.xml and hands back the root element.
        /// </summary>
        private static XmlElement Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xml), new XmlReaderSettings { IgnoreComments = true }))
            {
                doc.Load(reader);
            }
            return doc.DocumentElement;
        }

        /// <summary>
        /// A TKSetting node whose first child names it and whose groups hold one item each, named after the group.
        /// </summary>
        private static XmlElement Setting(string name, params string[] groups)
        {
            // Example: Setting("按键设置", "Buttons", "Others") gives <Buttons><Buttons_item
            // isVisuable="true"/></Buttons> and the same for Others. Each group therefore holds
            // one item named after the group plus "_item".
            string body = string.Concat(groups.Select(g => $"<{g}><{g}_item isVisuable=\"true\"/></{g}>"));
            return Load($"<TKSetting isVisuable=\"true\"><Name>{name}</Name>{body}</TKSetting>");
        }

        public static IEnumerable<object[]> SettingKinds()
        {
            // Each row gives a setting name, its group element names, and a function that reads
            // the lists of the expected subclass. The cast throws if the factory chose another
            // subclass. The last row expects 其他 to produce a TKButtonSetting too.
            yield return new object[] { "按键设置", new[] { "Buttons", "Others" }, (Func<TKSetting, List<TKSettingItem>[]>)(s => new[] { ((TKButtonSetting)s).Buttons, ((TKButtonSetting)s).Others }) };
            yield return new object[] { "高级设置", new[] { "SliderSetting", "WheelSetting" }, (Func<TKSetting, List<TKSettingItem>[]>)(s => new[] { ((TKHighLevelSetting)s).SliderSetting, ((TKHighLevelSetting)s).WheelSetting }) };
            yield return new object[] { "二次规划", new[] { "Seconds", "Others" }, (Func<TKSetting, List<TKSettingItem>[]>)(s => new[] { ((TKSecondSetting)s).Seconds, ((TKSecondSetting)s).Others }) };
            yield return new object[] { "矩阵设置", new[] { "MatrixButtonState", "RowSetting", "ColumnSetting" }, (Func<TKSetting, List<TKSettingItem>[]>)(s => new[] { ((TKMatrixSetting)s).MatrixButtonState, ((TKMatrixSetting)s).RowSetting, ((TKMatrixSetting)s).ColumnSetting }) };
            // The XML groups IO, IOLED, UART and HighLevel fill the properties Io, IoLED, Uart and
            // HighLevel.
            yield return new object[] { "输出设置", new[] { "IO", "IOLED", "UART", "HighLevel" }, (Func<TKSetting, List<TKSettingItem>[]>)(s => new[] { ((TKOutputSetting)s).Io, ((TKOutputSetting)s).IoLED, ((TKOutputSetting)s).Uart, ((TKOutputSetting)s).HighLevel }) };
            yield return new object[] { "其他", new[] { "Buttons", "Others" }, (Func<TKSetting, List<TKSettingItem>[]>)(s => new[] { ((TKButtonSetting)s).Buttons, ((TKButtonSetting)s).Others }) };
        }

        [Theory]
        [MemberData(nameof(SettingKinds))]
        public void CreatTKSetting_PicksSubclassByNameAndFillsItsGroups(string name, string[] groups, Func<TKSetting, List<TKSettingItem>[]> lists)
        {
            TKSetting setting = TKSettingFactory.CreatTKSetting(Setting(name, groups));

            Assert.Equal(name, setting.TKSettingName);
            Assert.True(setting.IsSettingVisuable);
            List<TKSettingItem>[] filled = lists(setting);
            for (int i = 0; i < groups.Length; i++)
            {
                Assert.Equal(groups[i] + "_item", Assert.Single(filled[i]).TKSettingItemName);
                // The map entry must be the very object stored in the group list, not an equal
                // copy.
                Assert.Same(filled[i][0], setting.NameToTKSettingItem[groups[i] + "_item"]);
            }
            // The map holds exactly one entry per item across all groups.
            Assert.Equal(groups.Length, setting.NameToTKSettingItem.Count);
        }

        [Theory]
        [InlineData("ComboBox", InputType.ComboBox)]
        [InlineData("NumericUpDown", InputType.NumericUpDown)]
        [InlineData("TextBox", InputType.TextBox)]
        [InlineData("combobox", InputType.TextBox)]
        public void SetAttribute_InputTypeNeedsTheExactName(string value, InputType expected)
        {
            TKSettingItem item = new TKSettingItem();
            // Before any attribute is set, the input type is ComboBox.
            Assert.Equal(InputType.ComboBox, item.InputType);

            // Only the exact-case names select ComboBox or NumericUpDown; "combobox" ends up as
            // TextBox.
            item.SetAttribute("inputType", value);

            Assert.Equal(expected, item.InputType);
        }

        [Fact]
        public void SetAttribute_ParsesValuesAndLabelsAndIgnoresUnknownNames()
        {
            TKSettingItem item = new TKSettingItem();
            // "prefixLable" and "unknown" change nothing: PrefixLable keeps "0x" from
            // "prefixLabel". Items are split on commas without trimming, so "ON, OFF," gives "ON",
            // " OFF" and "".
            string[,] attributes =
            {
                { "isVisuable", "True" }, { "isEditable", "false" }, { "items", "ON, OFF,"},
                { "increment", "2" }, { "minimum", "-3" }, { "maximum", "40" },
                { "minimumText", "1" }, { "maximumText", "255" }, { "maxLength", "4" }, { "decimalPlaces", "1" },
                { "defaultThresholdValue", "120" }, { "defaultValue", "0x1F" }, { "comment", "按键数" },
                { "nameLabel", "名称" }, { "prefixLabel", "0x" }, { "suffixLabel", "ms" }, { "rangeLabel", "(1~255)" },
                { "prefixLable", "ignored" }, { "unknown", "x" },
            };
            for (int i = 0; i < attributes.GetLength(0); i++)
            {
                item.SetAttribute(attributes[i, 0], attributes[i, 1]);
            }

            // The bool values are parsed without regard to case, so "True" and "false" are both
            // accepted.
            Assert.True(item.IsVisuable);
            Assert.False(item.IsEditable);
            Assert.Equal(new[] { "ON", " OFF", "" }, item.Items);
            Assert.Equal((2m, -3m, 40m), (item.Increment, item.Minimum, item.Maximum));
            Assert.Equal((1, 255, 4, 1, 120), (item.MinimumText, item.MaximumText, item.MaxLength, item.DecimalPlaces, item.DefaultThresholdValue));
            Assert.Equal(("0x1F", "按键数", "名称"), (item.DefaultValue, item.Comment, item.NameLabel));
            Assert.Equal(("0x", "ms", "(1~255)"), (item.PrefixLable, item.SuffixLable, item.RangeLable));
        }

        [Fact]
        public void LoadingFailsOnBadData()
        {
            // TK_NUM appears in two groups of one setting, so adding it to the name map a second
            // time throws ArgumentException.
            XmlElement duplicate = Load("<TKSetting><Name>按键设置</Name><Buttons><TK_NUM/></Buttons><Others><TK_NUM/></Others></TKSetting>");
            Assert.Throws<ArgumentException>(() => TKSettingFactory.CreatTKSetting(duplicate));

            // A matrix setting without its ColumnSetting group throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => TKSettingFactory.CreatTKSetting(Setting("矩阵设置", "MatrixButtonState", "RowSetting")));

            // isEditable accepts only bool text, so "yes" throws FormatException.
            Assert.Throws<FormatException>(() => new TKSettingItem().SetAttribute("isEditable", "yes"));
        }

        /// <summary>
        /// Builds one button setting with the given item in Buttons and TK_Debounce_press in
        /// Others. Two such applications share one item name and differ in the other.
        /// </summary>
        private static TKApplication Application(string name, string itemName)
        {
            return new TKApplication
            {
                ApplicationName = name,
                TKSettings = new List<TKSetting> { TKSettingFactory.CreatTKSetting(Load($"<TKSetting><Name>按键设置</Name><Buttons><{itemName}/></Buttons><Others><TK_Debounce_press/></Others></TKSetting>")) },
            };
        }

        [Fact]
        public void CreateNameToTkSettingItem_ReadsTheApplicationOfTheModeAndRebuildsAfterClear()
        {
            TKChip chip = new TKChip
            {
                ApplicationChoice = new List<TKApplication> { Application("按键", "TK_NUM"), Application("经典", "TK_Classic_NUM") },
                IsPureButtonApplication = true,
            };

            // Pure mode reads only application 0, so the map holds TK_NUM and TK_Debounce_press.
            chip.CreateNameToTkSettingItem();
            Assert.Equal(new[] { "TK_Debounce_press", "TK_NUM" }, chip.NameToTKSettingItem.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Same(chip.ApplicationChoice[0].TKSettings[0].NameToTKSettingItem["TK_NUM"], chip.NameToTKSettingItem["TK_NUM"]);
            // Building again without clearing adds the same keys twice and throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => chip.CreateNameToTkSettingItem());

            chip.ClearNameToTKSetting();
            Assert.Empty(chip.NameToTKSettingItem);
            chip.IsPureButtonApplication = false;
            // Non-pure mode reads application 1, so TK_Classic_NUM replaces TK_NUM.
            chip.CreateNameToTkSettingItem();
            Assert.Equal(new[] { "TK_Classic_NUM", "TK_Debounce_press" }, chip.NameToTKSettingItem.Keys.OrderBy(k => k, StringComparer.Ordinal));
        }

        [Fact]
        public void GetTkAndLoc_PairsPortsWithPinsAndKeepsTheFirst()
        {
            TKChipItem item = new TKChipItem();
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // The repeated TK0 keeps its first pin, 3, and the later pin 7 is dropped.
            item.GetTkAndLoc("(TK0,3),(TK1,5),(TK0,7)", dic);

            Assert.Equal(new Dictionary<string, string> { { "TK0", "3" }, { "TK1", "5" } }, dic);
            // A pair without a pin, such as "(TK3)", throws IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => item.GetTkAndLoc("(TK2,4),(TK3)", new Dictionary<string, string>()));
        }
    }
}

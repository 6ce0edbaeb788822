/*
 * Checks the shipped TK_Chip.xml, copied next to the test binaries, against what the program
 * assumes when it loads chips. For every Chip element it builds a TKChip and its applications by
 * child position. It then checks the application layout, the key-count default and threshold
 * ranges, and that the name-to-setting map builds for each mode. Finally it checks that every
 * pin's TK location pairs a valid channel with a valid pin index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TKChipClassLibrary;
using Xunit;

namespace TKChipClassLibrary.Tests
{
    public class ShippedChipDataTests
    {
        /// <summary>
        /// Reads the TK_Chip.xml that the program ships and builds each chip as MainWindow.GetChipList does.
        /// </summary>
        [Fact]
        public void ShippedChipXml_BuildsEveryChipTheViewsIndex()
        {
            XmlDocument doc = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(Path.Combine(AppContext.BaseDirectory, "TK_Chip.xml"), new XmlReaderSettings { IgnoreComments = true }))
            {
                doc.Load(reader);
            }
            XmlNodeList chips = doc.GetElementsByTagName("Chip");
            Assert.NotEmpty(chips);
            Type[] classicOrder = { typeof(TKButtonSetting), typeof(TKHighLevelSetting), typeof(TKSecondSetting), typeof(TKMatrixSetting), typeof(TKOutputSetting) };

            foreach (XmlElement chipElement in chips)
            {
                // Children are read by position: 0 is the name, 1 the application list and 2 the
                // channel count. Within each application, 0 is the name and 3 the settings.
                TKChip chip = new TKChip { ChipName = chipElement.ChildNodes[0].InnerText, ApplicationChoice = new List<TKApplication>() };
                Assert.True(int.TryParse(chipElement.ChildNodes[2].InnerText, out int channels), chip.ChipName);
                foreach (XmlNode application in chipElement.ChildNodes[1].ChildNodes)
                {
                    chip.ApplicationChoice.Add(new TKApplication
                    {
                        ApplicationName = application.ChildNodes[0].InnerText,
                        TKSettings = application.ChildNodes[3].ChildNodes.Cast<XmlNode>().Select(TKSettingFactory.CreatTKSetting).ToList(),
                    });
                }

                // The first application must be the pure-button one. A second application, if
                // present, must list the five classic settings in exactly this order.
                Assert.Equal("按键", chip.ApplicationChoice[0].ApplicationName);
                Assert.InRange(chip.ApplicationChoice.Count, 1, 2);
                if (chip.ApplicationChoice.Count == 2)
                {
                    Assert.NotEqual("按键", chip.ApplicationChoice[1].ApplicationName);
                    Assert.Equal(classicOrder, chip.ApplicationChoice[1].TKSettings.Select(s => s.GetType()));
                }
                foreach (TKApplication application in chip.ApplicationChoice)
                {
                    // The first Buttons item of the first setting holds the key count, so its
                    // default must lie between 1 and the chip's channel count.
                    TKSettingItem count = Assert.IsType<TKButtonSetting>(application.TKSettings[0]).Buttons[0];
                    Assert.InRange(int.Parse(count.DefaultValue), 1, channels);
                    Assert.InRange(count.DefaultThresholdValue, count.MinimumText, count.MaximumText);
                }
                // Take limits a one-application chip to pure mode only. The map is cleared before
                // each build because building twice throws.
                foreach (bool pure in new[] { true, false }.Take(chip.ApplicationChoice.Count))
                {
                    chip.IsPureButtonApplication = pure;
                    chip.ClearNameToTKSetting();
                    chip.CreateNameToTkSettingItem();
                }

                XmlNodeList items = chipElement.GetElementsByTagName("ChipItems")[0].ChildNodes;
                Assert.NotEmpty(items);
                foreach (XmlElement itemElement in items)
                {
                    TKChipItem item = new TKChipItem { Parent = chip, PinNum = int.Parse(itemElement["PinNum"].InnerText) };
                    item.GetTkAndLoc(itemElement["TKLocation"].InnerText, item.dicLocation);
                    Assert.NotEmpty(item.dicLocation);
                    foreach (KeyValuePair<string, string> location in item.dicLocation)
                    {
                        // Example: key "TK12" gives "12", which must be below the channel count.
                        // The paired value must be a pin index below PinNum.
                        Assert.InRange(int.Parse(location.Key.Substring(2)), 0, channels - 1);
                        Assert.StartsWith("TK", location.Key);
                        Assert.InRange(int.Parse(location.Value), 0, item.PinNum - 1);
                    }
                }
            }
        }
    }
}

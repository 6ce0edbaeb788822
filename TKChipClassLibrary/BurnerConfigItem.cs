/*
 * Plain holder for one burner configuration entry: four string values for voltage, burn entrance,
 * config data and hex, each behind a get/set property with no checks.
 */
using System;

namespace TKChipClassLibrary
{
    public class BurnerConfigItem
    {
        private String voltage;
        private String burnEntrance;
        private String configData;
        private String hex;

        public string Voltage { get => voltage; set => voltage = value; }
        public string BurnEntrance { get => burnEntrance; set => burnEntrance = value; }
        public string ConfigData { get => configData; set => configData = value; }
        public string Hex { get => hex; set => hex = value; }
    }
}

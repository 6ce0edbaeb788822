/*
 * Holder for burner interaction options: string arrays of equipment, chip types, voltages and burn
 * entrances, plus a list of BurnerConfigItem entries. All members are unchecked get/set properties
 * that stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace TKChipClassLibrary
{
    public class TKInteractiveConfig
    {
        private String[] tkequipments;
        private String[] tkchipType;
        private String[] tkvoltage;
        private String[] tkburnEntrance;
        private List<BurnerConfigItem> burnerConfigs;
        public string[] Tkequipments { get => tkequipments; set => tkequipments = value; }
        public string[] TkchipType { get => tkchipType; set => tkchipType = value; }
        public string[] Tkvoltage { get => tkvoltage; set => tkvoltage = value; }
        public string[] TkburnEntrance { get => tkburnEntrance; set => tkburnEntrance = value; }

        public List<BurnerConfigItem> BurnerConfigs { get => burnerConfigs; set => burnerConfigs = value; }
    }
}

/*
 * Serializable data holder for one application choice of a chip: its name, classic-mode
 * requirement, selection and visibility flags, the TKSetting groups that make up its settings, and
 * the header file and mode directory names tied to it. All members are plain get/set properties
 * without validation, so TKSettings stays null until assigned. TKChip reads the TKSettings of one
 * entry in its ApplicationChoice list and merges each group's name lookup, so item names must be
 * unique across all groups of that application.
 */
using System;
using System.Collections.Generic;

namespace TKChipClassLibrary
{
    [Serializable]
    public class TKApplication
    {
        /// <summary>
        /// 这个Application的名字
        /// </summary>
        private String applicationName;
        /// <summary>
        /// 这个Application是否必须设置为ClassicMode(经典模式)，用于纯按键模式
        /// </summary>
        private bool isSetClassicMode;
        /// <summary>
        /// 选择状态
        /// </summary>
        private Boolean isSelected;
        /// <summary>
        /// 是否可见
        /// </summary>
        private Boolean isVisuable;
        /// <summary>
        /// Enums Settings List
        /// </summary>
        private List<TKSetting> tKSettings;
        /// <summary>
        /// 该Application对应的TKheader.cs的名称
        /// </summary>
        private String applicationHeaderFileName;
        /// <summary>
        /// 该Application对应的ModeDirectory的名称
        /// </summary>
        private String applicationModeDirectory;

        public string ApplicationName { get => applicationName; set => applicationName = value; }
        public bool IsSetClassicMode { get => isSetClassicMode; set => isSetClassicMode = value; }
        public bool IsSelected { get => isSelected; set => isSelected = value; }
        public bool IsVisuable { get => isVisuable; set => isVisuable = value; }
        public List<TKSetting> TKSettings { get => tKSettings; set => tKSettings = value; }
        public string ApplicationHeaderFileName { get => applicationHeaderFileName; set => applicationHeaderFileName = value; }
        public string ApplicationModeDirectory { get => applicationModeDirectory; set => applicationModeDirectory = value; }
    }

}

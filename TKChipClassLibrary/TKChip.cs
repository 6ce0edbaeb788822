/*
 * Describes one touch-key chip: its name, channel count, MCU type, I/O port name arrays, package
 * sub-items and applications, plus several public arrays and a dictionary that stay null until a
 * caller assigns them. It also keeps one chip-wide dictionary from setting-item name to
 * TKSettingItem, filled by CreateNameToTkSettingItem from the per-group lookups of a single
 * application and emptied by ClearNameToTKSetting. That dictionary is created with the object and
 * never replaced, so holders of NameToTKSettingItem see later fills and clears. Call order: set
 * ApplicationChoice and IsPureButtonApplication, then create; clear before creating again.
 */
using System;
using System.Collections.Generic;

namespace TKChipClassLibrary
{
    public class TKChip
    {

        /// <summary>
        /// 芯片名称
        /// </summary>
        private String chipName;
        /// <summary>
        /// application选项，可选择单个或双application
        /// </summary>
        private List<TKApplication> applicationChoice;
        /// <summary>
        /// 触控按键的通道数
        /// </summary>
        private int tKChannelNumber;
        /// <summary>
        /// 芯片备注
        /// </summary>
        private String chipRemark;
        /// <summary>
        /// 芯片的MCU类型
        /// </summary>
        private String mCUType;
        /// <summary>
        /// 芯片I/O口
        /// </summary>
        private String[] portsIO;
        /// <summary>
        /// 芯片Trise_IO口
        /// </summary>
        private String[] portsTriseIO;
        /// <summary>
        /// 芯片触控按键与TKM_ICLibname对应的文件名
        /// </summary>
        private String tKMlibName;
        /// <summary>
        /// 该芯片的最大的引脚数
        /// </summary>
        private int maxIOPortNumber;

        /// <summary>
        /// 该芯片是否含有PureButtonApplication设置，若没有其余的设置项，如一级界面中隐藏高级选项等待
        /// </summary>
        private bool isPureButtonApplication;

        /// <summary>
        /// 加载配置文件中选中的application信息
        /// </summary>
        private TKApplication selectedTKApplication;

        #region 对应的配置项在TKChip中
        /// <summary>
        /// 该Chip包含TouchKey的类型，如ES10M,ESLinkII
        /// </summary>
        public String[] ChipList;
        /// <summary>
        /// VTK配置信息，TKComboBox中的VTKComponent对应的配置
        /// </summary>
        public String[] VTK;
        /// <summary>
        /// ICDSEL配置项在新的xml文件中被整合到TouchKey 
        /// PortSelection&&ICDSEL=[PGX|PGD][X|D]
        /// PortSelelction&&TKPORT=F|S IOX
        /// ICDSEL与烧写器交互数据，作为映射关系
        /// </summary>
        public String[] ICDSEL;


        #endregion
        public string ChipName { get => chipName; set => chipName = value; }
        public List<TKApplication> ApplicationChoice { get => applicationChoice; set => applicationChoice = value; }
        public int TKChannelNumber { get => tKChannelNumber; set => tKChannelNumber = value; }
        public string ChipRemark { get => chipRemark; set => chipRemark = value; }
        public string MCUType { get => mCUType; set => mCUType = value; }
        public string[] PortsIO { get => portsIO; set => portsIO = value; }
        public string[] PortsTriseIO { get => portsTriseIO; set => portsTriseIO = value; }
        public string TKMlibName { get => tKMlibName; set => tKMlibName = value; }
        public bool IsPureButtonApplication { get => isPureButtonApplication; set => isPureButtonApplication = value; }
        public TKApplication SelectedTKApplication { get => selectedTKApplication; set => selectedTKApplication = value; }
        public int MaxIOPortNumber { get => maxIOPortNumber; set => maxIOPortNumber = value; }

        public Dictionary<Tuple<String, String>, Tuple<String, String>> InteractiveDatas;
     
        /*走线支持的封装尺寸类型*/
        /// <summary>
        /// 芯片的引脚个数
        /// </summary>
        private int pinNum;
        /// <summary>
        /// 芯片的封装形状
        /// </summary>
        private String chipShape;
        /// <summary>
        /// 芯片tk其实位置
        /// </summary>
        private String[] tKLocation;
        /// <summary>
        /// 芯片封装类型组
        /// </summary>
        private List<TKChipItem> tKChipItems;

        public int PinNum { get => pinNum; set => pinNum = value; }
        public string ChipShape { get => chipShape; set => chipShape = value; }
        public string[] TKLocation { get => tKLocation; set => tKLocation = value; }
        public List<TKChipItem> TKChipItems { get => tKChipItems; set => tKChipItems = value; }
        /// <summary>
        /// 支持的芯片芯片类型
        /// </summary>
        public String[] SupportDevice = { "ES10M", "ESLinkII" };

        /*为了代码更加清晰和可读，要将如何获取按键的值与设置界面分离开来*/
        /// <summary>
        /// 芯片名称与TKPortItem映射关系
        /// </summary>
        private Dictionary<string, TKSettingItem> nameToTKSettingItem = new Dictionary<string, TKSettingItem>();
        public Dictionary<string, TKSettingItem> NameToTKSettingItem => nameToTKSettingItem;
        /// <summary>
        /// 初始化NameToTKSettingItem
        /// </summary>
        public void CreateNameToTkSettingItem()
        {
            // The flag picks the source application, index 0 for pure-button chips and index 1
            // otherwise, so the second case needs at least two entries in ApplicationChoice or the
            // indexer throws.
            if (IsPureButtonApplication)
            {
                // Merges each group's own lookup in list order; Dictionary.Add throws
                // ArgumentException for a name already present, whether it came from an earlier
                // group or from a previous call not followed by ClearNameToTKSetting.
                foreach (var item in ApplicationChoice[0].TKSettings)
                {
                    foreach (var KeyValue in item.NameToTKSettingItem)
                    {
                        NameToTKSettingItem.Add(KeyValue.Key, KeyValue.Value);
                    }
                }
            }
            else//Classic Mode
            {
                // Same merge from the second application: groups holding items A, B and C leave
                // three entries, while a second B in any group throws.
                foreach (var item in ApplicationChoice[1].TKSettings)
                {
                    foreach (var KeyValue in item.NameToTKSettingItem)
                    {
                        NameToTKSettingItem.Add(KeyValue.Key, KeyValue.Value);
                    }
                }
            }
        }
        /// <summary>
        /// 清空NameToTKSetting
        /// </summary>
        public void ClearNameToTKSetting()
        {
            // Only the chip-wide dictionary is emptied; every TKSetting keeps its own entries, so
            // a later create call can rebuild from them.
            NameToTKSettingItem.Clear();
        }
    }
}

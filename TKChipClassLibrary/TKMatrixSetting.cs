/*
 * Key-matrix settings group parsed from an XML node. After the base constructor reads visibility
 * and name, the MatrixButtonState, RowSetting and ColumnSetting child elements become three item
 * lists in that order. Each element must be present, since addSettingItem walks its child nodes,
 * and names must be unique across all three lists because every item also enters the inherited
 * lookup.
 */
using System.Collections.Generic;
using System.Xml;

namespace TKChipClassLibrary
{
    public class TKMatrixSetting : TKSetting
    {
        /// <summary>
        /// 按键矩阵不同按键状态组合下，获取的值的区间
        /// </summary>
        private List<TKSettingItem> matrixButtonState;
        /// <summary>
        /// 按键矩阵行的设置项
        /// </summary>
        private List<TKSettingItem> rowSetting;
        /// <summary>
        /// 按键矩阵的列的设置项
        /// </summary>
        private List<TKSettingItem> columnSetting;

        public List<TKSettingItem> MatrixButtonState { get => matrixButtonState; set => matrixButtonState = value; }
        public List<TKSettingItem> RowSetting { get => rowSetting; set => rowSetting = value; }
        public List<TKSettingItem> ColumnSetting { get => columnSetting; set => columnSetting = value; }

        public TKMatrixSetting(XmlNode tKSetting) : base(tKSetting)
        {
            MatrixButtonState = addSettingItem(tKSetting["MatrixButtonState"]);
            RowSetting = addSettingItem(tKSetting["RowSetting"]);
            ColumnSetting = addSettingItem(tKSetting["ColumnSetting"]);
        }
    }
}

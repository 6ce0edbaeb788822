/*
 * Describes one configurable item in the settings UI: labels, comment, visibility and editability,
 * the input control kind and that control's options (combo items, numeric range, increment,
 * decimal places, text limits and defaults). TKSetting.addSettingItem creates each item empty and
 * calls SetAttribute once per XML attribute. Any property whose attribute is absent keeps its type
 * default: false, null or 0, and InputType.ComboBox, since that is the enum's first value.
 */
using System;


namespace TKChipClassLibrary
{
    public class TKSettingItem
    {
        /// <summary>
        /// TKSettingItem的名字，TOUCHKEY0_ARGUMENT_GUAD
        /// </summary>
        private String tKSettingItemName;
        /// <summary>
        /// 是否可见
        /// </summary>
        private Boolean isVisuable;
        /// <summary>
        /// 是否可编辑
        /// </summary>
        private Boolean isEditable;
        /// <summary>
        /// 备注信息
        /// </summary>
        private String comment;
        /// <summary>
        /// 控件前的标签
        /// </summary>
        private String nameLabel;
        /// <summary>
        /// 控件中的文本前的标签
        /// </summary>
        private String prefixLable;
        /// <summary>
        /// 待输入控件类型
        /// </summary>
        private InputType inputType;
        /// <summary>
        /// ComboBox的Items属性
        /// </summary>
        private String[] items;
        /// <summary>
        /// TBinder型控件Text属性
        /// </summary>
        private String defaultValue;

        /// <summary>
        /// 单位
        /// </summary>
        private String suffixLable;
        /// <summary>
        /// 代表范围
        /// </summary>
        private String rangeLable;
        
        
        public String TKSettingItemName { get => tKSettingItemName; set => tKSettingItemName = value; }
        public bool IsVisuable { get => isVisuable; set => isVisuable = value; }
        public bool IsEditable { get => isEditable; set => isEditable = value; }
        public String Comment { get => comment; set => comment = value; }
        public String NameLabel { get => nameLabel; set => nameLabel = value; }
        public String PrefixLable { get => prefixLable; set => prefixLable = value; }
        public InputType InputType { get => inputType; set => inputType = value; }
        public string[] Items { get => items; set => items = value; }
        /// <summary>
        /// NumericUpDown的DecimalPlaces属性
        /// </summary>
        public int DecimalPlaces { get; set; }
        /// <summary>
        /// NumericUpDown的Increment属性
        /// </summary>
        public decimal Increment { get; set; }
        /// <summary>
        /// NumericUpDown的minimum属性
        /// </summary>
        public decimal Minimum { get; set; }
        /// <summary>
        /// NumericUpDown的maximum属性
        /// </summary>
        public decimal Maximum { get; set; }
        /// <summary>
        /// TPictureSetting型控件MinimumText属性
        /// </summary>
        public int MinimumText { get; set; }
        /// <summary>
        /// TPictureSetting型控件MaximumText属性
        /// </summary>
        public int MaximumText { get; set; }
        /// <summary>
        /// TBinder型控件MaxLength属性
        /// </summary>
        public int MaxLength { get; set; }
        public string DefaultValue { get => defaultValue; set => defaultValue = value; }
        /// <summary>
        /// TNoise型控件Text属性
        /// </summary>
        public int DefaultThresholdValue { get; set; }

        public string SuffixLable { get => suffixLable; set => suffixLable = value; }
        public string RangeLable { get => rangeLable; set => rangeLable = value; }

        /// <summary>
        /// 设置TKSettingItem的属性
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="attributeValue"></param>
        public void SetAttribute(String attributeName, String attributeValue)
        {
            /*将string转换为switch可处理形式*/
            switch (attributeName)
            {
                // bool.Parse accepts only "True" or "False" in any letter case, with optional
                // surrounding spaces; anything else throws FormatException and stops the whole
                // group from loading.
                case "isVisuable": IsVisuable = bool.Parse(attributeValue); break;
                case "isEditable": IsEditable = bool.Parse(attributeValue); break;
                case "comment": Comment = attributeValue; break;
                case "nameLabel": NameLabel = attributeValue; break;
                // The XML attribute names use Label, while the matching properties are spelled
                // Lable.
                case "prefixLabel": PrefixLable = attributeValue; break;
                case "suffixLabel": SuffixLable = attributeValue; break;
                case "inputType":
                    {
                        // Matching is exact and case-sensitive, so "combobox" or any unknown value
                        // falls through to TextBox.
                        if (attributeValue == "ComboBox") //ComboBox类型的输入控件
                        {
                            InputType = InputType.ComboBox;
                            
                        }
                        else if (attributeValue== "NumericUpDown")//NumericUpDown类型的输入控件
                        {
                      
                            InputType = InputType.NumericUpDown;
                        }
                        else
                        {
                            InputType = InputType.TextBox;
                        }
                        break;
                    }
                case "items":
                    {
                        // Split on commas without trimming: "A,B,C" gives three entries, and "A,
                        // B" gives "A" and " B".
                        Items = attributeValue.Split(",");
                        break;
                    }
                // Numeric attributes go through int.Parse or decimal.Parse with the current
                // culture; a value that does not fit the type or format throws, so maxLength="2.5"
                // fails int.Parse.
                case "decimalPlaces": DecimalPlaces = int.Parse(attributeValue); break;
                case "increment": Increment = decimal.Parse(attributeValue); break;
                case "minimum": Minimum = decimal.Parse(attributeValue); break;
                case "maximum": Maximum = decimal.Parse(attributeValue); break;
                case "minimumText": MinimumText = int.Parse(attributeValue); break;
                case "maximumText": MaximumText = int.Parse(attributeValue); break;
                case "maxLength": MaxLength = int.Parse(attributeValue); break;
                case "defaultValue": DefaultValue = attributeValue; break;
                // Unlike the string DefaultValue, this must be a whole number that int.Parse
                // accepts.
                case "defaultThresholdValue": DefaultThresholdValue = int.Parse(attributeValue); break;
                case "rangeLabel": RangeLable = attributeValue; break;
                // Attributes with any other name, including a different letter case, are ignored
                // and leave the item unchanged.
                default: break;
            }
        }

    }
}

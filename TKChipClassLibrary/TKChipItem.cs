/*
 * Data for one package variant of a chip, with a back reference to its parent TKChip and a public
 * dictionary for touch-key locations. GetTkAndLoc parses a location string into whichever
 * dictionary the caller passes.
 */
using System;
using System.Collections.Generic;

namespace TKChipClassLibrary
{
    public class TKChipItem
    {
        /// <summary>
        /// 子项芯片引脚个数
        /// </summary>
        private int pinNum;
        /// <summary>
        /// 子项芯片封装形状
        /// </summary>
        private String chipShape;
        /// <summary>
        /// 子项芯片名称
        /// </summary>
        private String chipItemName;
        /// <summary>
        /// 子项芯片备注
        /// </summary>
        private String chipItemRemark;
        /// <summary>
        /// 子项芯片TK位置
        /// </summary>
        private String[] tKLocation;
        /// <summary>
        /// 子项的父类
        /// </summary>
        private TKChip parent;
        /// <summary>
        /// 子项芯片TK信息字典
        /// </summary>
        public Dictionary<String, String> dicLocation = new Dictionary<string, string>();
        public int PinNum { get => pinNum; set => pinNum = value; }
        public string ChipShape { get => chipShape; set => chipShape = value; }
        public string[] TKLocation { get => tKLocation; set => tKLocation = value; }
        public string ChipItemName { get => chipItemName; set => chipItemName = value; }
        public string ChipItemRemark { get => chipItemRemark; set => chipItemRemark = value; }
        public TKChip Parent { get => parent; set => parent = value; }

        public void GetTkAndLoc(string TKLoc,Dictionary<String,String> dic)
        {
            string[] tkLocArray;       
            //将TK字符串解析到字典中
            TKLoc = TKLoc.Replace("(", "").Replace(")", "").Trim();
            tkLocArray = TKLoc.Split(",");
            // Tokens are taken in pairs, key then value; an odd token count makes tkLocArray[i +
            // 1] throw IndexOutOfRangeException.
            for (int i = 0; i < tkLocArray.Length; i += 2)
            {
                // A key already in the dictionary keeps its first value and the later pair is
                // dropped.
                if(!dic.ContainsKey(tkLocArray[i]))
                 dic.Add(tkLocArray[i], tkLocArray[i + 1]);
            }
        }
    }
}

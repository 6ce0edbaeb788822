/*
 * Builds the readable messages of an interactive debug report and keeps them in a list with no
 * repeats. ReportMessage formats its text once in its constructor from a message type, a channel
 * index and a value. DebugReport.AddMessage then compares that text with the messages already
 * stored.
 */
using System.Collections.Generic;

namespace TKControlLibrary.TKDebugManage
{
    /// <summary>
    /// 互动调试报告中的一条信息
    /// </summary>
    public class ReportMessage
    {
        public enum MessageType { Stable1, Stable2, Rational, PressValue, Neighbour }

        public string msg;

        /// <summary>
        /// channel为通道序号；value在Neighbour时为受影响的通道序号，其余为测得的数值
        /// </summary>
        public ReportMessage(MessageType type, int channel, int value)
        {
            string name = "TK_Channel" + channel + "：";
            switch (type)
            {
                case MessageType.Stable1: msg = name + "无按压时数据不稳定，波动" + value; break;
                case MessageType.Stable2: msg = name + "按压时数据不稳定，波动" + value; break;
                case MessageType.Rational: msg = name + "无按压平均值" + value + "不在合理范围(1000~10000)内"; break;
                case MessageType.PressValue: msg = name + "按压力度过小"; break;
                case MessageType.Neighbour: msg = name + "按压时TK_Channel" + value + "的变化超过15%"; break;
            }
        }
    }

    /// <summary>
    /// 互动调试报告
    /// </summary>
    public class DebugReport
    {
        public List<ReportMessage> Messages { get; } = new List<ReportMessage>();

        /// <summary>
        /// 添加一条信息，相同的信息只记录一次
        /// </summary>
        public void AddMessage(ReportMessage.MessageType type, int channel, int value = 0)
        {
            ReportMessage message = new ReportMessage(type, channel, value);
            // Repeats are judged only by the formatted text. The same type and channel with a
            // different value is stored as a new message. PressValue leaves the value out of its
            // text, so its repeats collapse to one message.
            if (!Messages.Exists(m => m.msg == message.msg))
            {
                Messages.Add(message);
            }
        }
    }
}

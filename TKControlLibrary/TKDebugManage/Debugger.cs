/*
 * Talks to a touch chip over a serial link in request/reply frames and polls it from a background
 * thread. Start reads the channel count and sizes the per-channel queues and statistics, then
 * launches ReadLoop. ReadLoop runs ReadOnce under comm_lock every ReadDataInterval ms; ReadOnce
 * fetches the enabled data kinds and optionally the key state, then formats one output row. Every
 * exchange goes through Transact inside comm_lock, so Stop and Break take that lock to wait for an
 * exchange in progress. worker_id changes on each Start and Stop so an older loop exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace TKControlLibrary.TKDebugManage
{
    /// <summary>
    /// 调试器：通过串口与触控芯片通信，后台线程按间隔读取数据和按键状态
    /// </summary>
    public class Debugger
    {
        /// <summary>
        /// Stop means no worker is running. Transfer means the worker polls. Break keeps the worker
        /// alive but skips polling until Resume.
        /// </summary>
        public enum DebugState { Stop, Transfer, Break }

        #region 命令定义

        /// <summary>
        /// 每一帧的帧头 'R'
        /// </summary>
        public const byte FRAME_HEAD = 0x52;
        /// <summary>
        /// 读取芯片通道数，回复1字节通道数 'V'
        /// </summary>
        private const byte CMD_CHANNEL_COUNT = 0x56;
        /// <summary>
        /// 读取按键状态，回复按键位(4字节)、滑条(2)、滚轮(2)、模式(1)、矩阵(1) 'W'
        /// </summary>
        private const byte CMD_KEY_STATE = 0x57;
        /// <summary>
        /// 读取采样数据，每通道2字节高位在前 'X'
        /// </summary>
        private const byte CMD_SAMPLE = 0x58;
        /// <summary>
        /// 读取基线数据，每通道2字节高位在前 'Y'
        /// </summary>
        private const byte CMD_BASELINE = 0x59;
        /// <summary>
        /// 读取差值数据，每通道2字节高位在前，有符号 'Z'
        /// </summary>
        private const byte CMD_DELTA = 0x5A;
        /// <summary>
        /// 读取滤波数据，每通道2字节高位在前 '['
        /// </summary>
        public const byte CMD_FILTER = 0x5B;

        /// <summary>
        /// 等待一帧回复中每一部分的超时(ms)
        /// </summary>
        private const int REPLY_TIMEOUT = 500;
        /// <summary>
        /// 每个数据队列最多保留的数据个数
        /// </summary>
        private const int MAX_QUEUE_COUNT = 10000;

        #endregion

        private SerialComm comm;
        /// <summary>
        /// 所有串口收发都在此锁内，一次一问一答
        /// </summary>
        private readonly object comm_lock = new object();
        /// <summary>
        /// Volatile because UI calls write it while the worker thread reads it on every loop
        /// without taking a lock.
        /// </summary>
        private volatile DebugState state = DebugState.Stop;
        /// <summary>
        /// 每次启动加一，旧的读取线程看到变化后退出
        /// </summary>
        private int worker_id;
        private string data_path;
        /// <summary>
        /// Measures the time between successive key-state replies; ReadKeyState credits that time
        /// to each channel reported as pressed.
        /// </summary>
        private Stopwatch key_watch = new Stopwatch();

        public DebugState State { get { return state; } }
        public int ChannelCount { get; private set; }
        public int ReadDataInterval { get; set; } = 10;

        /// <summary>
        /// Each list holds one queue per channel, indexed by channel number. ReadChannelCount only
        /// ever grows these lists.
        /// </summary>
        public List<Queue<int>> SamplingData { get; } = new List<Queue<int>>();
        public List<Queue<int>> FilteringData { get; } = new List<Queue<int>>();
        public List<Queue<int>> BaselineData { get; } = new List<Queue<int>>();
        public List<Queue<int>> DeltaData { get; } = new List<Queue<int>>();
        /// <summary>
        /// 四种数据队列，顺序与OutputType相同
        /// </summary>
        private List<Queue<int>>[] AllData { get { return new[] { SamplingData, FilteringData, BaselineData, DeltaData }; } }

        /// <summary>
        /// A value of 1 enables reading that data kind in ReadOnce. The kind chosen by OutputType,
        /// and the delta data when keyFlag is 1, are read even when their flag is not 1.
        /// </summary>
        public int sampleFlag = 1;
        public int filterFlag = 1;
        public int baselineFlag = 1;
        public int deltaFlag = 1;
        /// <summary>
        /// When 1, every cycle also reads the key state, which needs the delta values as well.
        /// </summary>
        public int keyFlag = 0;
        /// <summary>
        /// When not 1, none of the four data kinds are read, so no output row is produced.
        /// </summary>
        public int dataFlag = 1;
        /// <summary>
        /// When true and SwitchLogPath has set a path, each output row is appended to that file. It
        /// is cleared if a write fails.
        /// </summary>
        public bool savedataFlag = false;

        /// <summary>
        /// 输出列表的数据类型：0采样，1滤波，2基线，3差值
        /// </summary>
        public int OutputType { get; set; }
        /// <summary>
        /// 每个通道是否输出到列表，1为输出
        /// </summary>
        public int[] ChannelState { get; set; } = new int[0];

        /// <summary>
        /// Bit i set means channel i was pressed in the last key-state reply.
        /// </summary>
        public int KeyPressData { get; private set; }
        public int KeySliderValue { get; private set; }
        public int KeyWheelValue { get; private set; }
        public int KeyModeValue { get; private set; }
        public int KeyMatrixValue { get; private set; }
        /// <summary>
        /// 每个通道累计按下的时间(ms)
        /// </summary>
        public int[] SumPressTime { get; private set; } = new int[0];
        /// <summary>
        /// 每个通道启动以来的最大差值
        /// </summary>
        public int[] DeltaMax { get; private set; } = new int[0];

        public void SetSerialComm(SerialComm comm)
        {
            // Taking the lock means the port is never swapped while an exchange is using it.
            lock (comm_lock)
            {
                this.comm = comm;
            }
        }

        #region 状态控制

        public bool Start()
        {
            // In Transfer this returns true and changes nothing. From Break it resumes and keeps
            // the statistics.
            if (state == DebugState.Transfer)
            {
                return true;
            }
            if (state == DebugState.Break)
            {
                Resume();
                return true;
            }
            // Runs a synchronous exchange on the caller's thread; on failure state stays Stop and
            // no worker starts.
            if (!ReadChannelCount())
            {
                return false;
            }
            // Each queue is cleared under its own lock, the same lock the worker and readers use.
            foreach (List<Queue<int>> list in AllData)
            {
                foreach (Queue<int> queue in list)
                {
                    lock (queue)
                    {
                        queue.Clear();
                    }
                }
            }
            // Only clears the current arrays. If ReadChannelCount has just replaced them, they are
            // already zero.
            Array.Clear(SumPressTime, 0, SumPressTime.Length);
            Array.Clear(DeltaMax, 0, DeltaMax.Length);
            // A stopped watch makes the first key reply of the new session count 0 ms instead of
            // time left over from before.
            key_watch.Reset();

            // The new id is taken before the thread starts, so the new loop matches it. Any older
            // loop whose id no longer matches exits at its next check.
            int id = Interlocked.Increment(ref worker_id);
            state = DebugState.Transfer;
            Thread worker = new Thread(() => ReadLoop(id));
            worker.IsBackground = true;
            worker.Start();
            return true;
        }

        public void Stop()
        {
            // Bumping the id ends the worker loop at its next check. Setting Stop also keeps a
            // worker that has already passed that check from reading.
            Interlocked.Increment(ref worker_id);
            state = DebugState.Stop;
            // 等待正在进行的收发结束，之后串口可以关闭
            lock (comm_lock) { }
        }

        public void Break()
        {
            if (state != DebugState.Transfer)
            {
                return;
            }
            state = DebugState.Break;
            // Waits for a running cycle to finish; later cycles see Break inside the lock and
            // skip.
            lock (comm_lock) { }
        }

        public void Resume()
        {
            if (state == DebugState.Break)
            {
                // Resetting stops the time spent in Break from being counted as press time on the
                // first key reply after resuming.
                key_watch.Reset();
                state = DebugState.Transfer;
            }
        }

        #endregion

        #region 命令收发

        /// <summary>
        /// 读取芯片通道数，并在公布通道数之前准备好每个通道的存储
        /// </summary>
        public bool ReadChannelCount()
        {
            byte[] reply;
            // The count must fit in MaxChannel (31) because channels are tracked as bits of an
            // int. An empty reply also fails.
            if (!Transact(BuildFrame(CMD_CHANNEL_COUNT), out reply) || reply.Length < 1 || reply[0] > ConstantDefine.MaxChannel)
            {
                return false;
            }
            int count = reply[0];
            // The lists only grow, so after a chip with fewer channels the extra queues remain but
            // are not used.
            foreach (List<Queue<int>> list in AllData)
            {
                while (list.Count < count)
                {
                    list.Add(new Queue<int>());
                }
            }
            // The arrays are replaced only when too short. When they are long enough, old values
            // stay until Start clears them.
            if (SumPressTime.Length < count)
            {
                SumPressTime = new int[count];
                DeltaMax = new int[count];
            }
            // The reference is read once so a concurrent replacement of ChannelState is not mixed
            // in. Existing choices are kept and new channels default to 1. Example: old [1,0] with
            // count 4 gives [1,0,1,1].
            int[] channel_state = ChannelState;
            if (channel_state.Length < count)
            {
                int[] grown = new int[count];
                for (int i = 0; i < count; i++)
                {
                    grown[i] = i < channel_state.Length ? channel_state[i] : 1;
                }
                ChannelState = grown;
            }
            // Published last, after every queue and array has room, so a worker that reads
            // ChannelCount never indexes past them.
            ChannelCount = count;
            return true;
        }

        /// <summary>
        /// 发送不带数据的命令，reply为回复帧的数据部分；通道数据命令要求回复含每个通道2字节
        /// </summary>
        public bool SendCommand(byte command, out byte[] reply)
        {
            // For the four channel-data commands the reply must carry 2 bytes per channel; for
            // example 8 channels need at least 16 bytes. Extra bytes are ignored.
            if (!Transact(BuildFrame(command), out reply)
                || (IsChannelDataCommand(command) && reply.Length < 2 * ChannelCount))
            {
                reply = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发送调用者组好的设置TK通道帧，芯片确认时result为1
        /// </summary>
        public bool SendCommandsTKChannel(byte[] frame, out byte result)
        {
            return SendConfigFrame(frame, out result);
        }

        /// <summary>
        /// 发送调用者组好的设置门限帧，芯片确认时result为1
        /// </summary>
        public bool SendCommandsTKThreshold(byte[] frame, out byte result)
        {
            return SendConfigFrame(frame, out result);
        }

        private bool SendConfigFrame(byte[] frame, out byte result)
        {
            byte[] reply;
            result = 0;
            // Success needs both a valid exchange and a first reply byte of 1; result then equals
            // the return value.
            if (Transact(frame, out reply) && reply.Length >= 1 && reply[0] == 1)
            {
                result = 1;
            }
            return result == 1;
        }

        private static bool IsChannelDataCommand(byte command)
        {
            return command == CMD_SAMPLE || command == CMD_FILTER || command == CMD_BASELINE || command == CMD_DELTA;
        }

        /// <summary>
        /// 帧格式：0x52, 命令, 数据长度, 数据..., 以上所有字节的8位和
        /// </summary>
        private static byte[] BuildFrame(byte command)
        {
            // The data length is 0 and the checksum is head plus command, wrapped to 8 bits.
            // Example: CMD_SAMPLE gives 0x52 + 0x58 = 0xAA.
            byte[] frame = { FRAME_HEAD, command, 0, 0 };
            frame[3] = (byte)(FRAME_HEAD + command);
            return frame;
        }

        /// <summary>
        /// 发送一帧并读取同一命令的回复帧，校验帧头、命令、长度和校验和；失败返回false，不抛出异常
        /// </summary>
        private bool Transact(byte[] frame, out byte[] payload)
        {
            payload = null;
            lock (comm_lock)
            {
                try
                {
                    if (comm == null || !comm.IsOpen())
                    {
                        return false;
                    }
                    // Dropping stale bytes first keeps a late reply from an earlier exchange from
                    // being read as this one.
                    comm.ClearRecievedData();
                    if (!comm.SendBytes(frame))
                    {
                        return false;
                    }
                    byte head, sum;
                    byte[] command_length, data;
                    // Reads the head, then the command and length as two bytes, then exactly
                    // length data bytes, then the checksum, each with a 500 ms timeout. The
                    // command byte must echo frame[1]. Because the length is one byte, a payload
                    // is at most 255 bytes.
                    if (!comm.FetchOneByte(out head, REPLY_TIMEOUT) || head != FRAME_HEAD
                        || !comm.FetchBytes(2, out command_length, REPLY_TIMEOUT) || command_length[0] != frame[1]
                        || !comm.FetchBytes(command_length[1], out data, REPLY_TIMEOUT)
                        || !comm.FetchOneByte(out sum, REPLY_TIMEOUT))
                    {
                        return false;
                    }
                    // Byte arithmetic wraps, so this is the 8-bit sum of head, command, length and
                    // data, the same rule BuildFrame uses.
                    byte check = (byte)(head + command_length[0] + command_length[1]);
                    foreach (byte b in data)
                    {
                        check += b;
                    }
                    if (check != sum)
                    {
                        return false;
                    }
                    payload = data;
                    return true;
                }
                catch (Exception)
                {
                    // Any exception from the serial layer becomes a failed exchange, so the worker
                    // thread sees false instead of an exception.
                    return false;
                }
            }
        }

        #endregion

        #region 后台读取

        private void ReadLoop(int id)
        {
            // Volatile.Read makes an increment from Start or Stop on another thread visible to
            // this loop.
            while (id == Volatile.Read(ref worker_id))
            {
                long start = Environment.TickCount64;
                if (state == DebugState.Transfer)
                {
                    lock (comm_lock)
                    {
                        // Rechecked inside the lock because Stop or Break may have run while this
                        // thread waited for it.
                        if (id == Volatile.Read(ref worker_id) && state == DebugState.Transfer)
                        {
                            ReadOnce();
                        }
                    }
                }
                // Pads each cycle to ReadDataInterval measured from its start. Example: interval
                // 10 and a 4 ms cycle sleep 6 ms; a cycle longer than the interval still sleeps 1
                // ms.
                int wait = ReadDataInterval - (int)(Environment.TickCount64 - start);
                Thread.Sleep(Math.Max(1, wait));
            }
        }

        /// <summary>
        /// 一个周期：按标志读取数据和按键状态，生成输出行；任何一次收发失败就放弃本周期
        /// </summary>
        private void ReadOnce()
        {
            // Snapshots so one cycle uses a single count and output type even if the UI changes
            // them mid-cycle.
            int count = ChannelCount;
            int output_type = OutputType;
            int[] output = null;
            int[] delta = null;
            if (dataFlag == 1)
            {
                byte[] commands = { CMD_SAMPLE, CMD_FILTER, CMD_BASELINE, CMD_DELTA };
                int[] flags = { sampleFlag, filterFlag, baselineFlag, deltaFlag };
                List<Queue<int>>[] stores = AllData;
                for (int kind = 0; kind < commands.Length; kind++)
                {
                    // A kind is read if its flag is 1, if it is the output kind, or if it is delta
                    // and keyFlag is 1. Example: all flags 0, OutputType 2 and keyFlag 1 read
                    // baseline and delta only.
                    if (flags[kind] != 1 && kind != output_type && !(commands[kind] == CMD_DELTA && keyFlag == 1))
                    {
                        continue;
                    }
                    int[] values;
                    if (!ReadChannelValues(commands[kind], count, out values))
                    {
                        // A failed read abandons the cycle. Kinds already queued in this cycle
                        // stay queued, and no row is output.
                        return;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        Queue<int> queue = stores[kind][i];
                        lock (queue)
                        {
                            queue.Enqueue(values[i]);
                            // Keeps at most 10000 values per channel by dropping the oldest.
                            while (queue.Count > MAX_QUEUE_COUNT)
                            {
                                queue.Dequeue();
                            }
                        }
                    }
                    if (kind == output_type)
                    {
                        output = values;
                    }
                    if (commands[kind] == CMD_DELTA)
                    {
                        delta = values;
                    }
                }
            }
            if (keyFlag == 1)
            {
                // Reuses the delta read above if there was one. Otherwise it reads delta only for
                // the key statistics and does not queue it.
                if (delta == null && !ReadChannelValues(CMD_DELTA, count, out delta))
                {
                    return;
                }
                if (!ReadKeyState(count, delta))
                {
                    return;
                }
            }
            // A row exists only when the output kind was read, and only after the key state, if
            // enabled, also succeeded.
            if (output != null)
            {
                OutputRow(output, count);
            }
        }

        private bool ReadChannelValues(byte command, int count, out int[] values)
        {
            values = null;
            byte[] reply;
            if (!SendCommand(command, out reply))
            {
                return false;
            }
            values = new int[count];
            for (int i = 0; i < count; i++)
            {
                // The two bytes are high first, so 0x01, 0x2C gives 300. Non-delta values stay in
                // the range 0 to 65535.
                int value = (reply[2 * i] << 8) + reply[2 * i + 1];
                // 差值可以为负，按有符号16位解释
                values[i] = command == CMD_DELTA ? (short)value : value;
            }
            return true;
        }

        private bool ReadKeyState(int count, int[] delta)
        {
            byte[] reply;
            // Goes straight to Transact. A reply shorter than the ten bytes of key-state fields
            // fails the cycle.
            if (!Transact(BuildFrame(CMD_KEY_STATE), out reply) || reply.Length < 10)
            {
                return false;
            }
            // Big-endian 32 bits, where bit i is channel i.
            int press = (reply[0] << 24) | (reply[1] << 16) | (reply[2] << 8) | reply[3];
            // Time since the previous key reply, or 0 right after Reset. It is credited to each
            // channel pressed now, so time before a press was seen is counted too.
            int elapsed = key_watch.IsRunning ? (int)key_watch.ElapsedMilliseconds : 0;
            key_watch.Restart();
            for (int i = 0; i < count; i++)
            {
                if (((press >> i) & 1) == 1)
                {
                    SumPressTime[i] += elapsed;
                }
                // DeltaMax starts at 0 after Start, so it only records positive deltas.
                if (delta[i] > DeltaMax[i])
                {
                    DeltaMax[i] = delta[i];
                }
            }
            KeySliderValue = (reply[4] << 8) + reply[5];
            KeyWheelValue = (reply[6] << 8) + reply[7];
            KeyModeValue = reply[8];
            KeyMatrixValue = reply[9];
            KeyPressData = press;
            return true;
        }

        #endregion

        #region 输出与保存

        /// <summary>
        /// 按Setchannel表头的格式生成一行：16字符的时间，再每个通道9字符；未选中的通道留空
        /// </summary>
        private void OutputRow(int[] values, int count)
        {
            int[] channel_state = ChannelState;
            // The time takes 16 characters padded on the right, for example "12:03:45.120" plus
            // four spaces. Each channel is right-aligned in 9 characters, and an unselected
            // channel gives 9 spaces so the columns stay aligned.
            StringBuilder row = new StringBuilder(DateTime.Now.ToString("HH:mm:ss.fff").PadRight(16));
            for (int i = 0; i < count; i++)
            {
                bool selected = i < channel_state.Length && channel_state[i] == 1;
                row.Append((selected ? values[i].ToString() : "").PadLeft(9));
            }
            string line = row.ToString();
            // The row goes to the UI queue under that queue's lock. If there is no queue, the row
            // can still be saved.
            Queue<string> queue = DebugMainControl.MessageQueue;
            if (queue != null)
            {
                lock (queue)
                {
                    queue.Enqueue(line);
                }
            }
            // The path is read once so a SwitchLogPath call during the write cannot change it
            // partway through.
            string path = data_path;
            if (savedataFlag && path != null)
            {
                try
                {
                    File.AppendAllText(path, line + Environment.NewLine);
                }
                catch (Exception)
                {
                    // After one failure saving stops and a single status message is queued. Rows
                    // are not written again until savedataFlag is set once more.
                    savedataFlag = false;
                    Queue<string> status = DebugMainControl.StatusQueue;
                    if (status != null)
                    {
                        lock (status)
                        {
                            status.Enqueue("数据保存失败：" + path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 每次开始保存时换一个新的数据文件，放在程序目录下
        /// </summary>
        public void SwitchLogPath()
        {
            // The name uses the current time to the second, so two switches within the same second
            // share one file and append to it.
            data_path = Path.Combine(TKStart.exe_path, "data_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt");
        }

        #endregion
    }
}

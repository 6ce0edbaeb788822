/*
 * Wraps a SerialPort and collects its incoming bytes in a 1024-byte linear buffer, so callers can
 * pull fixed-size reads with a timeout. The port's DataReceived handler runs on a thread the port
 * raises events on and appends bytes at write_ptr. The Fetch methods poll until enough bytes sit
 * between read_ptr and write_ptr, and then take them from read_ptr. Both sides lock read_buffer.
 * When a fetch empties the buffer, both pointers go back to 0. A fetch that times out drops both
 * the buffered bytes and the driver's input queue.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows;

namespace TKControlLibrary.TKDebugManage
{
    public class SerialComm
    {
        /// <summary>
        /// The serial settings properties below read and write this port directly. SerialPort does
        /// not allow some settings to change while the port is open, so set them before Open.
        /// </summary>
        private SerialPort m_port;
        private byte[] read_buffer;
        /// <summary>
        /// read_ptr &lt;= write_ptr &lt;= 1024 holds whenever the lock is free, and the unread
        /// bytes are read_buffer[read_ptr..write_ptr).
        /// </summary>
        private int write_ptr;
        private int read_ptr;
        private Thread read_thread;

        public string PortName
        {
            get { return m_port.PortName; }
            set { m_port.PortName = value; }
        }

        public int BaudRate
        {
            get { return m_port.BaudRate; }
            set { m_port.BaudRate = value; }
        }

        public Parity Parity
        {
            get { return m_port.Parity; }
            set { m_port.Parity = value; }
        }

        public int DataBits
        {
            get { return m_port.DataBits; }
            set { m_port.DataBits = value; }
        }

        public StopBits StopBits
        {
            get { return m_port.StopBits; }
            set { m_port.StopBits = value; }
        }

        public int ReadBufferCount
        {
            // This is read without the lock, so a fetch may see a count that the receive handler
            // is still raising.
            get { return (write_ptr - read_ptr); }
        }

        public SerialComm()
        {
            this.m_port = new SerialPort();
            this.m_port.StopBits = StopBits.One;
            this.m_port.DataBits = 8;
            // A Write that cannot finish within 2000 ms throws a TimeoutException from SendBytes
            // or SendByte.
            this.m_port.ReadTimeout = 2000;
            this.m_port.WriteTimeout = 2000;

            this.m_port.DataReceived += new SerialDataReceivedEventHandler(this.PortDataRecieved);
            this.read_buffer = new byte[1024];
            this.read_ptr = 0;//读取数据起点
            this.write_ptr = 0;//写数据起点
        }

        /// <summary>
        /// Takes whatever the driver holds and appends it at write_ptr. When it does not fit behind
        /// write_ptr, the unfetched bytes are first moved to the start of the buffer, and at most
        /// the free space is read; the rest stays in the driver.
        /// </summary>
        private void PortDataRecieved(Object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int bytesRecieve = m_port.BytesToRead;
                lock (this.read_buffer)
                {
                    // Example: write_ptr 1000, read_ptr 900, 50 bytes waiting. Because 1050 >
                    // 1024, the 100 unread bytes move to index 0, write_ptr becomes 100, and the
                    // 50 bytes land at 100..149. If 1000 bytes were waiting instead, only 924
                    // would be read this time.
                    if (this.write_ptr + bytesRecieve > this.read_buffer.Length)
                    {
                        System.Array.Copy(this.read_buffer, read_ptr, this.read_buffer, 0, this.ReadBufferCount);
                        // This is read before read_ptr is reset, so it still equals the old unread
                        // count.
                        this.write_ptr = this.ReadBufferCount;
                        this.read_ptr = 0;
                    }
                    bytesRecieve = m_port.Read(this.read_buffer, write_ptr, Math.Min(bytesRecieve, this.read_buffer.Length - write_ptr));
                    this.write_ptr += bytesRecieve;//直接从数据到达位置写入
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// GetPortNames reports the ports the system currently lists. The guard makes sure callers
        /// get an empty array rather than null.
        /// </summary>
        public static string[] GetAllPorts()
        {
            string[] ports = SerialPort.GetPortNames();
            if (ports == null)
                return new string[0];
            else
                return ports;
        }

        /// <summary>
        /// Returns 0 when the port is open afterwards, including when it was already open. Returns
        /// -1 on failure, after showing a message box if Open threw.
        /// </summary>
        public int Open()
        {
            if (!this.m_port.IsOpen)
            {
                try
                {
                    this.m_port.Open();
                    // Discarding both driver queues right after opening keeps bytes left from
                    // before the open out of the first fetch.
                    this.m_port.DiscardInBuffer();
                    this.m_port.DiscardOutBuffer();

                    if (this.m_port.IsOpen == false)
                    {
                        if (this.read_thread != null)
                        {
                            this.read_thread.Abort();
                            this.read_thread = null;
                        }
                        return -1;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("尝试操作串口失败！");
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Always returns 0. The bytes in read_buffer and its pointers are left as they are, so
        /// they can still be fetched after a later Open.
        /// </summary>
        public int Close()
        {
            if (this.m_port.IsOpen)
            {
                try
                {
                    this.m_port.Close();
                }
                catch
                {
                    // If Close throws, the port is disposed so that its handle is still released.
                    m_port.Dispose();
                }
                if (this.read_thread != null)
                {
                    this.read_thread.Abort();
                    this.read_thread = null;
                }
            }
            return 0;
        }

        public bool IsOpen()
        {
            return (this.m_port != null) && this.m_port.IsOpen;
        }

        private byte[] one_byte_buff = new byte[1];
        /// <summary>
        /// Waits by spinning in a loop, not by sleeping. timeout is in milliseconds, and on failure
        /// data is 0 and false is returned.
        /// </summary>
        public bool FetchOneByte(out byte data, int timeout)
        {
            DateTime wait_start_time;
            try
            {
                wait_start_time = DateTime.Now;
                while (true)
                {
                    if (this.ReadBufferCount >= 1)
                    {//已经读到一字节了，将数据传出
                        lock (read_buffer)
                        {
                            data = this.read_buffer[read_ptr++];
                            // Putting both pointers back to 0 whenever the buffer empties keeps
                            // the full 1024 bytes free for the next arrival without copying.
                            if (this.read_ptr == this.write_ptr)//如果缓存是空的，那么将环形指针指向0的位置
                            {
                                this.read_ptr = 0;
                                this.write_ptr = 0;
                            }
                            return true;
                        }
                    }
                    else
                    {//还没读到一字节，不断读取一会
                        TimeSpan wait_time = DateTime.Now - wait_start_time;
                        if (wait_time.TotalMilliseconds > timeout)
                        {//超时就停止读取并返回失败
                            lock (read_buffer)
                            {
                                // Monitor locks are re-entrant, so ClearRecievedData can take the
                                // read_buffer lock again here. Any partial data already received
                                // is lost.
                                this.ClearRecievedData();
                                data = 0;
                                return false;
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                data = 0;
                return false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                data = 0;
                return false;
            }
        }

        /// <summary>
        /// Succeeds only when at least count bytes are waiting, and takes exactly count of them. A
        /// count above 1024 can never be met, so such a call ends by timeout with data set to null.
        /// </summary>
        public bool FetchBytes(int count, out byte[] data, int timeout)
        {
            DateTime wait_start_time;
            try
            {
                wait_start_time = DateTime.Now;
                while (true)
                {
                    if (this.ReadBufferCount >= count)
                    {//已经读到一个整数据包了，将数据传出
                        lock (read_buffer)
                        {
                            data = new byte[count];
                            // The bytes are copied into a new array, so later writes into
                            // read_buffer do not change what the caller got.
                            System.Array.Copy(this.read_buffer, read_ptr, data, 0, count);
                            this.read_ptr += count;
                            if (this.read_ptr == this.write_ptr)//如果缓存是空的，那么将环形指针指向0的位置
                            {
                                this.read_ptr = 0;
                                this.write_ptr = 0;
                            }
                            return true;
                        }
                    }
                    else
                    {//还没读到足够的数据，不断读取一会
                        TimeSpan wait_time = DateTime.Now - wait_start_time;
                        if (wait_time.TotalMilliseconds > timeout)
                        {//超时就停止读取并返回失败
                            lock (read_buffer)
                            {
                                this.ClearRecievedData();
                                data = null;
                                return false;
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                data = null;
                return false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                data = null;
                return false;
            }
        }

        public bool SendBytes(byte[] data)
        {
            if (!m_port.IsOpen) return false;
            // Drops any bytes still queued for sending from an earlier call before this write is
            // queued.
            this.m_port.DiscardOutBuffer();
            this.m_port.Write(data, 0, data.Length);
            return true;
        }

        public bool SendByte(byte data)
        {
            if (!m_port.IsOpen) return false;
            this.m_port.DiscardOutBuffer();
            // The single-byte array is kept in a field so each call reuses it instead of
            // allocating.
            this.one_byte_buff[0] = data;
            this.m_port.Write(one_byte_buff, 0, 1);
            return true;
        }

        /// <summary>
        /// Resets the local buffer and empties the driver's input queue together under the lock, so
        /// a DataReceived event cannot add bytes between the two steps.
        /// </summary>
        public void ClearRecievedData()
        {
            lock (this.read_buffer)
            {
                this.read_ptr = 0;//读取数据起点
                this.write_ptr = 0;//写数据起点
                this.m_port.DiscardInBuffer();
            }
        }

        /// <summary>
        /// A polling alternative to PortDataRecieved: it reads whatever the driver reports straight
        /// to write_ptr, with no compaction. Any exception, including an abort, ends the loop with
        /// a message box.
        /// </summary>
        private void ReadPortThread()
        {
            try
            {
                while (true)
                {
                    int bytesRecieve = m_port.BytesToRead;
                    if (bytesRecieve > 0)
                    {
                        lock (this.read_buffer)
                        {
                            bytesRecieve = m_port.Read(this.read_buffer, write_ptr, bytesRecieve);
                            this.write_ptr += bytesRecieve;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}

/*
 * Runs SerialComm against a Linux pseudo-terminal. The constructor opens the master side, points
 * SerialComm at the matching slave device and opens it, and each test writes bytes into the master
 * so SerialComm receives them as if from a serial line. One test checks ordered fetching and the
 * timeout; the other checks that reception continues when unfetched bytes sit at the buffer's end.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using TKControlLibrary.TKDebugManage;
using Xunit;

namespace TKControlLibrary.Tests
{
    /// <summary>
    /// SerialComm on the slave side of a pseudo-terminal (Linux); the test writes the chip's bytes
    /// into the master side.
    /// </summary>
    public class SerialCommTests : IDisposable
    {
        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern nint write(int fd, byte[] data, nint count);
        [DllImport("libc")] private static extern int close(int fd);

        private readonly int master;
        private readonly SerialComm comm = new SerialComm();

        public SerialCommTests()
        {
            master = posix_openpt(0x2 | 0x100); // O_RDWR | O_NOCTTY
            // grantpt and unlockpt must succeed before the slave device can be opened; ptsname
            // then yields its path.
            Assert.True(master >= 0 && grantpt(master) == 0 && unlockpt(master) == 0);
            comm.PortName = Marshal.PtrToStringAnsi(ptsname(master));
            comm.BaudRate = 9600;
            Assert.Equal(0, comm.Open());
        }

        public void Dispose()
        {
            comm.Close();
            close(master);
        }

        private void Send(byte[] data)
        {
            // A failed write returns -1 and a partial write returns a smaller count; either fails
            // the test here.
            Assert.Equal(data.Length, (int)write(master, data, data.Length));
        }

        private static byte[] Bytes(int start, int count)
        {
            // The cast keeps only the low eight bits, so for example 1000 becomes 232.
            return Enumerable.Range(start, count).Select(i => (byte)i).ToArray();
        }

        [Fact]
        public void FetchesReceivedBytesInOrderAndTimesOutWhenNoneCome()
        {
            Send(new byte[] { 0x52, 0x56, 0x01, 0x04, 0xAD });

            byte head;
            byte[] rest;
            Assert.True(comm.FetchOneByte(out head, 1000));
            Assert.Equal(0x52, head);
            Assert.True(comm.FetchBytes(4, out rest, 1000));
            Assert.Equal(new byte[] { 0x56, 0x01, 0x04, 0xAD }, rest);
            // No further bytes were written, so after 200 ms FetchBytes returns false and sets
            // rest to null.
            Assert.False(comm.FetchBytes(1, out rest, 200));
            Assert.Null(rest);
        }

        [Fact]
        public void KeepsReceivingWhenUnfetchedBytesReachTheBufferEnd()
        {
            byte[] data;
            Send(Bytes(0, 1000));
            Assert.True(comm.FetchBytes(990, out data, 2000));

            // 10 bytes are still unfetched at offsets 990..999; the next 100 do not fit behind them.
            Send(Bytes(1000, 100));
            Assert.True(comm.FetchBytes(110, out data, 2000));
            // The 10 leftover bytes must come first, followed by the 100 new ones.
            Assert.Equal(Bytes(990, 110), data);
        }
    }
}

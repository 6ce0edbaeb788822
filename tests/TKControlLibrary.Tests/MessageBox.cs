using System;

namespace System.Windows
{
    /// <summary>
    /// Test helper: SerialComm reports failures through WPF's MessageBox, which plain .NET lacks.
    /// Here the message becomes an exception, so the test that caused it fails with that text.
    /// </summary>
    public static class MessageBox
    {
        public static void Show(string text)
        {
            throw new InvalidOperationException(text);
        }
    }
}

/*
 * Gives WPF windows native Win32 style tweaks through user32 calls, and provides file helpers.
 * RemoveIcon and RemoveCloseButton change a window's style bits through its HWND. CopyDirectory
 * copies a folder tree recursively and records in the shared dirInc field where a folder named
 * "Inc" was copied. FindIncDirectory also searches a tree for "Inc". LogWrite and LogRead keep one
 * line in chipInfo.txt next to the executable path stored in TKStart.exe_path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using TKChipClassLibrary;

namespace TKControlLibrary.TKDebugManage
{
    /// <summary>
    /// WPF窗口使用帮助
    /// </summary>
    public static class WindowHelper
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("user32.dll")]
        private static extern int SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr iParam);

        /// <summary>
        /// The standard Win32 indexes and flags for GetWindowLong, SetWindowLong and SetWindowPos.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x00080000;
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_DLGMODALFRAME = 0x0001;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;
        private const uint WM_SETICON = 0x0080;

        /// <summary>
        /// 移除WPF窗口的ICON图标
        /// </summary>
        /// <param name="window"></param>
        public static void RemoveIcon(Window window)
        {
            // The handle is zero until the window's native handle exists, so call this once the
            // window has been created.
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            int extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_DLGMODALFRAME);
            // Style changes take effect only when the frame is recalculated. SWP_FRAMECHANGED
            // forces that, and the other three flags keep position, size and z-order.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOZORDER | SWP_NOSIZE | SWP_NOMOVE | SWP_FRAMECHANGED);
        }

        /// <summary>
        /// 只移除窗口的关闭按钮
        /// </summary>
        /// <param name="window"></param>
        public static void RemoveCloseButton(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            int style = GetWindowLong(hwnd, GWL_STYLE);
            // Clearing WS_SYSMENU takes the window-menu box, including the close button, off the
            // caption. Unlike RemoveIcon, this does not force a frame update.
            SetWindowLong(hwnd, GWL_STYLE, style & (~WS_SYSMENU));
        }

        /// <summary>
        /// 进行文件迁移
        /// </summary>
        /// <param name="srcdir"></param>
        /// <param name="desdir"></param>
        public static void CopyDirectory(string srcdir, string desdir, bool isone)
        {
            // Paths are split on backslashes only. Example: srcdir "C:\a\src" gives folderName
            // "src".
            string folderName = srcdir.Substring(srcdir.LastIndexOf("\\") + 1);

            string desfolderdir;

            // Example: desdir "D:\out" gives "D:\out" when isone is true, and "D:\out\src" when it
            // is false.
            if (isone)
            {
                desfolderdir = desdir;
            }
            else
            {
                desfolderdir = desdir + "\\" + folderName;
            }

            // A trailing backslash overrides isone: "D:\out\" always gives "D:\out\src".
            if (desdir.LastIndexOf("\\") == (desdir.Length - 1))
            {
                desfolderdir = desdir + folderName;
            }

            string[] filenames = Directory.GetFileSystemEntries(srcdir);

            foreach (string file in filenames)
            {
                if (Directory.Exists(file))
                {
                    // The subfolder's target is under desfolderdir. The recursive call with isone
                    // false then rebuilds that same path from desfolderdir and the subfolder name.
                    string currentdir = desfolderdir + "\\" + file.Substring(file.LastIndexOf("\\") + 1);

                    if (file.Substring(file.LastIndexOf("\\") + 1) == "Inc")
                    {
                        // Records the destination path of each copied "Inc" folder. The last one
                        // met in the walk wins.
                        dirInc = currentdir;
                    }
                    
                    if (!Directory.Exists(currentdir))
                    {
                        Directory.CreateDirectory(currentdir);
                    }

                    CopyDirectory(file, desfolderdir, false);
                }
                else
                {
                    string srcfileName = file.Substring(file.LastIndexOf("\\") + 1);

                    srcfileName = desfolderdir + "\\" + srcfileName;

                    // An existing target file is deleted first, because File.Copy without
                    // overwrite throws when the target exists.
                    if (System.IO.File.Exists(srcfileName))
                    {
                        System.IO.File.Delete(srcfileName);
                    }

                    if (!System.IO.Directory.Exists(desfolderdir))
                    {
                        System.IO.Directory.CreateDirectory(desfolderdir);
                    }

                    System.IO.File.Copy(file, srcfileName);
                }
            }
        }

        /// <summary>
        /// Shared by CopyDirectory and FindIncDirectory and never reset by either, so a search that
        /// finds nothing returns whatever an earlier call left here.
        /// </summary>
        public static string dirInc="";

        /// <summary>
        /// 查找文件
        /// </summary>
        /// <param name="srcdir"></param>
        /// <returns></returns>
        public static string FindIncDirectory(string srcdir)
        {
            string[] filenames = Directory.GetFileSystemEntries(srcdir);

            foreach (string file in filenames)
            {
                // Any entry named "Inc", file or folder, matches. A match directly in srcdir
                // returns at once.
                if (file.Substring(file.LastIndexOf("\\") + 1) == "Inc")
                {
                    dirInc = file;
                    return dirInc;
                }

                if (Directory.Exists(file))
                {
                    // A nested search that finds nothing returns the unchanged dirInc. Later
                    // sibling folders can replace a nested match, because the loop keeps going.
                    dirInc = FindIncDirectory(file);
                }
            }
            return dirInc;
        }

        /// <summary>
        /// 写log文本
        /// </summary>
        /// <param name="log"></param>
        public static void LogWrite(string log)
        {
            string path = TKStart.exe_path + "\\chipInfo.txt";

            FileInfo file = new FileInfo(path);
            // Create truncates the file to empty, so after this method the file holds only this
            // one line.
            file.Create().Close();

            StreamWriter sw = File.AppendText(path);

            sw.WriteLine(log);
            sw.Flush();
            sw.Close();

        }

        /// <summary>
        /// 读log文本
        /// </summary>
        /// <returns></returns>
        public static string LogRead()
        {
            string path = TKStart.exe_path + "\\chipInfo.txt";

            // LogWrite keeps a single line, so the first line is the whole log. An empty file
            // gives an empty array, and indexing it throws IndexOutOfRangeException. A missing
            // file makes ReadAllLines throw.
            string[] lines = File.ReadAllLines(path);

            return lines[0];
        }
    }
}

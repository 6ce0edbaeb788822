/*
 * Starts an external burner program and drives it through a text dialogue on a background thread.
 * It finds the program from a path in the current user's registry and runs it with no window and
 * with its standard input and output redirected. Call SetParas before Download, because Process
 * reads the static chip fields and the callback. Process answers each prompt according to a step
 * counter, moves the step forward on known replies, and reports progress and outcomes through the
 * callback. It sends "-q" to the program on errors and on completion, and every line read or
 * written is appended to log.txt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TKControlLibrary.TKDebugManage
{
public class Burner
{
    /// <summary>
    /// Receives a task text and a progress value: -1 for end results (errors or success), 0 and 100
    /// for a stage starting or finishing, and parsed numbers while the hex file downloads.
    /// </summary>
    public delegate void StatusCallback(String task, int progress);
 
    /// <summary>
    /// Download sets this and the writer below, and the background thread running Process uses
    /// them.
    /// </summary>
    static StreamReader reader;
    static StreamWriter writer;
    public static StatusCallback callback;
    public static String device_name;//芯片型号
    public static String chip_name;
    public static String configword;//配置字
    public static String hex_path ;//固件路径
 
         //获取烧录器软件路径
    public static String GetBurnerPath()
    {
        // The burner is found under HKCU\software\IXBEREX\ESBurner. Any missing level gives null
        // and Download returns false.
        RegistryKey main_key = Registry.CurrentUser.OpenSubKey("software")?.OpenSubKey("IXBEREX")?.OpenSubKey("ESBurner");

        if (main_key == null)
            return null;

        String path = (String)main_key.GetValue("InstallPath");

        // An InstallPath that names a folder rather than an executable gets Burner.exe appended,
        // so both forms of the registry value work.
        if (!path.Contains(".exe"))
            path = Path.Combine(path, "Burner.exe");

        return path;
    }
    //设置芯片信息
    public static void SetParas(String device, String chip, String config, String hex, StatusCallback cal)
    {
        device_name = device;
        chip_name = chip;
        configword = config;
        hex_path = hex;
        callback = cal;
    }
            
    //烧录器下载
    public static bool Download()
    {  
        String path = GetBurnerPath();
        if (path == null)
            return false;
       
        Process proc = new Process();
        proc.StartInfo.FileName = path;
        proc.StartInfo.Arguments = "-";
        proc.StartInfo.UseShellExecute = false;
        proc.StartInfo.CreateNoWindow = true;
        // Both streams must be redirected because Process talks to the program only through the
        // reader and writer taken from them.
        proc.StartInfo.RedirectStandardOutput = true;
        proc.StartInfo.RedirectStandardInput = true;
        proc.Start();

        reader = proc.StandardOutput;
        writer = proc.StandardInput;

        // Download returns true as soon as the thread starts, not when programming succeeds; the
        // real outcome arrives later through the callback.
        System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(Process));
        t.Start();
        return true;
    }

    public static void Process()
    {
        LogWrite("---------------log---------------");
        try
        {
            // Step counter: -1 waits for device selection, 0 for chip selection, 1 for config and
            // programming, 2 means the config is done, 3 means the hex download is running and 4
            // means it has finished.
            int status = -1;

            // The inner loop ends only when the burner closes its output, and then so does this one.
            while (!reader.EndOfStream)
            {
                String str = reader.ReadLine();
                while (str != null)
                {
                    LogWrite("读：" + str);
                    // A prompt line gets the command for the current step, so the replies that
                    // change status decide what the next prompt is answered with.
                    if (str.StartsWith("请输入"))
                    {
                        switch (status)
                        {
                            case -1://选择设备
                                writer.WriteLine("-d");
                                LogWrite("写：-d");
                                break;
                            case 0://选择芯片
                                writer.WriteLine(string.Format("-s;{0};{1}", device_name, chip_name));
                                LogWrite(string.Format("写：-s;{0};{1}", device_name, chip_name));
                                break;
                            case 1://下载配置字、编程
                                writer.WriteLine(string.Format("-c;{0};{1};{2}", chip_name, configword, hex_path));
                                LogWrite(string.Format("写：-c;{0};{1};{2}", chip_name, configword, hex_path));
                                break;
                        }
                    }
                    else if (str.Contains("设备"))
                    {
                        // On this reply the program is told to quit but the method does not
                        // return; reading continues until the program closes its output.
                        if (str == "无有效设备")
                        {
                            callback("设备错误", -1);
                            writer.WriteLine("-q");
                            LogWrite("写：-q");
                        }
                        else
                        {
                            // Drops the first five characters of the reply and splits the rest on
                            // ';'. The loop then looks for device_name followed by 0, 1 or 2. For
                            // example, "X" with "X1" in the list gives w = 1 and device_name
                            // becomes "X1". Because the field is changed in place, a later run
                            // needs SetParas again.
                            List<String> ls = new List<String>(str.Substring(5).Split(';'));
                            int w;
                            for (w = 0; w < 3; w++)
                            {
                                if (ls.Contains(device_name + w.ToString()))
                                    break;
                            }
                            if (w < 3)
                            {
                                device_name += w.ToString();
                                status = 0;
                            }
                            else
                            {
                                callback("设备错误", -1);
                                writer.WriteLine("-q");
                                LogWrite("写：-q");
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (str == "不支持指定芯片")
                        {
                            callback("不支持指定芯片", -1);
                            writer.WriteLine("-q");
                            LogWrite("写：-q");
                            return;
                        }
                        else if (str.Contains("时序更新成功"))
                            status = 1;
                        else if (str == "下载配置字完成")
                        {
                            status = 2;
                            callback("下载配置字完成", 100);
                        }
                        else if (str == "下载Hex")
                        {
                            status = 3;
                            callback("下载Hex开始", 0);
                        }
                        else if (str == "下载Hex完成")
                        {
                            status = 4;
                            callback("下载Hex完成", 100);
                        }
                        else if (str == "启动编程")
                        {
                            callback("启动编程", 0);
                        }
                        else if (str == "编程完成")
                        {
                            callback("编程成功", -1);
                            writer.WriteLine("-q");
                            LogWrite("写：-q");
                            return;
                        }
                        else if (str.Contains("失败"))
                        {
                            callback(str, -1);
                            writer.WriteLine("-q");
                            LogWrite("写：-q");
                            return;
                        }
                    }

                    // This check runs after the branch chain, so any line that parses as a whole
                    // number while status is 3 is reported as a progress value.
                    if (status == 3)
                    {
                        int progress;
                        if (Int32.TryParse(str, out progress))
                            callback("下载Hex", progress);
                    }
                    str = reader.ReadLine();
                }
            }
        }
        catch (Exception e)
        {
            // Any failure while reading or writing is shown as a stack trace in a message box,
            // raised from the background thread.
            MessageBox.Show(e.StackTrace);
        }            
    }
    /// <summary>
    /// Creates the log file in TKStart.exe_path if it is missing, then opens it, appends one line
    /// stamped with the current time and closes it on every call.
    /// </summary>
    public static void LogWrite(String log)
    {
        string path = TKStart.exe_path + "\\log.txt";
        if (!File.Exists(path))
        {
            FileInfo fi = new FileInfo(path);
            fi.Create().Close();
        }
        using (StreamWriter sw = File.AppendText(path))
        {
            sw.WriteLine(System.DateTime.Now.ToString()+":"+log);
            sw.Flush();
            sw.Close();
        }
    }
}
}

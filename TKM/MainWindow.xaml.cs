/*
 * Hosts the main window. At startup it loads the chip catalogue from an XML file under the
 * executable's folder into TKStart.chipList, restores or picks the current chip and item, and
 * opens the debug view. Three buttons swap the content of Canvas_main among the debug,
 * configuration and interactive views. Each view is created once and reused, and no switch happens
 * while DebugStartControl reports an open serial port. Chip changes from the constructor, the
 * config view and the chip dialog all go through UpdataChip, which refreshes the active view and
 * saves the choice. Messages from the interactive view are queued onto the UI thread and appended,
 * numbered, to txt_msg.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using TKChipClassLibrary;
using TKControlLibrary.TKConfigControl;
using TKControlLibrary.TKDebugControl;
using TKControlLibrary.TKDebugManage;
using TKControlLibrary.TKInteractiveControl;

namespace TKM
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Folder of the running executable. It is the base for the chip XML, chipInfo.txt, the
        /// release notes and the user manual paths.
        /// </summary>
        private string exe_path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        private TKInteractiveConfig tKInteractiveConfig = new TKInteractiveConfig();
        private UpdateOutputMessage delegate_output_message;
        private ConfigMainControl config_main;
        private InteractiveMainControl interactive_main;
        /// <summary>
        /// Running number put in front of each output line, so the first message appears as
        /// "1:text", the next as "2:text".
        /// </summary>
        private int count = 1;

        #region 构造函数

        public MainWindow()
        {
            // Registers the code-page encodings so that non-Unicode code pages can be obtained
            // through Encoding elsewhere in the program. It runs before any other start-up work.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            InitializeComponent();

            #region 获取芯片参数和芯片切换
            // exe_path must be stored in TKStart before the chip list is read and before the
            // chipInfo.txt check below, which builds its path from it.
            TKStart.exe_path = exe_path;
            TKStart.chipList = GetChipList(exe_path);
            // chipInfo.txt holds the last choice as ChipName#ChipItemName, as UpdataChip writes
            // it. If no listed chip and item match it, the default below is used.
            if (File.Exists(TKStart.exe_path + "\\chipInfo.txt"))  //读取到芯片信息
            {
                string chipinfo = WindowHelper.LogRead();
                // The text before the first '#' is the chip name and the text after it is the item
                // name, so "A#B" gives chipName "A" and chipItemName "B".
                string chipName = chipinfo.Split('#')[0];
                string chipItemName = chipinfo.Split('#')[1];

                foreach (TKChip chip in TKStart.chipList)
                {
                    if (chip.ChipName == chipName)
                    {
                        TKStart.tKChip = chip;
                        foreach (TKChipItem item in chip.TKChipItems)
                        {
                            if (item.ChipItemName == chipItemName)
                            {
                                TKStart.tKChipItem = item;
                                break;
                            }
                        }
                        // The search stops at the first chip whose name matches, whether or not
                        // one of its items matched. In that case tKChipItem keeps its earlier
                        // value, and the null check below handles it.
                        break;
                    }
                }

            }
            if (TKStart.tKChipItem == null)
            {
                // With no saved choice, or one that matches no item, the first chip that has at
                // least one item is used, together with its first item.
                foreach (TKChip chip in TKStart.chipList)
                {
                    if (chip.TKChipItems.Count != 0)
                    {
                        TKStart.tKChipItem = chip.TKChipItems[0];
                        TKStart.tKChip = chip;
                        break;
                    }

                }
            }
            #endregion
            // The window title is "TKM_V" followed by the version text.
            Title = "TKM_V" + TKStart.Version;


            // startup must be Debug before UpdataChip runs at the end of the constructor, because
            // UpdataChip picks the view to refresh from this value.
            TKStart.startup = TKStart.SelectForm.Debug; //打开起始界面为debug 用户点击相应按钮会变化
            // The debug view is built here, so btn_debug_Click later finds debug_main non-null and
            // reuses it.
            debug_main = new DebugMainControl();
            debug_main.setstartmsg += Debug_main_setstartmsg;
            Canvas_main.Children.Add(debug_main);
            btn_debug.Background = Brushes.LightSkyBlue;
            // Bow_interactive_Msg passes this delegate to Dispatcher.BeginInvoke, so it has to
            // exist before any interactive message arrives.
            delegate_output_message = new UpdateOutputMessage(OutputMessage);

            // Applies the chosen item. With startup set to Debug this re-enters btn_debug_Click,
            // skips its port check and adds the debug view again after clearing the canvas. It
            // also writes the choice back for the next start.
            UpdataChip(TKStart.tKChipItem);
        }

        #endregion
        /// <summary>
        /// Selects the second entry of ApplicationChoice, index 1, so the current chip needs at
        /// least two application entries. It then clears and rebuilds the chip's name-to-setting
        /// items.
        /// </summary>
        private void InitMainForm()
        {
            TKStart.tKChip.IsPureButtonApplication = false;
            TKStart.tKChip.SelectedTKApplication = TKStart.tKChip.ApplicationChoice[1];
            TKStart.tKChip.ClearNameToTKSetting();
            TKStart.tKChip.CreateNameToTkSettingItem();
        }

        /// <summary>
        /// Reads Configure\TKMChipXML\TK_Chip.xml under exe_path and builds one TKChip per Chip
        /// element, in document order. Any exception from opening or parsing propagates to the
        /// caller, here the constructor. The finally block still closes the reader.
        /// </summary>
        private List<TKChip> GetChipList(string exe_path)
        {
            List<TKChip> list = new List<TKChip>();

            XmlDocument xmlDocument = new XmlDocument();
            XmlReaderSettings setting = new XmlReaderSettings();
            // The fields of a Chip are read by child position below. Skipping comments keeps an
            // XML comment from shifting those positions.
            setting.IgnoreComments = true;
            XmlReader xmlReader = null;
            try
            {
                xmlReader = XmlReader.Create(Path.Combine(exe_path, @"Configure\TKMChipXML\TK_Chip.xml"), setting);

                xmlDocument.Load(xmlReader);
                // GetElementsByTagName searches the whole document, so Chip elements at any depth
                // are included.
                XmlNodeList chipNodes = xmlDocument.GetElementsByTagName("Chip");
                foreach (XmlNode chipNode in chipNodes)
                {
                    TKChip chip = new TKChip();
                    XmlElement chipElement = chipNode as XmlElement;
                    XmlNodeList xmlNodeList = chipElement.ChildNodes;
                    // Children 0 to 8 of a Chip are taken by position: name, application choices,
                    // channel number, remark, MCU type, IO ports, tri-state ports, library name
                    // and maximum IO port number. Reordering them in the XML changes what each
                    // field receives.
                    chip.ChipName = xmlNodeList[0].InnerText;

                    XmlElement xmlElementApplicationChoice = xmlNodeList[1] as XmlElement;
                    chip.ApplicationChoice = getApplicationChoice(xmlElementApplicationChoice);

                    // If the text is not an integer, TryParse fails and channelNum is 0, so the
                    // chip gets 0 channels without an error.
                    int.TryParse(xmlNodeList[2].InnerText, out int channelNum);
                    chip.TKChannelNumber = channelNum;

                    chip.ChipRemark = xmlNodeList[3].InnerText;
                    chip.MCUType = xmlNodeList[4].InnerText;
                    // A comma list such as "P0,P1" becomes {"P0","P1"}. Empty text yields a
                    // one-element array holding an empty string.
                    chip.PortsIO = xmlNodeList[5].InnerText.Split(',');
                    chip.PortsTriseIO = xmlNodeList[6].InnerText.Split(',');
                    chip.TKMlibName = xmlNodeList[7].InnerText;
                    int.TryParse(xmlNodeList[8].InnerText, out int 最大IO线数);
                    chip.MaxIOPortNumber = 最大IO线数;

                    #region 包含子系列
                    // Only the first ChipItems element found under the chip is used. A chip
                    // without one never has TKChipItems assigned here.
                    XmlNodeList xmlNodeChipItems = chipElement.GetElementsByTagName("ChipItems");
                    if (xmlNodeChipItems.Count > 0)
                    {
                        List<TKChipItem> tKChipItems = new List<TKChipItem>();
                        foreach (XmlNode itemNode in xmlNodeChipItems[0].ChildNodes)
                        {
                            if (itemNode.Name == "ChipItem")
                            {
                                TKChipItem item = new TKChipItem();
                                // Parent links the item back to its chip. UpdataChip relies on
                                // this to set TKStart.tKChip from an item.
                                item.Parent = chip;

                                // Unlike the chip fields, item fields are matched by element name,
                                // so their order does not matter and unknown elements are ignored.
                                foreach (XmlNode childNode in itemNode.ChildNodes)
                                {
                                    if (childNode.Name == "ChipItemName") { item.ChipItemName = childNode.InnerText; }
                                    else if (childNode.Name == "ChipItemRemark") { item.ChipItemRemark = childNode.InnerText; }
                                    else if (childNode.Name == "ChipShape") { item.ChipShape = childNode.InnerText; }
                                    else if (childNode.Name == "PinNum")
                                    {

                                        int.TryParse(childNode.InnerText, out int pinnum);
                                        item.PinNum = pinnum;

                                    }
                                    else if (childNode.Name == "TKLocation")
                                    {
                                        string tklocat = childNode.InnerText;
                                        // The TKLocation text is handed to the item's own
                                        // GetTkAndLoc, which fills item.dicLocation from it.
                                        item.GetTkAndLoc(tklocat, item.dicLocation);

                                    }
                                }
                                tKChipItems.Add(item);
                            }
                        }
                        chip.TKChipItems = tKChipItems;
                    }
                    #endregion

                    // The chip is added to the list before its InteractiveConfig is read. Because
                    // the list holds the same object, the values set below still reach it.
                    list.Add(chip);
                    XmlNodeList interactiveConfig = chipElement.GetElementsByTagName("InteractiveConfig");
                    if (interactiveConfig.Count > 0)
                    {
                        // Burner entries are keyed by the pair (VTK, ChipInfo), and each value is
                        // the pair (ConfigData, hex path).
                        chip.InteractiveDatas = new Dictionary<Tuple<string, string>, Tuple<string, string>>();
                        foreach (XmlNode childNode in interactiveConfig[0].ChildNodes)
                        {
                            if (childNode.Name == "SupportDevices")
                            {
                                chip.SupportDevice = childNode.InnerText.Split(',');
                            }
                            else if (childNode.Name == "ChipList")
                            {
                                chip.ChipList = childNode.InnerText.Split(',');
                            }
                            else if (childNode.Name == "VTK")
                            {
                                chip.VTK = childNode.InnerText.Split(',');
                            }
                            else if (childNode.Name == "ICDSEL")
                            {
                                chip.ICDSEL = childNode.InnerText.Split(',');
                            }
                            else if (childNode.Name == "BurnerConfigItem")
                            {
                                // Sub-elements that are absent leave their part of the key or
                                // value as an empty string.
                                string tempVTK = "";
                                string chipInfo = "";
                                string configData = "";
                                string hexPath = "";
                                foreach (XmlNode subChildNode in childNode.ChildNodes)
                                {
                                    if (subChildNode.Name == "VTK")
                                    {
                                        tempVTK = subChildNode.InnerText;
                                    }
                                    else if (subChildNode.Name == "ICDSEL")
                                    {
                                    }
                                    else if (subChildNode.Name == "ChipInfo")
                                    {
                                        chipInfo = subChildNode.InnerText;
                                    }
                                    else if (subChildNode.Name == "ConfigData")
                                    {
                                        configData = subChildNode.InnerText;
                                    }
                                    else if (subChildNode.Name == "hex")
                                    {
                                        hexPath = subChildNode.InnerText;
                                    }
                                }
                                Tuple<string, string> key = new Tuple<string, string>(tempVTK, chipInfo);
                                // When two BurnerConfigItem elements share the same VTK and
                                // ChipInfo, the first one read is kept and later ones are dropped.
                                if (!chip.InteractiveDatas.ContainsKey(key))
                                {
                                    chip.InteractiveDatas.Add(key, new Tuple<string, string>(configData, hexPath));
                                }
                            }
                        }
                    }
                }

            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }

            return list;
        }

        /// <summary>
        /// Builds one TKApplication per child of the ApplicationChoice element, in document order.
        /// </summary>
        private List<TKApplication> getApplicationChoice(XmlElement xmlElementApplicationChoice)
        {
            XmlNodeList xmlNodeListApplication = xmlElementApplicationChoice.ChildNodes;
            List<TKApplication> ApplicationChoice = new List<TKApplication>();
            foreach (XmlNode application in xmlNodeListApplication)
            {
                TKApplication tKApplication = new TKApplication();
                XmlElement xmlElementApplication = application as XmlElement;
                // A missing or non-boolean attribute makes TryParse fail, so the flag becomes
                // false. bool.TryParse accepts "true" or "True".
                bool.TryParse(xmlElementApplication.GetAttribute("default"), out bool isSelected);
                tKApplication.IsSelected = isSelected;
                bool.TryParse(xmlElementApplication.GetAttribute("setClassicMode"), out bool isSetClassicMode);
                tKApplication.IsSetClassicMode = isSetClassicMode;
                bool.TryParse(xmlElementApplication.GetAttribute("isVisuable"), out bool isVisuable);
                tKApplication.IsVisuable = isVisuable;

                XmlNodeList xmlNodeListApplicationChild = application.ChildNodes;
                // Children 0 to 3 of an application are read by position: name, mode directory,
                // header file name and the TKSettings element.
                tKApplication.ApplicationName = xmlNodeListApplicationChild[0].InnerText;
                tKApplication.ApplicationModeDirectory = xmlNodeListApplicationChild[1].InnerText;
                tKApplication.ApplicationHeaderFileName = xmlNodeListApplicationChild[2].InnerText;
                XmlElement xmlElementTKSettings = xmlNodeListApplicationChild[3] as XmlElement;
                tKApplication.TKSettings = GetTKsettings(xmlElementTKSettings);
                ApplicationChoice.Add(tKApplication);
            }
            return ApplicationChoice;
        }
        /// <summary>
        /// Each child node of the TKSettings element becomes one setting through TKSettingFactory,
        /// and the order is kept.
        /// </summary>
        private List<TKSetting> GetTKsettings(XmlElement xmlElementTKSettings)
        {
            List<TKSetting> tKSettings = new List<TKSetting>();
            foreach (XmlNode settingNode in xmlElementTKSettings.ChildNodes)
            {
                TKSetting tKSetting = TKSettingFactory.CreatTKSetting(settingNode);
                tKSettings.Add(tKSetting);
            }
            return tKSettings;
        }

        private DebugMainControl debug_main;
        private void btn_debug_Click(object sender, RoutedEventArgs e)
        {
            // The port check applies only when leaving another view. Clicking the already active
            // view, as UpdataChip does, skips it. It runs before any UI change, so a refused
            // switch leaves the current view untouched.
            if (TKStart.startup == TKStart.SelectForm.Setting || TKStart.startup == TKStart.SelectForm.Interactive)
            {
                if (DebugStartControl.OpenCommIsOk)
                {
                    MessageBox.Show("请先关闭串口");
                    return;
                }
            }

            main_ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            SetChipSelectCollapsed();
            btn_debug.Background = Brushes.LightSkyBlue;
            btn_config.Background = null;
            btn_Interactive.Background = null;
            TKStart.startup = TKStart.SelectForm.Debug;
            // The canvas is cleared first so that the reused control is not already a child of the
            // canvas when it is added again.
            Canvas_main.Children.Clear();
            // In the shown flow the constructor already creates debug_main, so this branch applies
            // only if it is still null. If the new control reports no port, the status bar shows
            // the message and the canvas stays empty.
            if (debug_main == null)
            {
                debug_main = new DebugMainControl();
                debug_main.setstartmsg += Debug_main_setstartmsg;
                if (!debug_main.CommIsOk)
                {
                    setstart("未读取到串口");
                    return;
                }
            }
            Canvas_main.Children.Add(debug_main);
        }

        /// <summary>
        /// Shows text from the debug view in the status bar.
        /// </summary>
        private void Debug_main_setstartmsg(string str)
        {
            toolStripStatusLabel1.Text = str;
        }

        private void btn_config_Click(object sender, RoutedEventArgs e)
        {
            // 检测串口是否被占用
            if (TKStart.startup == TKStart.SelectForm.Debug || TKStart.startup == TKStart.SelectForm.Interactive)
            {
                if (DebugStartControl.OpenCommIsOk)
                {
                    MessageBox.Show("请先关闭串口");
                    return;
                }
            }

            main_ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            SetChipSelectShow();
            btn_debug.Background = null;
            btn_config.Background = Brushes.LightSkyBlue;
            btn_Interactive.Background = null;
            TKStart.startup = TKStart.SelectForm.Setting;
            Canvas_main.Children.Clear();
            // The config view is built on first use and kept. Its setChip handler is attached only
            // at creation, so repeat clicks do not add duplicate handlers.
            if (config_main == null)
            {
                config_main = new ConfigMainControl();
                config_main.setChip += Config_main_setChip;
            }
            Canvas_main.Children.Add(config_main);
            // The chip image and pins are refreshed on every display, so a chip change made while
            // another view was open is picked up here.
            config_main.InitChipImage();

            PinControl.InitPin();
        }

        /// <summary>
        /// Applies the first chip item, across all chips, whose ChipItemName equals str. If nothing
        /// matches, nothing changes.
        /// </summary>
        private void Config_main_setChip(string str)
        {
            // 设置主界面芯片类型选择
            foreach (TKChip chip in TKStart.chipList)
            {
                foreach (TKChipItem chipItem in chip.TKChipItems)
                {
                    if (chipItem.ChipItemName == str)
                    {
                        UpdataChip(chipItem);
                        return;
                    }
                }
            }
        }

        #region 文本输出功能

        private delegate void UpdateOutputMessage(string str);
        private void OutputMessage(string str)
        {
            // Appends "count:text" to txt_msg, then selects the new last entry and scrolls to it
            // so the newest message stays in view.
            txt_msg.Items.Add(count.ToString() + ":" + str);
            txt_msg.SelectedItem = txt_msg.Items[txt_msg.Items.Count - 1];  //设置选中项为count
            txt_msg.ScrollIntoView(txt_msg.Items[txt_msg.Items.Count - 1]); //滚动滚动条
            count++;
        }

        /// <summary>
        /// BeginInvoke queues the update on the window's dispatcher without waiting. This lets the
        /// interactive view post messages from any thread, while txt_msg is touched only on the UI
        /// thread.
        /// </summary>
        private void Bow_interactive_Msg(string str)
        {
            Dispatcher.BeginInvoke(delegate_output_message, new object[] { str });
        }
        #endregion

        #region 芯片图像选择
        private void btn_Interactive_Click(object sender, RoutedEventArgs e)
        {
            // 检测串口是否被占用
            if (TKStart.startup == TKStart.SelectForm.Debug || TKStart.startup == TKStart.SelectForm.Setting)
            {
                if (DebugStartControl.OpenCommIsOk)
                {
                    MessageBox.Show("请先关闭串口");
                    return;
                }
            }
            main_ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            SetChipSelectShow();
            btn_debug.Background = null;
            btn_config.Background = null;
            btn_Interactive.Background = Brushes.LightSkyBlue;
            TKStart.startup = TKStart.SelectForm.Interactive;
            Canvas_main.Children.Clear();
            // The interactive view is built once. Its status and output events are wired at
            // creation only, to setstart and Bow_interactive_Msg.
            if (interactive_main == null)
            {
                interactive_main = new InteractiveMainControl();
                interactive_main.setstatusmsg += setstart;
                interactive_main.setoutmsg += Bow_interactive_Msg;
            }
            Canvas_main.Children.Add(interactive_main);
            // The step-two image and the pins are re-initialised every time this view is shown.
            interactive_main.InitStepTwoImage();
            PinControl.SetPin();
        }

        /// <summary>
        /// Writes text to the status bar. It is used by the interactive view's status event and by
        /// the debug view setup when no port is found.
        /// </summary>
        public void setstart(string str)
        {
            toolStripStatusLabel1.Text = str;
        }
        #endregion
        #region 菜单栏
        private void about_menu_Click(object sender, RoutedEventArgs e)
        {
            var aboutWindow = new AboutWindow();
            // Setting Owner keeps the dialog in front of the main window, and ShowDialog blocks
            // until the dialog is closed.
            aboutWindow.Owner = this;
            aboutWindow.ShowDialog();
        }

        private void log_menu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string logpath = TKStart.exe_path + "\\ReleaseNotes.txt";
                // Opens ReleaseNotes.txt from the executable folder in Notepad. A failure to start
                // Notepad is caught and reported in a message box.
                ProcessStartInfo pInfo = new ProcessStartInfo("notepad.exe", logpath);
                Process.Start(pInfo);

            }
            catch (Exception ex)
            { MessageBox.Show("日志打开失败!"); }
        }

        private void user_menu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filePath = TKStart.exe_path + "\\UserManual.pdf";
                // The file is checked first, so a missing manual gives its own message instead of
                // a start failure.
                if (File.Exists(filePath))
                {
                    var process = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo(filePath);
                    process.StartInfo = startInfo;
                    // UseShellExecute makes the shell open the PDF with its associated program
                    // instead of trying to run it as an executable.
                    process.StartInfo.UseShellExecute = true;
                    process.Start();
                }
                else
                {
                    MessageBox.Show("用户手册不存在!");
                } 

            }
            catch (Exception ex)
            { MessageBox.Show("用户手册打开失败!"); }
        }

        /// <summary>
        /// Starts Notepad with no file, and shows a message box if it cannot start.
        /// </summary>
        private void txt_menu_Click(object sender, RoutedEventArgs e)
        {
            try
            { Process.Start("notepad.exe"); }
            catch (Exception ex)
            { MessageBox.Show("打开失败!"); }
        }

        /// <summary>
        /// Starts the Windows calculator, and reports a start failure in a message box.
        /// </summary>
        private void calculator_menu_Click(object sender, RoutedEventArgs e)
        {
            try
            { Process.Start("calc.exe"); }
            catch (Exception ex)
            { MessageBox.Show("打开失败!"); }
        }

        /// <summary>
        /// Starts Paint, and reports a start failure in a message box.
        /// </summary>
        private void draw_menu_Click(object sender, RoutedEventArgs e)
        {
            try
            { Process.Start("mspaint.exe"); }
            catch (Exception ex)
            { MessageBox.Show("打开失败!"); }
        }

        private void more_information_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string url = "http://www.vendor.example";//网址
                // The address is passed to explorer.exe, which opens it in the default browser.
                Process.Start("explorer.exe", url);
            }
            catch (Exception ex)
            { MessageBox.Show("跳转失败!"); }
        }
        #endregion

        #region 芯片选择窗口
        /// <summary>
        /// Opens the chip selection dialog modally. A chip picked there comes back through
        /// updateChipimage into UpdataChip.
        /// </summary>
        private void lb_chip_btn_Click(object sender, RoutedEventArgs e)
        {

            ChipSelectWindow chipSelectWindow = new ChipSelectWindow();
            chipSelectWindow.updateChipimage += ChipSelectWindow_updateChipimage;//芯片图像更新回调
            chipSelectWindow.Owner = this;
            chipSelectWindow.ShowDialog();
        }

        private void ChipSelectWindow_updateChipimage(TKChipItem chipitem)
        {
            UpdataChip(chipitem);
        }

        /// <summary>
        /// Makes chipitem and its parent chip current and updates the info text and slider flag. It
        /// then calls the click handler of the active view again to rebuild it, and saves the
        /// choice. chipitem must have Parent set, as GetChipList does.
        /// </summary>
        public void UpdataChip(TKChipItem chipitem)
        {
            TKStart.tKChipItem = chipitem;
            TKStart.tKChip = chipitem.Parent;
            TKChip chip = chipitem.Parent;
            tb_info.Text = "芯片名称: " + TKStart.tKChipItem.ChipItemName + "   ";
            // Only a null item remark falls back to the chip remark. An empty item remark still
            // prints the label with nothing after it.
            if (TKStart.tKChipItem.ChipItemRemark != null)
            {
                tb_info.Text += "说明：" + TKStart.tKChipItem.ChipItemRemark;
            }
            else
            {
                tb_info.Text += chip.ChipRemark;
            }
            // The application slider is hidden only when the chip has exactly one application
            // choice, and shown for zero or several.
            if (chip.ApplicationChoice.Count == 1)
            {
                TKStart.ShowSliderApplication = false;
            }
            else TKStart.ShowSliderApplication = true;

            // Each click handler sets startup to its own view, so only one of these three branches
            // runs. Because the view is already active, the handler's port check is skipped.
            if (TKStart.startup == TKStart.SelectForm.Setting)
            {
                btn_config_Click(null, null);
                // config_main is non-null here because btn_config_Click has just created or reused
                // it.
                config_main.InitApplication();
            }
            if (TKStart.startup == TKStart.SelectForm.Debug)
            {
                btn_debug_Click(null, null);
            }
            if (TKStart.startup == TKStart.SelectForm.Interactive)
            {
                btn_Interactive_Click(null, null);
                // After SetInit, the pins are set again so they match the newly initialised
                // interactive view.
                interactive_main.SetInit();
                PinControl.SetPin();
            }
            // Saves the choice as "ChipName#ChipItemName", the form the constructor splits on '#'
            // at the next start.
            WindowHelper.LogWrite(TKStart.tKChip.ChipName + "#" + TKStart.tKChipItem.ChipItemName);
        }
        public void SetChipSelectCollapsed()
        {
            lb_chip_btn.Visibility = Visibility.Collapsed;
            tb_info.Visibility = Visibility.Collapsed;
            // With the chip selector hidden, the canvas moves up to a top margin of 10.
            Canvas_main.Margin = new Thickness(10, 10, 15, 10);
        }
        public void SetChipSelectShow()
        {
            lb_chip_btn.Visibility = Visibility.Visible;
            tb_info.Visibility = Visibility.Visible;
            // A top margin of 45 leaves room above the canvas for the chip selector button and the
            // info text.
            Canvas_main.Margin = new Thickness(10, 45, 15, 10);
        }
        #endregion


    }
}

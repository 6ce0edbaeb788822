/*
 * Builds and drives the touch-key configuration screen. It shows one tab per application offered
 * by the current chip item, and each tab holds a FiveSettingControl whose sub-controls are filled
 * from that application's TKSettings. The selected tab decides TKStart.now_fsc,
 * TKStart.tKChip.SelectedTKApplication and the tKApplication field, which the verify, save, load
 * and generate paths read. Saving and header generation first run verifyConfig, which also copies
 * the touch channel rows into the shared ItemDict.my_dict; the XML writers and header builders
 * then read values from my_dict and from the controls. Loading parses the XML, switches to the
 * saved application's tab on the UI dispatcher and pushes the values back into the controls, while
 * failed checks record ErrorControl for ShowErrorControl to bring into view.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using TKChipClassLibrary;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKConfigControl
{
    public partial class ConfigMainControl : UserControl
    {
        /// <summary>
        /// Pin-location names taken from the keys of the chip item's dicLocation. They are passed
        /// as the choice list to the touch channel rows and to the second-programme rows.
        /// </summary>
        private string[] ports;
        /// <summary>
        /// IO output port names from the chip definition, offered as choices by io_setting.
        /// </summary>
        private string[] ports_io;
        private string[] ports_triseio;
        /// <summary>
        /// Channel labels TK_Ch0 to TK_Ch{n-1}, rebuilt on each InitAllApplication. The field is
        /// static, so every instance of this control shares the same array.
        /// </summary>
        public static string[] ports1;
        /// <summary>
        /// The application of the selected tab. Only btnControl_TabControl_SelectionChanged assigns
        /// it in this class, and verification, saving and header generation read it.
        /// </summary>
        private TKApplication tKApplication;
        private Dictionary<string, TKSettingItem> nameToTKSettingItem;
        public delegate void SetFocus(TextBox textbox);
        public SetFocus textfocus;
        /// <summary>
        /// Raised by readXmlFile with the Chip attribute of a loaded file. Nothing is raised when
        /// no handler is attached.
        /// </summary>
        public event SetChip setChip;
        public delegate void SetChip(string str);

        /// <summary>
        /// Maps each TKApplication of the current chip item to the FiveSettingControl shown in its
        /// tab. The keys are the application objects themselves, so lookups need the same instances
        /// that ApplicationChoice holds.
        /// </summary>
        public Dictionary<TKApplication, FiveSettingControl> Application_FiveSetting_dic
            = new Dictionary<TKApplication, FiveSettingControl>();

        public ConfigMainControl()
        {
            // InitializeComponent must run first, because InitApplication works on
            // btnControl_TabControl and pin_canvas, which only exist after it.
            InitializeComponent();
            InitApplication();
            // Routes setFocus, which ShowControl raises through the dispatcher, to
            // ConfigMainControl_setFocus.
            setFocus += new SetFocus(ConfigMainControl_setFocus);
        }

        public void InitApplication()
        {
            // Both the tabs and the map are cleared, so a repeated call rebuilds them from the
            // current chip item instead of adding to them. Without this, Dictionary.Add would
            // throw on an application that is already present.
            btnControl_TabControl.Items.Clear();
            Application_FiveSetting_dic.Clear();
            // The Parent's ApplicationChoice list sets the tab order, and its entry at index 0
            // becomes the default application.
            foreach(var item in TKDebugManage.TKStart.tKChipItem.Parent.ApplicationChoice)
            {
                // Each tab is headed by ApplicationName. That header text is later matched in the
                // selection handler and when a file is loaded, and the header "按键" marks the
                // pure-button application.
                TabItem temp = new TabItem();
                temp.Header = item.ApplicationName;
                Grid grid = new Grid();
                temp.Content = grid;
                btnControl_TabControl.Items.Add(temp);
                FiveSettingControl five = new FiveSettingControl();
                grid.Children.Add(five);
                Application_FiveSetting_dic.Add(item, five);
            }
            InitAllApplication();
            // The first tab is selected only after every FiveSettingControl exists and is filled,
            // so the selection handler finds each application in Application_FiveSetting_dic when
            // it looks up the header.
            btnControl_TabControl.SelectedIndex = 0;
        }

        public void InitChipImage()
        {
            // Clearing first keeps only one chip image on the canvas when this runs again.
            pin_canvas.Children.Clear();
            ChipImageControl chipimg = new ChipImageControl(
                TKStart.tKChipItem.ChipShape,
                TKStart.tKChipItem.PinNum,
                TKStart.tKChipItem.ChipItemName,
                TKStart.tKChipItem.dicLocation);
            pin_canvas.Children.Add(chipimg);
        }

        public void InitAllApplication()
        {
            InitChipImage();

            // The first application's controls serve as the current set until a tab selection runs
            // the handler. ApplicationChoice must hold at least one entry, or the index throws.
            TKStart.now_fsc = Application_FiveSetting_dic[TKStart.tKChipItem.Parent.ApplicationChoice[0]];

            //初始化，加载芯片定义的端口
            ports_io = TKStart.tKChip.PortsIO;
            ports_triseio = TKStart.tKChip.PortsTriseIO;

            int port = TKStart.tKChip.TKChannelNumber;
            // For a chip with 4 touch channels this yields TK_Ch0, TK_Ch1, TK_Ch2 and TK_Ch3.
            // These labels feed the slider, wheel and matrix rows.
            ports1 = Computeports(port, "TK_Ch");
            // Unlike ports1, these names come from the chip item's pin-location keys, so their
            // number follows dicLocation rather than the channel count.
            ports = ComputeLocationPorts(port, "TK");
            foreach(var item in TKStart.tKChipItem.Parent.ApplicationChoice)
            {
                FiveSettingControl temp = Application_FiveSetting_dic[item];
                // For the application named "按键", only TKSettings[0] is read. Its slider, wheel,
                // second-programme, matrix and IO controls are initialised with fixed numbers
                // instead of defaults taken from TKSettings.
                if (item.ApplicationName == "按键")
                {
                    temp.Button_OtherSettingControl.Init((item.TKSettings[0] as TKButtonSetting).Others);
                    temp.sliderSettingControl1.Init("滑条级数", "TK_Slider_level", "TK_Ch", port, 4, ports1);
                    temp.wheelSettingControl1.Init("滑轮级数", "TK_Wheel_level", "TK_Ch", port, 4, ports1);
                    temp.secondProgramme1.Init("触控按键个数", "TKMODE2_Channel", ChannelSettingControl.tk_num, 6, ports, temp.touch_setting);
                    temp.matrixColumnSetting1.Init("矩阵按键列数", "TK_Matrix_Column", "TK_Ch", port, 4, ports1);
                    temp.matrixRowSetting1.Init("矩阵按键列数", "TK_Matrix_Row", "TK_Ch", port, 4, ports1);
                    temp.io_setting.Init("IO输出端口个数", "TK_IOoutput_port", 8, 6, ports_io);

                    int choosechanum = 0;
                    // The default channel count comes from the first button item's DefaultValue.
                    // Text that does not parse leaves choosechanum at 0.
                    int.TryParse((item.TKSettings[0] as TKButtonSetting).Buttons[0].DefaultValue, out choosechanum);
                    List<TKSettingItem> channels = (item.TKSettings[0] as TKButtonSetting).Buttons;
                    temp.touch_setting.InitDefaultValue(channels[0].DefaultThresholdValue, channels[0].MinimumText, channels[0].MaximumText);
                    // touch_setting is initialised after the slider, wheel, second-programme and
                    // matrix controls, and it receives all of them as arguments.
                    temp.touch_setting.Init("触控按键个数", "TK_Channel", port, choosechanum, ports,
                        temp.sliderSettingControl1, temp.wheelSettingControl1, temp.secondProgramme1,
                        temp.matrixColumnSetting1, temp.matrixRowSetting1);
                }
                else
                {
                    // The casts fix the meaning of each TKSettings slot: 0 is buttons, 1 is
                    // high-level (slider and wheel), 2 is second programme, 3 is matrix and 4 is
                    // output. Every application other than "按键" must carry all five in this order;
                    // otherwise an as-cast yields null, or the index runs out of range, and the
                    // access throws.
                    temp.Button_OtherSettingControl.Init((item.TKSettings[0] as TKButtonSetting).Others);
                    temp.Second_OtherSettingControl.Init((item.TKSettings[2] as TKSecondSetting).Others);
                    temp.Output_IOLED_OtherSettingControl.Init((item.TKSettings[4] as TKOutputSetting).IoLED);
                    temp.Output_IOLED_OtherSettingControl.AddLED_On_SelectedIndexChanged();
                    temp.Output_UART_OtherSettingControl.Init((item.TKSettings[4] as TKOutputSetting).Uart);
                    temp.Output_HighLevel_OtherSettingControl.Init((item.TKSettings[4] as TKOutputSetting).HighLevel);

                    // Defaults come from fixed list positions. The slider and wheel counts come
                    // from item 2 of their lists, the second-programme count from Seconds[1], the
                    // matrix counts from item 0 of RowSetting and ColumnSetting, and the IO count
                    // from Io[1]. Each TryParse leaves 0 when the text does not parse.
                    int slider_choosechanum = 0;
                    int.TryParse((item.TKSettings[1] as TKHighLevelSetting).SliderSetting[2].DefaultValue, out slider_choosechanum);
                    temp.sliderSettingControl1.Init("滑条级数", "TK_Slider_level", "TK_Ch", port, slider_choosechanum, ports1);

                    int wheel_choosechanum = 0;
                    int.TryParse((item.TKSettings[1] as TKHighLevelSetting).WheelSetting[2].DefaultValue, out wheel_choosechanum);
                    temp.wheelSettingControl1.Init("滑轮级数", "TK_Wheel_level", "TK_Ch", port, wheel_choosechanum, ports1);

                    List<TKSettingItem> modes = (item.TKSettings[2] as TKSecondSetting).Seconds;
                    // Seconds[1] supplies both the second-programme channel count and the
                    // threshold range that verifyConfig and createSecondSetting later check
                    // against.
                    temp.secondProgramme1.InitDefaultValue(modes[1].DefaultThresholdValue, modes[1].MinimumText, modes[1].MaximumText);
                    int second_choosechanum = 0;
                    int.TryParse((item.TKSettings[2] as TKSecondSetting).Seconds[1].DefaultValue, out second_choosechanum);
                    // secondProgramme1 receives touch_setting here, before touch_setting.Init runs
                    // further down. Its maximum is ChannelSettingControl.tk_num as it stands at
                    // this moment.
                    temp.secondProgramme1.Init("触控按键个数", "TKMODE2_Channel", ChannelSettingControl.tk_num, second_choosechanum, ports,temp.touch_setting);


                    int matrixColumns = 0;
                    int.TryParse((item.TKSettings[3] as TKMatrixSetting).ColumnSetting[0].DefaultValue, out matrixColumns);
                    temp.matrixColumnSetting1.Init("矩阵按键列数", "TK_Matrix_Column", "TK_Ch", port, matrixColumns, ports1);

                    int matrixRows = 0;
                    int.TryParse((item.TKSettings[3] as TKMatrixSetting).RowSetting[0].DefaultValue, out matrixRows);
                    temp.matrixRowSetting1.Init("矩阵按键列数", "TK_Matrix_Row", "TK_Ch", port, matrixRows, ports1);


                    int ioChoicenum = 0;
                    int.TryParse((item.TKSettings[4] as TKOutputSetting).Io[1].DefaultValue, out ioChoicenum);
                    // Unlike the pure-button case, the IO maximum comes from the chip's
                    // MaxIOPortNumber.
                    temp.io_setting.Init("IO输出端口个数", "TK_IOoutput_port", TKStart.tKChip.MaxIOPortNumber, ioChoicenum, ports_io);

                    ////初始化通道选择下拉框
                    List<TKSettingItem> channels = (item.TKSettings[0] as TKButtonSetting).Buttons;
                    // The threshold bounds come from Buttons[0], the same bounds that verifyConfig
                    // and createButtonSetting enforce for every channel row.
                    temp.touch_setting.InitDefaultValue(channels[0].DefaultThresholdValue, channels[0].MinimumText, channels[0].MaximumText);
                    int choosechanum = 0;
                    int.TryParse((item.TKSettings[0] as TKButtonSetting).Buttons[0].DefaultValue, out choosechanum);
                    temp.touch_setting.Init("触控按键个数", "TK_Channel", port, choosechanum, ports, 
                        temp.sliderSettingControl1, temp.wheelSettingControl1, temp.secondProgramme1, 
                        temp.matrixColumnSetting1,temp.matrixRowSetting1);

                    TKMatrixSetting matrixSetting = item.TKSettings[3] as TKMatrixSetting;
                    // The default matrix function is chosen by item. It is only selected when the
                    // combo box holds an item equal to this DefaultValue string.
                    temp.matrixRowSetting1.TK_Matrix_Function.SelectedItem = matrixSetting.MatrixButtonState[0].DefaultValue;
                }
                // Tab visibility is applied per application, after that application's controls are
                // filled.
                SettKSettingShow(temp, item);
            }
            TKDebugManage.PinControl.InitPin();
        }

        /// <summary>
        /// Shows the key tab and collapses the other four, then reveals each tab whose TKSetting is
        /// marked visible, matched by TKSettingName. A setting with an unrecognised name changes
        /// nothing. The key tab stays visible even when its own setting is hidden, because only
        /// Visible is ever assigned to it.
        /// </summary>
        private void SettKSettingShow(FiveSettingControl FiveSetting, TKApplication tKApplication)
        {
            FiveSetting.tab_key.Visibility = Visibility.Visible;
            FiveSetting.tab_custom.Visibility = Visibility.Collapsed;
            FiveSetting.tab_second.Visibility = Visibility.Collapsed;
            FiveSetting.tab_matrix.Visibility = Visibility.Collapsed;
            FiveSetting.tab_output.Visibility = Visibility.Collapsed;
            foreach (TKSetting set in tKApplication.TKSettings)
            {
                if (set.IsSettingVisuable)
                {
                    if (set.TKSettingName == "按键设置")
                    {
                        FiveSetting.tab_key.Visibility = Visibility.Visible;
                    }
                    if (set.TKSettingName == "高级设置")
                    {
                        FiveSetting.tab_custom.Visibility = Visibility.Visible;
                    }
                    if (set.TKSettingName == "二次规划")
                    {
                        FiveSetting.tab_second.Visibility = Visibility.Visible;
                    }
                    if (set.TKSettingName == "矩阵设置")
                    {
                        FiveSetting.tab_matrix.Visibility = Visibility.Visible;
                    }
                    if (set.TKSettingName == "输出设置")
                    {
                        FiveSetting.tab_output.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Builds numbered labels from the prefix. For example, num 3 with "TK_Ch" gives TK_Ch0,
        /// TK_Ch1 and TK_Ch2, and num 0 gives an empty array. A negative num throws when the array
        /// is created.
        /// </summary>
        public string[] Computeports(int num, string lable)
        {
            string[] ports = new string[num];
            for (int i = 0; i < num; i++)
            {
                ports[i] = lable + i.ToString();
            }
            return ports;
        }

        /// <summary>
        /// Copies the keys of TKStart.tKChipItem.dicLocation into an array in the dictionary's
        /// enumeration order, so the array length equals the key count.
        /// </summary>
        public string[] ComputeLocationPorts(int num, string lable)
        {
            string[] portss = new string[TKStart.tKChipItem.dicLocation.Keys.Count];
            int i = 0;
            foreach(var item in TKStart.tKChipItem.dicLocation.Keys)
            {
                portss[i] = item;
                i++;
            }
            return portss;
        }

        /// <summary>
        /// verifyConfig runs first; besides checking, it refreshes the touch channel entries of
        /// ItemDict.my_dict that creatButtonSettingXmlFile reads. Cancelling the dialog leaves
        /// strFile empty and ends without a message.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            if (verifyConfig())
            {
                string strFile = "";
                Microsoft.Win32.SaveFileDialog sfdOpen = new Microsoft.Win32.SaveFileDialog();
                sfdOpen.Filter = "H Files|*.xml";
                if (sfdOpen.ShowDialog() == true)
                {
                    strFile = sfdOpen.FileName;
                }
                if (strFile != "")
                {
                    // creatXmlFile returns 0 on success and -1 when writing threw.
                    if (creatXmlFile(strFile) == 0)
                    {
                        MessageBox.Show("保存成功");
                    }
                    else
                    {
                        MessageBox.Show("保存失败");
                        return;
                    }
                }
            }
            else
            {
                MessageBox.Show("保存失败");
                // ShowErrorControl brings the failing text box into view. It does nothing when the
                // failed check recorded no control, as with a channel combo box that has no
                // selection.
                ShowErrorControl(); 
            }
        }

        private void btn_load_Click(object sender, RoutedEventArgs e)
        {

            string strFile = "";
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "H Files|*.xml";
            if (dlg.ShowDialog() == true)
            {
                strFile = dlg.FileName;
            }
            if (strFile != "")
            {
                // The reader is not closed here. readXmlFile closes it when it fails; on success
                // InvokeTabThread takes it over and closes it after the sections are read.
                XmlReader reader = XmlReader.Create(strFile);
                int result = readXmlFile(reader);

                // A result of 0 only says that a TouchSetting element was found. The values are
                // applied afterwards on the dispatcher, and a failure there shows its own "载入失败"
                // message after this success message.
                if (result == 0)
                {
                    MessageBox.Show("载入成功");
                }
                else if (result == 2)
                {
                    MessageBox.Show("载入失败,芯片型号错误");
                }
                else
                {
                    MessageBox.Show("载入失败");
                }
            }

        }

        /// <summary>
        /// Generation verifies the inputs, builds the header into a temp file under exe_path, and
        /// asks for a target folder. It then copies the project template for the chip's TKMlibName
        /// and the application's ApplicationModeDirectory into that folder, places the header there
        /// as tkm_config.h, and opens the folder in the shell.
        /// </summary>
        private void btn_generate_Click(object sender, RoutedEventArgs e)
        {
            if (verifyConfig())
            {
                // The header is produced before any dialog opens, so a failing check inside the
                // header builders stops generation before the user picks a folder.
                string fileh = TKStart.exe_path + "\\temp";
                if (createFile(fileh) == 0)
                {
                    string folderpath;
                    System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                    fbd.Description = "选择或新建生成项目文件夹";
                    // The last chosen folder is kept in TKStart.file_save_path and offered again
                    // on the next run.
                    if (TKStart.file_save_path != null)
                    {
                        fbd.SelectedPath = TKStart.file_save_path;
                    }
                    if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        folderpath = fbd.SelectedPath;
                        TKStart.file_save_path = fbd.SelectedPath;
                    }
                    else
                    {
                        return;
                    }

                    // CreateDirectory does nothing when the folder already exists, so an existing
                    // folder can be chosen.
                    Directory.CreateDirectory(folderpath);

                    string samplePath = TKDebugManage.TKStart.exe_path + "\\Configure\\TKMlib";
                    samplePath = System.IO.Path.Combine(samplePath,
                        TKDebugManage.TKStart.tKChip.TKMlibName,
                        tKApplication.ApplicationModeDirectory);
                    // A missing template ends generation before anything is copied into the chosen
                    // folder.
                    if (!Directory.Exists(samplePath))
                    {
                        System.Windows.MessageBox.Show("项目模板不存在，生成失败");
                        return;
                    }

                    WindowHelper.CopyDirectory(samplePath, folderpath, true);
                    // CopyDirectory sets dirInc when the template has an include folder. The
                    // header goes there, and otherwise it goes to the project root. The value is
                    // reset afterwards, so the next run starts empty.
                    if (WindowHelper.dirInc != "")
                    {
                        File.Copy(fileh, System.IO.Path.Combine(WindowHelper.dirInc, "tkm_config.h"), true);
                        File.Delete(fileh);
                    }
                    else
                    {
                        File.Copy(fileh, System.IO.Path.Combine(folderpath, "tkm_config.h"), true);
                        File.Delete(fileh);
                    }
                    WindowHelper.dirInc = "";

                    MessageBox.Show(String.Format("iDesigner项目已经生成在{0}", folderpath));
                    try
                    {                        
                        // With UseShellExecute the folder path is handed to the shell, which opens
                        // it. A failure here only shows a message, because the files are already
                        // in place.
                        System.Diagnostics.Process.Start(new ProcessStartInfo() { FileName = folderpath, UseShellExecute = true });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + ",导致项目生成失败");
                    }
                }
                else
                {
                    // The temp file is removed even on failure.
                    File.Delete(fileh);
                    MessageBox.Show("项目生成失败");
                    ShowErrorControl();
                    return;
                }
            }
            else
            {
                MessageBox.Show("项目生成失败");
                ShowErrorControl();
            }
        }

        /// <summary>
        /// Writes the same header that btn_generate_Click places into a project, but to a chosen .h
        /// path. The header is always built in exe_path\temp and then copied, and every path after
        /// the createFile call deletes that temp file.
        /// </summary>
        private void btn_gen_h_Click(object sender, RoutedEventArgs e)
        {
            if (verifyConfig())
            {
                string strFile = "";
                Microsoft.Win32.SaveFileDialog sfdOpen = new Microsoft.Win32.SaveFileDialog();
                sfdOpen.Filter = "H Files|*.h";
                if (sfdOpen.ShowDialog() == true)
                {
                    strFile = sfdOpen.FileName;
                    string fileh = TKStart.exe_path + "\\temp";
                    // createFile returns -1 when a header builder threw after a failed check. The
                    // temp file may already be partly written, so it is deleted.
                    if (createFile(fileh) == 0)
                    {
                        try
                        {
                            File.Copy(fileh, strFile, true);
                            File.Delete(fileh);
                            MessageBox.Show("头文件生成成功");
                        }
                        catch (Exception ex)
                        {
                            File.Delete(fileh);
                            MessageBox.Show("头文件创建失败：" + ex.Message);
                        }
                    }
                    else
                    {
                        File.Delete(fileh);
                        MessageBox.Show("头文件内容生成失败");
                        return;
                    }
                }
            }
            else
            {
                MessageBox.Show("生成失败");
                ShowErrorControl();
            }
        }

        /// <summary>
        /// Checks each name/value pair from an OtherSettingControl in enumeration order and stops
        /// at the first failure, which leaves ErrorControl pointing at that text box. An empty
        /// nameToValue passes.
        /// </summary>
        private bool verifyConfigitem(Dictionary<string, Tuple<int, int>> nameToRange,
                                        Dictionary<string, Tuple<string, Control>> nameToInputControl,
                                        Dictionary<string, string> nameToValue)
        {
            foreach (var pair in nameToValue)
            {
                string name = pair.Key;
                string value = pair.Value;
                if (!ValidateTextBoxBySaveXml(name, value, nameToInputControl, nameToRange))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the current tab's inputs and returns false at the first problem; the text-box
        /// checks also set ErrorControl. For each active touch row it first copies the threshold
        /// text and the selected channel into ItemDict.my_dict, and the save and header paths then
        /// read those entries. The "按键" tab stops after the button checks. Other tabs also check
        /// slider and wheel poles, second-programme thresholds, and the second, IO-LED, UART and
        /// high-level settings.
        /// </summary>
        private bool verifyConfig()
        {
                // Requires tKApplication, which only btnControl_TabControl_SelectionChanged
                // assigns in this class.
                List<TKSettingItem> channels = (tKApplication.TKSettings[0] as TKButtonSetting).Buttons;

                // cb_count must hold a boxed int, because the cast unboxes SelectedItem; a null or
                // non-int selection throws. With a count of 3, the rows TK_Channel0 to TK_Channel2
                // are read.
                for (int i = 0; i < (int)TKStart.now_fsc.touch_setting.cb_count.SelectedItem; i++)
                {
                    foreach (ChannelSettingItem wp in TKStart.now_fsc.touch_setting.Channel_WrapPanel.Children)
                    {
                        if (wp.Name == "TK_Channel" + i.ToString())
                        {
                            // The threshold is copied on every pass, but the channel key only
                            // changes when a channel is selected. An empty combo box therefore
                            // keeps whatever my_dict held before, and ValidateComBoxText below
                            // rejects that row.
                            ItemDict.my_dict["TK_Threshold_Channel" + i.ToString()] = wp.tb_threshold.Text;
                            if (wp.cb_channel.SelectedItem != null)
                            {
                                ItemDict.my_dict["TK_Channel" + i.ToString()] = wp.cb_channel.SelectedItem.ToString();
                            }
                        }
                    }

                    foreach (ChannelSettingItem wp in TKStart.now_fsc.touch_setting.Channel_WrapPanel.Children)
                    {
                        if (wp.Name == "TK_Channel" + i.ToString())
                        {
                            // The row's second child is checked as its channel combo box. This
                            // check records no ErrorControl.
                            if (!ValidateComBoxText(wp.Children[1] as ComboBox))
                            {
                                return false;
                            }
                            // The value checked is the one just copied into my_dict, tested
                            // against the first button item's range. Hex written with a 0x prefix
                            // is accepted.
                            if (!ValidateDigit(wp.tb_threshold, ItemDict.my_dict["TK_Threshold_Channel" + i.ToString()], channels[0].MinimumText, channels[0].MaximumText))
                            {
                                return false;
                            }
                            break;
                        }

                    }
                }

                var button_setting = TKStart.now_fsc.Button_OtherSettingControl;

                // The other button settings are checked from the control's name-to-value map. A
                // text box whose range is 0..0 only has to be non-empty.
                if (!verifyConfigitem(button_setting.NameToTextBoxRange,
                       button_setting.NameToInputControl,
                       button_setting.GetNameToValue((tKApplication.TKSettings[0] as TKButtonSetting).Others)))
                {
                    return false;
                }

                // The outer tab header decides which checks run: only "按键" skips the checks below.
                // A tab must be selected, or the as-cast yields null here.
                if (((btnControl_TabControl.SelectedItem as TabItem).Header).ToString() != "按键")
                {
                    if (!ValidateText(TKStart.now_fsc.sliderSettingControl1.TK_Slider_poles_setting))
                    {
                        return false;
                    }

                    if (!ValidateText(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_poles_setting))
                    {
                        return false;
                    }

                    List<TKSettingItem> modes = (tKApplication.TKSettings[2] as TKSecondSetting).Seconds;
                    for (int i = 0; i < (int)TKStart.now_fsc.secondProgramme1.tkmode2_num_combobox.SelectedItem; i++)
                    {
                        foreach (ChannelSettingItem wp in TKStart.now_fsc.secondProgramme1.Second_WrapPanel.Children)
                        {
                            if (wp.Name == "TKMODE2_Channel" + i.ToString())
                            {
                                // These thresholds are read from my_dict. Unlike the touch rows
                                // above, this method does not copy them from the rows first, and a
                                // missing key throws KeyNotFoundException.
                                if (!ValidateDigit(wp.tb_threshold, ItemDict.my_dict["TKMODE2_Threshold_Channel" + i.ToString()], modes[1].MinimumText, modes[1].MaximumText))
                                {
                                    return false;
                                }
                                break;

                            }
                        }
                    }

                    // The remaining groups use the same name-to-value check. Each map is built by
                    // its OtherSettingControl from the TKSettings list in the matching slot.
                    var second = TKStart.now_fsc.Second_OtherSettingControl;
                    if (!verifyConfigitem(second.NameToTextBoxRange,
                            second.NameToInputControl,
                            second.GetNameToValue((tKApplication.TKSettings[2] as TKSecondSetting).Others)))
                    {
                        return false;
                    }

                    var iOLED = TKStart.now_fsc.Output_IOLED_OtherSettingControl;
                    if (!verifyConfigitem(iOLED.NameToTextBoxRange,
                            iOLED.NameToInputControl,
                            iOLED.GetNameToValue((tKApplication.TKSettings[4] as TKOutputSetting).IoLED)))
                    {
                        return false;
                    }

                    var uart = TKStart.now_fsc.Output_UART_OtherSettingControl;
                    if (!verifyConfigitem(uart.NameToTextBoxRange,
                            uart.NameToInputControl,
                            uart.GetNameToValue((tKApplication.TKSettings[4] as TKOutputSetting).Uart)))
                    {
                        return false;
                    }

                    var highL = TKStart.now_fsc.Output_HighLevel_OtherSettingControl;
                    if (!verifyConfigitem(highL.NameToTextBoxRange,
                            highL.NameToInputControl,
                            highL.GetNameToValue((tKApplication.TKSettings[4] as TKOutputSetting).HighLevel)))
                    {
                        return false;
                    }
                }

            return true;
        }

        /// <summary>
        /// Only text boxes are checked; any other control type passes. A range of (0, 0) marks free
        /// text, which only has to be non-empty, and any other range requires an integer within it,
        /// inclusive. For example, range (1, 255) accepts "0x10" as 16 and rejects "300". A name
        /// missing from either map throws KeyNotFoundException.
        /// </summary>
        private bool ValidateTextBoxBySaveXml(string name,
                                                string value,
                                                Dictionary<string, Tuple<string, Control>> nameToInputControl,
                                                Dictionary<string, Tuple<int, int>> nameToRange)
        {
            if (nameToInputControl[name].Item2 is TextBox)
            {
                if (nameToRange[name].Item1 == 0 && nameToRange[name].Item2 == 0)
                {
                    if (!ValidateText(nameToInputControl[name].Item2 as TextBox))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!ValidateDigit(nameToInputControl[name].Item2 as TextBox,
                    value,
                    nameToRange[name].Item1,
                    nameToRange[name].Item2))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the current tab's settings as indented UTF-8 XML under a TouchSetting root. The
        /// button section is always written; the other four sections follow only when the chip is
        /// not flagged as pure-button. Any exception while writing returns -1, and the finally
        /// block flushes and closes the file either way, so a failed save may leave a partial file.
        /// The writer is constructed outside the try, so a path that cannot be opened throws to the
        /// caller instead of returning -1.
        /// </summary>
        private int creatXmlFile(string xmlFile)
        {
            XmlTextWriter xw = new XmlTextWriter(xmlFile, Encoding.UTF8);
            try
            {//不考虑多个通道复用
                xw.Formatting = System.Xml.Formatting.Indented;
                xw.WriteStartDocument();

                xw.WriteStartElement("TouchSetting");
                xw.WriteAttributeString("Chip", TKStart.tKChipItem.ChipItemName);
                // InvokeTabThread matches applicationChoice against the tab headers on load, and
                // setChip receives the Chip value.
                xw.WriteAttributeString("applicationChoice",TKStart.tKChip.SelectedTKApplication.ApplicationName);
                creatButtonSettingXmlFile(xw);

                if (!TKStart.tKChip.IsPureButtonApplication)
                {
                    createHighLevelSettingXmlFile(xw);
                    createSecondProgramXmlFile(xw);
                    createMatrixSettingXmlFile(xw);
                    createOutputSettingXmlFile(xw);
                }
                return 0;
            }
            catch
            {
                return -1;
            }
            finally
            {
                xw.Flush();
                xw.Close();
            }

        }

        //按键设置文件
        private void creatButtonSettingXmlFile(XmlTextWriter xw)
        {
            // Writes a ButtonSetting element holding a Buttons item and an Others item. The
            // Buttons item carries TK_NUM plus TK_Channel{i} and TK_Threshold_Channel{i} for each
            // i below TK_NUM; the Others item carries one attribute per other setting. The channel
            // values come from my_dict, so verifyConfig must have filled them, and the attribute
            // names match what readButtonSettingXmlFile looks up.
            xw.WriteStartElement("ButtonSetting");//<ButtonSetting>
            xw.WriteStartElement("Buttons");
            xw.WriteStartElement("item");
            xw.WriteAttributeString("TK_NUM", Convert.ToString(TKStart.now_fsc.touch_setting.cb_count.SelectedItem));
            for (int i = 0; i < (int)TKStart.now_fsc.touch_setting.cb_count.SelectedItem; i++)
            {
                // A missing my_dict key for any index below the count throws, and creatXmlFile
                // turns that into -1.
                xw.WriteAttributeString("TK_Channel" + i.ToString(), ItemDict.my_dict["TK_Channel" + i.ToString()]);
                xw.WriteAttributeString("TK_Threshold_Channel" + i.ToString(), ItemDict.my_dict["TK_Threshold_Channel" + i.ToString()]);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();

            xw.WriteStartElement("Others");
            xw.WriteStartElement("item");
            var nameToValue = TKStart.now_fsc.Button_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[0] as TKButtonSetting).Others);
            foreach (var item in nameToValue)
            {
                xw.WriteAttributeString(item.Key, item.Value);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();
            xw.WriteEndElement();
        }

        //高级设置文件
        private void createHighLevelSettingXmlFile(XmlTextWriter xw)
        {
            // The slider and wheel items use the controls' Name properties as attribute names,
            // while readHighLevelSettingXmlFile looks up fixed names such as TK_Slider_Function. A
            // file only reads back while those controls keep the matching names. The level values
            // come from my_dict for each index below the selected level count.
            xw.WriteStartElement("HighLevelSetting");
            xw.WriteStartElement("SliderSetting");
            xw.WriteStartElement("item");
            xw.WriteAttributeString(TKStart.now_fsc.sliderSettingControl1.TK_Slider_Function.Name, TKStart.now_fsc.sliderSettingControl1.TK_Slider_Function.Text);
            xw.WriteAttributeString(TKStart.now_fsc.sliderSettingControl1.TK_Slider_poles_setting.Name, TKStart.now_fsc.sliderSettingControl1.TK_Slider_poles_setting.Text);
            xw.WriteAttributeString(TKStart.now_fsc.sliderSettingControl1.TK_Slider_Levels.Name, Convert.ToString(TKStart.now_fsc.sliderSettingControl1.TK_Slider_Levels.SelectedItem));
            // Convert.ToInt32 of a null selection gives 0, and Convert.ToString gives an empty
            // string, so no level attributes are written when nothing is selected.
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.sliderSettingControl1.TK_Slider_Levels.SelectedItem); i++)
            {
                xw.WriteAttributeString("TK_Slider_level" + i.ToString(), ItemDict.my_dict["TK_Slider_level" + i.ToString()]);
            }

            xw.WriteEndElement();
            xw.WriteEndElement();

            xw.WriteStartElement("WheelSetting");
            xw.WriteStartElement("item");
            xw.WriteAttributeString(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Function.Name, TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Function.Text);
            xw.WriteAttributeString(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_poles_setting.Name, TKStart.now_fsc.wheelSettingControl1.TK_Wheel_poles_setting.Text);
            xw.WriteAttributeString(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Levels.Name, Convert.ToString(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Levels.SelectedItem));
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Levels.SelectedItem); i++)
            {
                xw.WriteAttributeString("TK_Wheel_level" + i.ToString(), ItemDict.my_dict["TK_Wheel_level" + i.ToString()]);
            }

            xw.WriteEndElement();
            xw.WriteEndElement();
            xw.WriteEndElement();
        }

        //二次规划
        private void createSecondProgramXmlFile(XmlTextWriter xw)
        {
            // Uses the same layout as the button section. The Seconds item holds TK_MODE2 (named
            // by its control), TKMODE2_NUM and a channel/threshold pair from my_dict for each
            // index; an Others item follows.
            xw.WriteStartElement("SecondProgram");
            xw.WriteStartElement("Seconds");
            xw.WriteStartElement("item");
            xw.WriteAttributeString(TKStart.now_fsc.secondProgramme1.TK_MODE2.Name, TKStart.now_fsc.secondProgramme1.TK_MODE2.Text);
            // This count is read with an (int) cast, so a null selection throws here, whereas the
            // slider, wheel and matrix sections convert a null selection to 0.
            xw.WriteAttributeString("TKMODE2_NUM", Convert.ToString(TKStart.now_fsc.secondProgramme1.tkmode2_num_combobox.SelectedItem));
            for (int i = 0; i < (int)TKStart.now_fsc.secondProgramme1.tkmode2_num_combobox.SelectedItem; i++)
            {
                xw.WriteAttributeString("TKMODE2_Channel" + i.ToString(), ItemDict.my_dict["TKMODE2_Channel" + i.ToString()]);
                xw.WriteAttributeString("TKMODE2_Threshold_Channel" + i.ToString(), ItemDict.my_dict["TKMODE2_Threshold_Channel" + i.ToString()]);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();

            xw.WriteStartElement("Others");
            xw.WriteStartElement("item");
            var nameToValue = TKStart.now_fsc.Second_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[2] as TKSecondSetting).Others);
            foreach (var item in nameToValue)
            {
                xw.WriteAttributeString(item.Key, item.Value);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();
            xw.WriteEndElement();
        }
        private void createMatrixSettingXmlFile(XmlTextWriter xw)
        {
            // MatrixButtonState is written as an element that carries the function directly as an
            // attribute, with no item child, and readMatrixSettingXmlFile reads it the same way.
            // The row and column items each hold a count plus one my_dict value per index.
            xw.WriteStartElement("MatrixSetting");

            xw.WriteStartElement("MatrixButtonState");
            xw.WriteAttributeString(TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Function.Name,
                TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Function.Text);
            xw.WriteEndElement();

            xw.WriteStartElement("RowSetting");
            xw.WriteStartElement("item");
            xw.WriteAttributeString(TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Row_NUM.Name,
                Convert.ToString(TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Row_NUM.SelectedItem));
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Row_NUM.SelectedItem); i++)
            {
                xw.WriteAttributeString("TK_Matrix_Row" + i.ToString(), ItemDict.my_dict["TK_Matrix_Row" + i.ToString()]);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();

            xw.WriteStartElement("ColumnSetting");
            xw.WriteStartElement("item");
            xw.WriteAttributeString(TKStart.now_fsc.matrixColumnSetting1.TK_Matrix_Column_NUM.Name,
                Convert.ToString(TKStart.now_fsc.matrixColumnSetting1.TK_Matrix_Column_NUM.SelectedItem));
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.matrixColumnSetting1.TK_Matrix_Column_NUM.SelectedItem); i++)
            {
                xw.WriteAttributeString("TK_Matrix_Column" + i.ToString(), ItemDict.my_dict["TK_Matrix_Column" + i.ToString()]);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();

            xw.WriteEndElement();
        }

        //IO输出设置
        private void createOutputSettingXmlFile(XmlTextWriter xw)
        {
            // The IO item stores the count from TK_IOoutput_NUM.Text, while the loop bound uses
            // SelectedItem. The three Others groups follow as IOLED, UART and HighLevel items, the
            // element names that readOutputSettingXmlFile switches on.
            xw.WriteStartElement("OutputSetting");

            xw.WriteStartElement("IO");
            xw.WriteStartElement("item");
            xw.WriteAttributeString(TKStart.now_fsc.io_setting.TK_IOoutput_function.Name,
                TKStart.now_fsc.io_setting.TK_IOoutput_function.Text);
            xw.WriteAttributeString(TKStart.now_fsc.io_setting.TK_IOoutput_NUM.Name,
                TKStart.now_fsc.io_setting.TK_IOoutput_NUM.Text);
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.io_setting.TK_IOoutput_NUM.SelectedItem); i++)
            {
                xw.WriteAttributeString("TK_IOoutput_port" + i.ToString(), ItemDict.my_dict["TK_IOoutput_port" + i.ToString()]);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();

            xw.WriteStartElement("IOLED");
            xw.WriteStartElement("item");
            var nameToValue = TKStart.now_fsc.Output_IOLED_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[4] as TKOutputSetting).IoLED);
            foreach (var item in nameToValue)
            {
                xw.WriteAttributeString(item.Key, item.Value);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();

            xw.WriteStartElement("UART");
            xw.WriteStartElement("item");
            var nameToValue_UART = TKStart.now_fsc.Output_UART_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[4] as TKOutputSetting).Uart);
            foreach (var item in nameToValue_UART)
            {
                xw.WriteAttributeString(item.Key, item.Value);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();

            xw.WriteStartElement("HighLevel");
            xw.WriteStartElement("item");
            var nameToValue_HighLevel = TKStart.now_fsc.Output_HighLevel_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[4] as TKOutputSetting).HighLevel);
            foreach (var item in nameToValue_HighLevel)
            {
                xw.WriteAttributeString(item.Key, item.Value);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();

            xw.WriteEndElement();
        }



        /// <summary>
        /// Reads only as far as the TouchSetting element, raises setChip with its Chip attribute,
        /// then passes the still-open reader to a worker thread that posts the rest of the load to
        /// the UI dispatcher. Returns 0 once that element is found, and 1 when the element is
        /// absent or the XML cannot be read. In both failure cases the reader is closed here.
        /// </summary>
        private int readXmlFile(XmlReader reader)
        {
            try
            {
                if (reader.ReadToFollowing("TouchSetting"))
                {
                    string chip = reader.GetAttribute("Chip");
                    // setChip is raised synchronously, before the worker thread starts, so its
                    // handlers finish before the tab switch and the section reads.
                    if (setChip != null)
                    {
                        setChip(chip);
                    }

                    // The worker thread only sleeps and posts; every control update happens on the
                    // dispatcher.
                    Thread thread = new Thread(InvokeTabThread);
                    thread.Start(reader);
                    return 0;
                }

                reader.Close();
                return 1;
            }
            catch
            {
                reader.Close();
                return 1;
            }
        }

        /// <summary>
        /// Waits 100 ms on the worker thread, then does all UI work through Dispatcher.BeginInvoke,
        /// because WPF controls may only be touched from the thread that owns them. The section
        /// readers below write into TKStart.now_fsc, which btnControl_TabControl_SelectionChanged
        /// switches to the selected tab's FiveSettingControl.
        /// </summary>
        private void InvokeTabThread(object obj)
        {
            //没有这段代码，在打开一个界面时会报错
            Thread.Sleep(100);

            Dispatcher.BeginInvoke(new Action(() =>
            {
                XmlReader reader = obj as XmlReader;
                // When no header equals applicationChoice, the selection stays as it is and the
                // values go into the current tab's controls.
                foreach (TabItem item in btnControl_TabControl.Items)
                {
                    if (item.Header.ToString() == reader.GetAttribute("applicationChoice"))
                    {
                        btnControl_TabControl.SelectedItem = item;
                    }
                }

                // ReadSubtree limits parsing to TouchSetting's children, and each section reader
                // consumes only its own element. A section that fails to read ends the load with
                // a failure message, and the file is closed either way.
                try
                {
                    XmlReader sub_reader = reader.ReadSubtree();

                    while (sub_reader.Read())
                    {
                        if (sub_reader.IsStartElement())
                        {
                            if (sub_reader.Name == "ButtonSetting")
                            {
                                readButtonSettingXmlFile(sub_reader);
                            }
                            if (sub_reader.Name == "HighLevelSetting")
                            {
                                readHighLevelSettingXmlFile(sub_reader);
                            }
                            if (sub_reader.Name == "SecondProgram")
                            {
                                readSecondProgramXmlFile(sub_reader);
                            }
                            if (sub_reader.Name == "MatrixSetting")
                            {
                                readMatrixSettingXmlFile(sub_reader);
                            }
                            if (sub_reader.Name == "OutputSetting")
                            {
                                readOutputSettingXmlFile(sub_reader);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("载入失败");
                }
                finally
                {
                    reader.Close();
                }
            }), null);
        }

        /// <summary>
        /// Inside ButtonSetting, the Buttons item sets the channel count first when TK_NUM is
        /// present, then fills each row named TK_Channel{i} below the selected count with its saved
        /// channel and threshold. A missing or non-numeric threshold makes int.Parse throw, which
        /// ends the whole load in InvokeTabThread's catch. Others is handed to
        /// setOtherSettingControl.
        /// </summary>
        private void readButtonSettingXmlFile(XmlReader sub_reader)
        {
            XmlReader sub_reader1 = sub_reader.ReadSubtree();
            while (sub_reader1.Read())
            {
                if (sub_reader1.IsStartElement())
                {
                    switch (sub_reader1.Name)
                    {
                        case "Buttons":
                            XmlReader buttonsReader = sub_reader1.ReadSubtree();
                            while (buttonsReader.Read())
                            {
                                if (buttonsReader.Name == "item")
                                {
                                    if (buttonsReader.GetAttribute("TK_NUM") != null)
                                    {
                                        // int.Parse yields an int that is boxed into SelectedItem,
                                        // matching the (int) cast used to read it back. The item
                                        // is only selected if the combo box holds that number.
                                        TKStart.now_fsc.touch_setting.cb_count.SelectedItem = int.Parse(buttonsReader.GetAttribute("TK_NUM"));
                                    }
                                    for (int i = 0; i < (int)TKStart.now_fsc.touch_setting.cb_count.SelectedItem; i++)
                                    {
                                        foreach (ChannelSettingItem wp in TKStart.now_fsc.touch_setting.Channel_WrapPanel.Children)
                                        {
                                            if (wp.Name == "TK_Channel" + i.ToString())
                                            {
                                                wp.SetValue(buttonsReader.GetAttribute("TK_Channel" + i.ToString()), int.Parse(buttonsReader.GetAttribute("TK_Threshold_Channel" + i.ToString())));
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case "Others":
                            setOtherSettingControl(sub_reader1, TKStart.now_fsc.Button_OtherSettingControl);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Slider and wheel items are restored the same way. The function and poles text come
        /// first, then the level count when present, then each row whose name is TK_Slider_level{i}
        /// or TK_Wheel_level{i}. A missing function or poles attribute passes null to Text.
        /// </summary>
        private void readHighLevelSettingXmlFile(XmlReader sub_reader)
        {
            XmlReader sub_reader1 = sub_reader.ReadSubtree();
            while (sub_reader1.Read())
            {
                if (sub_reader1.IsStartElement())
                {
                    switch (sub_reader1.Name)
                    {
                        case "SliderSetting":
                            XmlReader sliderReader = sub_reader1.ReadSubtree();
                            while (sliderReader.Read())
                            {
                                if (sliderReader.Name == "item")
                                {
                                    TKStart.now_fsc.sliderSettingControl1.TK_Slider_Function.Text = sliderReader.GetAttribute("TK_Slider_Function");
                                    TKStart.now_fsc.sliderSettingControl1.TK_Slider_poles_setting.Text = sliderReader.GetAttribute("TK_Slider_poles_setting");
                                    if (sliderReader.GetAttribute("TK_Slider_Levels") != null)
                                    {
                                        // Convert.ToInt32 throws on a non-numeric count, which
                                        // ends the load with the failure message.
                                        TKStart.now_fsc.sliderSettingControl1.TK_Slider_Levels.SelectedItem = Convert.ToInt32(sliderReader.GetAttribute("TK_Slider_Levels"));
                                    }
                                    for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.sliderSettingControl1.TK_Slider_Levels.SelectedItem); i++)
                                    {
                                        foreach (SliderSettingItem wp in TKStart.now_fsc.sliderSettingControl1.Slider_WrapPanel.Children)
                                        {
                                            if (wp.name == "TK_Slider_level" + i.ToString())
                                            {
                                                wp.SetValue(sliderReader.GetAttribute("TK_Slider_level" + i.ToString()));
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case "WheelSetting":
                            XmlReader wheelReader = sub_reader1.ReadSubtree();
                            while (wheelReader.Read())
                            {
                                if (wheelReader.Name == "item")
                                {
                                    TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Function.Text = wheelReader.GetAttribute("TK_Wheel_Function");
                                    TKStart.now_fsc.wheelSettingControl1.TK_Wheel_poles_setting.Text = wheelReader.GetAttribute("TK_Wheel_poles_setting");
                                    if (wheelReader.GetAttribute("TK_Wheel_Levels") != null)
                                    {
                                        TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Levels.SelectedItem = Convert.ToInt32(wheelReader.GetAttribute("TK_Wheel_Levels"));
                                    }
                                    for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Levels.SelectedItem); i++)
                                    {
                                        foreach (SliderSettingItem wp in TKStart.now_fsc.wheelSettingControl1.Wheel_WrapPanel.Children)
                                        {
                                            if (wp.name == "TK_Wheel_level" + i.ToString())
                                            {
                                                wp.SetValue(wheelReader.GetAttribute("TK_Wheel_level" + i.ToString()));
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the TK_MODE2 text, the TKMODE2_NUM count and each TKMODE2_Channel{i} row's
        /// channel and threshold, the same attributes createSecondProgramXmlFile writes. Others
        /// goes to setOtherSettingControl.
        /// </summary>
        private void readSecondProgramXmlFile(XmlReader sub_reader)
        {
            XmlReader sub_reader1 = sub_reader.ReadSubtree();
            while (sub_reader1.Read())
            {
                if (sub_reader1.IsStartElement())
                {
                    switch (sub_reader1.Name)
                    {
                        case "Seconds":
                            XmlReader secondsReader = sub_reader1.ReadSubtree();
                            while (secondsReader.Read())
                            {
                                if (secondsReader.Name == "item")
                                {
                                    TKStart.now_fsc.secondProgramme1.TK_MODE2.Text = secondsReader.GetAttribute("TK_MODE2");
                                    if (secondsReader.GetAttribute("TKMODE2_NUM") != null)
                                    {
                                        TKStart.now_fsc.secondProgramme1.tkmode2_num_combobox.SelectedItem = Convert.ToInt32(secondsReader.GetAttribute("TKMODE2_NUM"));
                                    }
                                    for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.secondProgramme1.tkmode2_num_combobox.SelectedItem); i++)
                                    {
                                        foreach (ChannelSettingItem wp in TKStart.now_fsc.secondProgramme1.Second_WrapPanel.Children)
                                        {
                                            // The rows in Second_WrapPanel are named with the
                                            // "TKMODE2_Channel" prefix.
                                            if (wp.Name == "TKMODE2_Channel" + i.ToString())
                                            {
                                                wp.SetValue(secondsReader.GetAttribute("TKMODE2_Channel" + i.ToString()),
                                                    int.Parse(secondsReader.GetAttribute("TKMODE2_Threshold_Channel" + i.ToString())));
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case "Others":
                            setOtherSettingControl(sub_reader1, TKStart.now_fsc.Second_OtherSettingControl);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// MatrixButtonState carries its attribute on the element itself, so it is read directly
        /// without a subtree. RowSetting and ColumnSetting each set their count when present and
        /// then fill the rows named TK_Matrix_Row{i} or TK_Matrix_Column{i}.
        /// </summary>
        private void readMatrixSettingXmlFile(XmlReader sub_reader)
        {
            XmlReader sub_reader1 = sub_reader.ReadSubtree();
            while (sub_reader1.Read())
            {
                if (sub_reader1.IsStartElement())
                {
                    switch (sub_reader1.Name)
                    {
                        case "MatrixButtonState":
                            // The matrix function is restored by its text, whereas
                            // InitAllApplication chose its default by item.
                            TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Function.Text = sub_reader1.GetAttribute("TK_Matrix_Function");
                            break;
                        case "RowSetting":
                            XmlReader rowsReader = sub_reader1.ReadSubtree();
                            while (rowsReader.Read())
                            {
                                if (rowsReader.Name == "item")
                                {
                                    if (rowsReader.GetAttribute("TK_Matrix_Row_NUM") != null)
                                    {
                                        TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Row_NUM.SelectedItem = Convert.ToInt32(rowsReader.GetAttribute("TK_Matrix_Row_NUM"));
                                    }
                                    for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Row_NUM.SelectedItem); i++)
                                    {
                                        foreach (SliderSettingItem wp in TKStart.now_fsc.matrixRowSetting1.MatrixRow_WrapPanel.Children)
                                        {
                                            if (wp.name == "TK_Matrix_Row" + i.ToString())
                                            {
                                                wp.SetValue(rowsReader.GetAttribute("TK_Matrix_Row" + i.ToString()));
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case "ColumnSetting":
                            XmlReader columsReader = sub_reader1.ReadSubtree();
                            while (columsReader.Read())
                            {
                                if (columsReader.Name == "item")
                                {
                                    if (columsReader.GetAttribute("TK_Matrix_Column_NUM") != null)
                                    {
                                        TKStart.now_fsc.matrixColumnSetting1.TK_Matrix_Column_NUM.SelectedItem = Convert.ToInt32(columsReader.GetAttribute("TK_Matrix_Column_NUM"));
                                    }
                                    for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.matrixColumnSetting1.TK_Matrix_Column_NUM.SelectedItem); i++)
                                    {
                                        foreach (SliderSettingItem wp in TKStart.now_fsc.matrixColumnSetting1.MatrixColumes_WrapPanel.Children)
                                        {
                                            if (wp.name == "TK_Matrix_Column" + i.ToString())
                                            {
                                                wp.SetValue(columsReader.GetAttribute("TK_Matrix_Column" + i.ToString()));
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The IO item restores the function text, the port count and each TK_IOoutput_port{i} row.
        /// IOLED, UART and HighLevel each go to their OtherSettingControl through
        /// setOtherSettingControl.
        /// </summary>
        private void readOutputSettingXmlFile(XmlReader sub_reader)
        {
            XmlReader sub_reader1 = sub_reader.ReadSubtree();

            while (sub_reader1.Read())
            {
                if (sub_reader1.IsStartElement())
                {
                    switch (sub_reader1.Name)
                    {
                        case "IO":
                            XmlReader iOReader = sub_reader1.ReadSubtree();
                            while (iOReader.Read())
                            {
                                if (iOReader.Name == "item")
                                {
                                    TKStart.now_fsc.io_setting.TK_IOoutput_function.Text = iOReader.GetAttribute("TK_IOoutput_function");
                                    if (iOReader.GetAttribute("TK_IOoutput_NUM") != null)
                                    {
                                        TKStart.now_fsc.io_setting.TK_IOoutput_NUM.SelectedItem = Convert.ToInt32(iOReader.GetAttribute("TK_IOoutput_NUM"));
                                    }
                                    for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.io_setting.TK_IOoutput_NUM.SelectedItem); i++)
                                    {
                                        foreach (SliderSettingItem wp in TKStart.now_fsc.io_setting.IoSetting_WrapPanel.Children)
                                        {
                                            if (wp.name == "TK_IOoutput_port" + i.ToString())
                                            {
                                                wp.SetValue(iOReader.GetAttribute("TK_IOoutput_port" + i.ToString()));
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case "IOLED":
                            setOtherSettingControl(sub_reader1, TKStart.now_fsc.Output_IOLED_OtherSettingControl);
                            break;
                        case "UART":
                            setOtherSettingControl(sub_reader1, TKStart.now_fsc.Output_UART_OtherSettingControl);
                            break;
                        case "HighLevel":
                            setOtherSettingControl(sub_reader1, TKStart.now_fsc.Output_HighLevel_OtherSettingControl);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies one saved item to an OtherSettingControl by walking the control's own names
        /// rather than the file's attributes. Each known name receives its attribute value, or null
        /// when the file lacks it, and attributes the control does not know are ignored.
        /// </summary>
        private void setOtherSettingControl(XmlReader osReader, OtherSettingControl otherSettingControl)
        {
            XmlReader osReader1 = osReader.ReadSubtree();
            while (osReader1.Read())
            {
                if (osReader1.Name == "item")
                {
                    foreach (var pair in otherSettingControl.NameToInputControl)
                    {
                        otherSettingControl.SetSettingItem(pair.Key, osReader1.GetAttribute(pair.Key));
                    }
                }
            }
        }
        /// <summary>
        /// Builds the header at filept from the application's template in Configure\TKMHeaderFiles,
        /// reading and writing gb2312. Template lines are copied up to the first line that contains
        /// the marker, and that marker line is dropped. The generated defines for each visible
        /// settings slot are written in its place, then the rest of the template follows. Any
        /// exception inside the try, including those the builders throw after a failed check,
        /// returns -1; opening the template or the target file sits outside the try and throws to
        /// the caller.
        /// </summary>
        private int createFile(string filept)
        {
            StreamReader filea = new StreamReader(TKStart.exe_path
                + "\\Configure\\TKMHeaderFiles\\"
                + tKApplication.ApplicationHeaderFileName, Encoding.GetEncoding("gb2312"));
            // Create truncates a temp file left over from an earlier run, so none of its bytes
            // stay behind.
            FileStream fileb = new FileStream(filept, FileMode.Create);
            StreamWriter filec = new StreamWriter(fileb, Encoding.GetEncoding("gb2312"));
            try
            {
                string stra;
                while ((stra = filea.ReadLine()) != null)
                {
                    if (stra.Contains("%%%%%%%%%%"))
                    {
                        break;
                    }
                    // Each line is rewritten with a bare line feed, whatever line endings the
                    // template used.
                    filec.Write(stra + "\n");
                }

                // Slot 0 depends only on its own visibility. Slots 1 to 4 also require the chip
                // not to be flagged as pure-button, a flag the selection handler sets for the "按键"
                // tab.
                if (tKApplication.TKSettings[0].IsSettingVisuable)
                {
                    filec.Write(createButtonSetting());
                }
                if (!TKStart.tKChip.IsPureButtonApplication)
                {
                    if (tKApplication.TKSettings[1].IsSettingVisuable)
                    {
                        filec.Write(createHighLevelSetting());
                    }
                    if (tKApplication.TKSettings[2].IsSettingVisuable)
                    {
                        filec.Write(createSecondSetting());
                    }
                    if (tKApplication.TKSettings[3].IsSettingVisuable)
                    {
                        filec.Write(createMatrixSetting());
                    }
                    if (tKApplication.TKSettings[4].IsSettingVisuable)
                    {
                        filec.Write(createOutputSetting());
                    }
                }

                // Everything after the marker line follows the generated block unchanged.
                while ((stra = filea.ReadLine()) != null)
                {
                    filec.Write(stra + "\n");
                }

                return 0;
            }
            catch
            {
                return -1;
            }
            finally
            {
                // The finally block closes both files on success and on failure, so the temp file
                // can be copied or deleted afterwards.
                filea.Close();
                filec.Flush();
                filec.Close();
                fileb.Close();

            }
        }

        /// <summary>
        /// Returns the button defines: TK_NUM, the TK_Channel_Sel mask, one TK_Channel{i} and one
        /// TK_Threshold_Channel{i} per active row, then the other button settings. Thresholds are
        /// checked again against the first button item's range. On failure the key tab is selected,
        /// the row is marked and an exception aborts createFile. Each other setting passes through
        /// ValidateTextBox, which throws on bad input.
        /// </summary>
        private string createButtonSetting()
        {
            StringBuilder SBCreate = new StringBuilder();
            List<TKSettingItem> channels = (tKApplication.TKSettings[0] as TKButtonSetting).Buttons;

            SBCreate.Append("#define  TK_NUM  " + ((int)TKStart.now_fsc.touch_setting.cb_count.SelectedItem).ToString());
            SBCreate.Append("        /*" + channels[0].Comment + "*/" + "\n");
            SBCreate.Append("\n");

            SBCreate.Append(createTK_reg_TKSEL());

            for (int i = 0; i < (int)TKStart.now_fsc.touch_setting.cb_count.SelectedItem; i++)
            {
                SBCreate.Append("#define  TK_Channel" + i.ToString() + "  " + ItemDict.my_dict["TK_Channel" + i.ToString()]);
                if (i == 0)
                {
                    // On a chip with 16 channels, the first channel line gets the comment
                    // TK0--TK15.
                    SBCreate.Append("          /*TK0--TK" + (TKStart.tKChip.TKChannelNumber - 1).ToString() + "  可重复定义 不同门限*/");
                }
                SBCreate.Append("\n");
            }

            SBCreate.Append("\n");
            SBCreate.Append("\n");

            for (int i = 0; i < (int)TKStart.now_fsc.touch_setting.cb_count.SelectedItem; i++)
            {
                // An empty threshold fails the Length test, so Convert.ToInt32 is never reached
                // for it. Non-numeric text makes Convert.ToInt32 throw before the row can be
                // marked.
                if (ItemDict.my_dict["TK_Threshold_Channel" + i.ToString()].Length > 0 &&
                    Convert.ToInt32(ItemDict.my_dict["TK_Threshold_Channel" + i.ToString()]) >= channels[0].MinimumText &&
                    Convert.ToInt32(ItemDict.my_dict["TK_Threshold_Channel" + i.ToString()]) <= channels[0].MaximumText)
                {
                    SBCreate.Append("#define  TK_Threshold_Channel" + i.ToString() + "  " + ItemDict.my_dict["TK_Threshold_Channel" + i.ToString()]);
                    // Only the first threshold line carries the range comment; for example, a
                    // range of 0 to 1000 is written as 0--1000.
                    if (i == 0)
                    {
                        SBCreate.Append("          /*视具体情况而定 " + channels[0].MinimumText.ToString() + "--" + channels[0].MaximumText.ToString() + "*/");
                    }
                }
                else
                {
                    // tab_key is selected before the throw so that the row marked by SetError is
                    // on screen.
                    TKStart.now_fsc.tc_setting.SelectedItem = TKStart.now_fsc.tab_key;
                    foreach (ChannelSettingItem wp in TKStart.now_fsc.touch_setting.Channel_WrapPanel.Children)
                    {
                        if (wp.Name == "TK_Channel" + i.ToString())
                        {
                            wp.SetError();
                        }
                    }
                    throw new Exception("生成头文件出错。");
                }
                SBCreate.Append("\n");
            }
            SBCreate.Append("\n");


            var nameToTextBoxRange = TKStart.now_fsc.Button_OtherSettingControl.NameToTextBoxRange;
            var nameToComment = TKStart.now_fsc.Button_OtherSettingControl.NameToComment;

            var nameToInputControl = TKStart.now_fsc.Button_OtherSettingControl.NameToInputControl;
            var nameToValue = TKStart.now_fsc.Button_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[0] as TKButtonSetting).Others);
            foreach (var item in nameToValue)
            {
                string name = item.Key;
                string value = item.Value;
                ValidateTextBox(name, value, nameToInputControl, nameToTextBoxRange);

                // TK_Press_timeout1 and TK_Press_timeout2 form a single define. The first writes
                // "#define  TK_Press_timeout  (v1*" and the second closes it with "v2)" and the
                // comment, so values 10 and 100 give (10*100). The line is only well formed when
                // timeout1 is enumerated before timeout2. Replace strips every "1" from the name.
                if (name == "TK_Press_timeout1")
                {
                    SBCreate.Append("#define  " + name.Replace("1", "") + "  (" + value + "*");
                }
                else if (name == "TK_Press_timeout2")
                {
                    SBCreate.Append(value + ")");
                    SBCreate.Append("            /*" + nameToComment[name] + "*/" + "\n");
                }
                else if (name == "TK_Threshold_release")
                {
                    // The release threshold is multiplied by 10 and truncated: "2.5" gives 25 and
                    // "2.57" also gives 25. double.Parse uses the current culture, so the decimal
                    // separator follows it.
                    SBCreate.Append("#define  " + name + "  " + ((int)(double.Parse(value) * 10)).ToString());
                    SBCreate.Append("            /*" + nameToComment[name] + "*/" + "\n");
                }
                else if (name == "MU01_TK_Mode0_nokeytoswitch_time")
                {
                    // MU01 and MU02 join into one TK_Mode0_nokeytoswitch_time product, in the same
                    // way as the press timeout.
                    SBCreate.Append("#define  TK_Mode0_nokeytoswitch_time  (" + value + "*");
                }
                else if (name == "MU02_TK_Mode0_nokeytoswitch_time")
                {
                    SBCreate.Append(value + ")");
                    SBCreate.Append("            /*" + nameToComment[name] + "*/" + "\n");
                }
                else
                {
                    // nameToComment must hold every name that reaches this branch, or the lookup
                    // throws.
                    SBCreate.Append("#define  " + name + "  " + value);
                    SBCreate.Append("          /*" + nameToComment[name] + "*/" + "\n");
                }
            }
            SBCreate.Append("\n");
            SBCreate.Append("\n");
            return SBCreate.ToString();
        }

        /// <summary>
        /// Returns the slider defines and then the wheel defines: function text, level count, poles
        /// text and one level value from my_dict per level, with comments from items 0 to 2 of
        /// SliderSetting and WheelSetting. Empty poles text records ErrorControl through
        /// ValidateText and throws.
        /// </summary>
        private string createHighLevelSetting()
        {
            StringBuilder SBCreate = new StringBuilder();
            List<TKSettingItem> sliders = (tKApplication.TKSettings[1] as TKHighLevelSetting).SliderSetting;
            List<TKSettingItem> wheels = (tKApplication.TKSettings[1] as TKHighLevelSetting).WheelSetting;

            SBCreate.Append("\n");
            SBCreate.Append("#define  " + TKStart.now_fsc.sliderSettingControl1.TK_Slider_Function.Name + "  "
                + TKStart.now_fsc.sliderSettingControl1.TK_Slider_Function.Text);
            SBCreate.Append("            /* " + sliders[0].Comment + "*/" + "\n");
            SBCreate.Append("#define  " + TKStart.now_fsc.sliderSettingControl1.TK_Slider_Levels.Name + "  "
                + (Convert.ToInt32(TKStart.now_fsc.sliderSettingControl1.TK_Slider_Levels.SelectedItem).ToString()));
            SBCreate.Append("           /*" + sliders[1].Comment + "*/" + "\n");
            if (!ValidateText(TKStart.now_fsc.sliderSettingControl1.TK_Slider_poles_setting))
            {
                throw new Exception("生成高级设置出错。");
            }
            SBCreate.Append("#define  " + TKStart.now_fsc.sliderSettingControl1.TK_Slider_poles_setting.Name + "  "
                + TKStart.now_fsc.sliderSettingControl1.TK_Slider_poles_setting.Text);
            SBCreate.Append("          /*" + sliders[2].Comment + "*/" + "\n");
            SBCreate.Append("\n");
            // With 3 levels selected this emits TK_Slider_level0 to TK_Slider_level2. A null
            // selection converts to 0 and emits none.
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.sliderSettingControl1.TK_Slider_Levels.SelectedItem); i++)
            {
                SBCreate.Append("#define  TK_Slider_level" + i.ToString() + "  "
                    + ItemDict.my_dict["TK_Slider_level" + i.ToString()] + "\n");
            }
            SBCreate.Append("\n");

            SBCreate.Append("#define  " + TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Function.Name + "  "
                + TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Function.Text);
            SBCreate.Append("            /*" + wheels[0].Comment + "*/" + "\n");
            SBCreate.Append("#define  " + TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Levels.Name + "  "
                + (Convert.ToInt32(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Levels.SelectedItem).ToString()));
            SBCreate.Append("            /*" + wheels[1].Comment + "*/" + "\n");
            if (!ValidateText(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_poles_setting))
            {
                throw new Exception("生成高级设置出错。");
            }
            SBCreate.Append("#define  " + TKStart.now_fsc.wheelSettingControl1.TK_Wheel_poles_setting.Name + "  "
                + TKStart.now_fsc.wheelSettingControl1.TK_Wheel_poles_setting.Text);
            SBCreate.Append("            /*" + wheels[2].Comment + "*/" + "\n");
            SBCreate.Append("\n");
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.wheelSettingControl1.TK_Wheel_Levels.SelectedItem); i++)
            {
                SBCreate.Append("#define  TK_Wheel_level" + i.ToString() + "  "
                    + ItemDict.my_dict["TK_Wheel_level" + i.ToString()] + "\n");
            }
            SBCreate.Append("\n");

            return SBCreate.ToString();
        }

        /// <summary>
        /// Returns TK_MODE2, TKMODE2_NUM, one TKMODE2_Channel{i} and one
        /// TKMODE2_Threshold_Channel{i} per selected channel, then the other second-programme
        /// settings. A threshold outside the range of Seconds[1] selects the second tab, marks the
        /// row and throws, which aborts createFile.
        /// </summary>
        private string createSecondSetting()
        {
            StringBuilder SBCreate = new StringBuilder();
            List<TKSettingItem> seconds = (tKApplication.TKSettings[2] as TKSecondSetting).Seconds;

            SBCreate.Append("#define  " + TKStart.now_fsc.secondProgramme1.TK_MODE2.Name + "  " + TKStart.now_fsc.secondProgramme1.TK_MODE2.Text);
            SBCreate.Append("          /*" + seconds[0].Comment + "*/" + "\n");
            SBCreate.Append("#define  TKMODE2_NUM  " + ((int)TKStart.now_fsc.secondProgramme1.tkmode2_num_combobox.SelectedItem).ToString());
            SBCreate.Append("          /*" + seconds[1].Comment + "*/" + "\n");
            SBCreate.Append("                                      /*可以在低功耗的应用时启用 在休眠时启用模式二仅扫描一个通道以节省电量*/" + "\n");

            for (int i = 0; i < (int)TKStart.now_fsc.secondProgramme1.tkmode2_num_combobox.SelectedItem; i++)
            {
                SBCreate.Append("#define  TKMODE2_Channel" + i.ToString() + "  " + ItemDict.my_dict["TKMODE2_Channel" + i.ToString()]);
                if (i == 0)
                {
                    SBCreate.Append("          /*TK0--TK" + (TKStart.tKChip.TKChannelNumber - 1).ToString() + "  可重复定义 不同门限*/");
                }
                SBCreate.Append("\n");
            }
            SBCreate.Append("\n");

            for (int i = 0; i < (int)TKStart.now_fsc.secondProgramme1.tkmode2_num_combobox.SelectedItem; i++)
            {
                // The range comes from Seconds[1], the same item that verifyConfig uses for these
                // rows. An empty value fails before any conversion.
                if (ItemDict.my_dict["TKMODE2_Threshold_Channel" + i.ToString()].Length > 0 &&
                    Convert.ToInt32(ItemDict.my_dict["TKMODE2_Threshold_Channel" + i.ToString()]) >= seconds[1].MinimumText &&
                    Convert.ToInt32(ItemDict.my_dict["TKMODE2_Threshold_Channel" + i.ToString()]) <= seconds[1].MaximumText)
                {
                    SBCreate.Append("#define  TKMODE2_Threshold_Channel" + i.ToString() + "  " + ItemDict.my_dict["TKMODE2_Threshold_Channel" + i.ToString()]);
                    if (i == 0)
                    {
                        SBCreate.Append("          /*视具体情况而定 " + seconds[1].MinimumText.ToString() + "--" + seconds[1].MaximumText.ToString() + "*/");
                    }
                }
                else
                {
                    TKStart.now_fsc.tc_setting.SelectedItem = TKStart.now_fsc.tab_second;
                    foreach (ChannelSettingItem wp in TKStart.now_fsc.secondProgramme1.Second_WrapPanel.Children)
                    {
                        if (wp.Name == "TKMODE2_Channel" + i.ToString())
                        {
                            wp.SetError();
                        }
                    }
                    throw new Exception("生成二次规划出错。");
                }
                SBCreate.Append("\n");
            }
            SBCreate.Append("\n");

            var nameToTextBoxRange = TKStart.now_fsc.Second_OtherSettingControl.NameToTextBoxRange;
            var nameToComment = TKStart.now_fsc.Second_OtherSettingControl.NameToComment;

            var nameToInputControl = TKStart.now_fsc.Second_OtherSettingControl.NameToInputControl;
            var nameToValue = TKStart.now_fsc.Second_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[2] as TKSecondSetting).Others);
            foreach (var item in nameToValue)
            {
                string name = item.Key;
                string value = item.Value;
                ValidateTextBox(name, value, nameToInputControl, nameToTextBoxRange);

                if (name == "TK_Md2_Threshold_release")
                {
                    // Scaled by 10 and truncated like TK_Threshold_release, so "1.5" gives 15.
                    SBCreate.Append("#define  " + name + "  " + ((int)(double.Parse(value) * 10)).ToString());
                    SBCreate.Append("            /*" + nameToComment[name] + "*/" + "\n");
                }
                else
                {
                    SBCreate.Append("#define  " + name + "  " + value);
                    SBCreate.Append("          /*" + nameToComment[name] + "*/" + "\n");
                }
            }

            return SBCreate.ToString();
        }

        /// <summary>
        /// Returns the matrix function, the row count and row values, then the column count and
        /// column values. The first row line and first column line each carry a comment from 2 to
        /// the chip's channel count, for example 2--16 for 16 channels. Nothing here is validated.
        /// </summary>
        private string createMatrixSetting()
        {
            StringBuilder SBCreate = new StringBuilder();
            List<TKSettingItem> matrixButtonStates = (tKApplication.TKSettings[3] as TKMatrixSetting).MatrixButtonState;

            SBCreate.Append("\n");
            SBCreate.Append("#define  " + TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Function.Name + "  " +
                TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Function.Text);
            SBCreate.Append("            /* " + matrixButtonStates[0].Comment + "*/" + "\n");


            SBCreate.Append("#define  " + TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Row_NUM.Name + "  " +
                Convert.ToInt32(TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Row_NUM.SelectedItem).ToString() + "\n");
            SBCreate.Append("\n");
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.matrixRowSetting1.TK_Matrix_Row_NUM.SelectedItem); i++)
            {
                SBCreate.Append("#define  TK_Matrix_Row" + i.ToString() + "  "
                    + ItemDict.my_dict["TK_Matrix_Row" + i.ToString()]);
                if (i == 0)
                {
                    SBCreate.Append("          /*2--" + TKStart.tKChip.TKChannelNumber.ToString() + "*/");
                }
                SBCreate.Append("\n");
            }
            SBCreate.Append("\n");

            SBCreate.Append("#define  " + TKStart.now_fsc.matrixColumnSetting1.TK_Matrix_Column_NUM.Name + "  " +
                Convert.ToInt32(TKStart.now_fsc.matrixColumnSetting1.TK_Matrix_Column_NUM.SelectedItem).ToString() + "\n");
            SBCreate.Append("\n");
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.matrixColumnSetting1.TK_Matrix_Column_NUM.SelectedItem); i++)
            {
                SBCreate.Append("#define  TK_Matrix_Column" + i.ToString() + "  "
                    + ItemDict.my_dict["TK_Matrix_Column" + i.ToString()]);
                if (i == 0)
                {
                    SBCreate.Append("          /*2--" + TKStart.tKChip.TKChannelNumber.ToString() + "*/");
                }
                SBCreate.Append("\n");
            }

            return SBCreate.ToString();
        }
        /// <summary>
        /// Returns the IO output defines, then the IO-LED, UART and high-level settings, each
        /// checked through ValidateTextBox first. The port defines go into SBCreate while the
        /// matching trise defines collect in SBCreateTrise and are appended afterwards, so all port
        /// lines come before all trise lines.
        /// </summary>
        private string createOutputSetting()
        {
            StringBuilder SBCreate = new StringBuilder();
            List<TKSettingItem> io_Settings = (tKApplication.TKSettings[4] as TKOutputSetting).Io;

            SBCreate.Append("#define  " + TKStart.now_fsc.io_setting.TK_IOoutput_function.Name + "  " +
                TKStart.now_fsc.io_setting.TK_IOoutput_function.Text);
            SBCreate.Append("          /*" + io_Settings[0].Comment + "*/\n");
            SBCreate.Append("#define  " + TKStart.now_fsc.io_setting.TK_IOoutput_NUM.Name + "  " +
                TKStart.now_fsc.io_setting.TK_IOoutput_NUM.SelectedItem?.ToString());
            SBCreate.Append("           /*" + io_Settings[1].Comment + "*/" + "\n");
            SBCreate.Append("\n");

            string SBCreateTrise = "";
            for (int i = 0; i < Convert.ToInt32(TKStart.now_fsc.io_setting.TK_IOoutput_NUM.SelectedItem); i++)
            {
                string portIOValue = ItemDict.my_dict["TK_IOoutput_port" + i.ToString()];
                SBCreate.Append("#define  TK_IOoutput_port" + i.ToString() + "  " + portIOValue);
                // The trise value inserts T at index 2 of the port value, so a port value of "PA3"
                // would become "PAT3". A value shorter than two characters makes Insert throw.
                SBCreateTrise += "#define  TK_IOoutput_trise" + i.ToString() + "  " + portIOValue.Insert(2, "T");
                if (i == 0)
                {
                    SBCreate.Append("          /*PA PB PC  Any bit*/");
                    SBCreateTrise += "          /*PA PB PC  TRISE bit*/";
                }
                SBCreate.Append("\n");
                SBCreateTrise += "\n";
            }
            SBCreate.Append("\n");
            SBCreate.Append(SBCreateTrise);
            SBCreate.Append("\n");

            var nameToTextBoxRange = TKStart.now_fsc.Output_IOLED_OtherSettingControl.NameToTextBoxRange;
            var nameToComment = TKStart.now_fsc.Output_IOLED_OtherSettingControl.NameToComment;

            var nameToInputControl = TKStart.now_fsc.Output_IOLED_OtherSettingControl.NameToInputControl;

            var nameToValue1 = TKStart.now_fsc.Output_IOLED_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[4] as TKOutputSetting).IoLED);
            foreach (var item in nameToValue1)
            {
                string name = item.Key;
                string value = item.Value;
                ValidateTextBox(name, value, nameToInputControl, nameToTextBoxRange);
                SBCreate.Append("#define  " + name + "  " + value);
                SBCreate.Append("          /*" + nameToComment[name] + "*/" + "\n");
            }
            SBCreate.Append("\n");


            nameToTextBoxRange = TKStart.now_fsc.Output_UART_OtherSettingControl.NameToTextBoxRange;
            nameToComment = TKStart.now_fsc.Output_UART_OtherSettingControl.NameToComment;
            nameToInputControl = TKStart.now_fsc.Output_UART_OtherSettingControl.NameToInputControl;
            var nameToValue2 = TKStart.now_fsc.Output_UART_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[4] as TKOutputSetting).Uart);

            foreach (var item in nameToValue2)
            {
                string name = item.Key;
                string value = item.Value;
                ValidateTextBox(name, value, nameToInputControl, nameToTextBoxRange);

                if (name == "TK_UARToutput_Stopbit")
                {
                    // A stop bit of "1.5" is written as 3, matching the 1,2,3(1.5) comment; any
                    // other value passes through unchanged.
                    if (value == "1.5")
                    {
                        SBCreate.Append("#define  " + name + "  " + (3).ToString() + "          /* 1,2,3(1.5) */ " + "\n");
                    }
                    else
                    {
                        SBCreate.Append("#define  " + name + "  " + value + "          /* 1,2,3(1.5) */ " + "\n");
                    }
                }
                else
                {
                    SBCreate.Append("#define  " + name + "  " + value);
                    SBCreate.Append("          /*" + nameToComment[name] + "*/" + "\n");
                }
            }
            SBCreate.Append("\n");

            nameToTextBoxRange = TKStart.now_fsc.Output_HighLevel_OtherSettingControl.NameToTextBoxRange;
            nameToComment = TKStart.now_fsc.Output_HighLevel_OtherSettingControl.NameToComment;
            nameToInputControl = TKStart.now_fsc.Output_HighLevel_OtherSettingControl.NameToInputControl;
            var nameToValue3 = TKStart.now_fsc.Output_HighLevel_OtherSettingControl.GetNameToValue((tKApplication.TKSettings[4] as TKOutputSetting).HighLevel);

            foreach (var item in nameToValue3)
            {
                string name = item.Key;
                string value = item.Value;
                ValidateTextBox(name, value, nameToInputControl, nameToTextBoxRange);
                // The MU01 and MU02 pair joins into one product define, as in createButtonSetting.
                if (name == "MU01_TK_Mode0_nokeytoswitch_time")
                {
                    SBCreate.Append("#define  TK_Mode0_nokeytoswitch_time  (" + value + "*");
                }
                else if (name == "MU02_TK_Mode0_nokeytoswitch_time")
                {
                    SBCreate.Append(value + ")");
                    SBCreate.Append("            /*" + nameToComment[name] + "*/" + "\n");
                }
                else
                {
                    SBCreate.Append("#define  " + name + "  " + value);
                    SBCreate.Append("          /*" + nameToComment[name] + "*/" + "\n");
                }
            }

            SBCreate.Append("\n" + "\n");


            return SBCreate.ToString();
        }

        /// <summary>
        /// Splits the selected channels into two 8-bit masks. Channels 0 to 7 set bit j of
        /// TK_reg_TKSELL, channels 8 to 15 set bit j-8 of TK_reg_TKSELH, and channels from 16 up
        /// are left out. The number is the channel text after its first two characters. For TK3 and
        /// TK9 this gives 0x08 and 0x02, and a repeated channel sets its bit only once.
        /// </summary>
        private string createTK_reg_TKSELLAndTK_reg_TKSELH()
        {
            StringBuilder SBCreate = new StringBuilder();
            int regl = 0;
            int regh = 0;
            List<int> listMin = new List<int>();
            List<int> listMax = new List<int>();

            for (int i = 0; i < (int)TKStart.now_fsc.touch_setting.cb_count.SelectedItem; i++)
            {
                int j = int.Parse(ItemDict.my_dict["TK_Channel" + i.ToString()].Substring(2));
                if (j < 8)//0-7
                {
                    if (!listMin.Contains(j))
                    {
                        regl += (int)Math.Pow(2, j);
                    }
                    listMin.Add(j);
                }
                else if (j < 16)//8-15
                {
                    if (!listMax.Contains(j))
                    {
                        regh += (int)Math.Pow(2, j - 8);
                    }
                    listMax.Add(j);
                }
            }

            SBCreate.Append("#define  TK_reg_TKSELL  0x" + regl.ToString("X").PadLeft(2, '0'));
            SBCreate.Append("\n");
            SBCreate.Append("#define  TK_reg_TKSELH  0x" + regh.ToString("X").PadLeft(2, '0'));
            SBCreate.Append("\n");
            SBCreate.Append("\n");

            return SBCreate.ToString();
        }
        /// <summary>
        /// Builds TK_Channel_Sel as one mask with bit j set for each selected channel TKj, padded
        /// to eight hex digits. TK3, TK5 and TK3 again give 8 + 32 = 40, written 0x00000028; the
        /// listMin check stops a repeated channel from adding its bit twice. int.Parse throws when
        /// the text after the first two characters is not a number.
        /// </summary>
        private string createTK_reg_TKSEL()
        {
            StringBuilder SBCreate = new StringBuilder();
            int regs = 0;
            List<int> listMin = new List<int>();

            for (int i = 0; i < (int)TKStart.now_fsc.touch_setting.cb_count.SelectedItem; i++)
            {
                int j = int.Parse(ItemDict.my_dict["TK_Channel" + i.ToString()].Substring(2));
                if (!listMin.Contains(j))
                {
                    regs += (int)Math.Pow(2, j);
                }
                listMin.Add(j);
            }
            SBCreate.Append("#define  TK_Channel_Sel  0x" + regs.ToString("X").PadLeft(8, '0'));
            SBCreate.Append("\n");
            SBCreate.Append("\n");
            return SBCreate.ToString();
        }

        /// <summary>
        /// 生成头文件时，验证输入的文本框
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="nameToInputControl"></param>
        /// <param name="nameToRange"></param>
        private void ValidateTextBox(string name,
                                                string value,
                                                Dictionary<string, Tuple<string, Control>> nameToInputControl,
                                                Dictionary<string, Tuple<int, int>> nameToRange)
        {
            // Applies the same checks as ValidateTextBoxBySaveXml, but a failure throws instead of
            // returning false. The header builder stops mid-string, createFile returns -1, and
            // ErrorControl has already been set by ValidateText or ValidateDigit for
            // ShowErrorControl.
            if (nameToInputControl[name].Item2 is TextBox)
            {
                if (nameToRange[name].Item1 == 0 && nameToRange[name].Item2 == 0)
                {
                    if (!ValidateText(nameToInputControl[name].Item2 as TextBox))
                    {
                        throw new Exception("生成头文件出错。");
                    }
                }
                else
                {
                    if (!ValidateDigit(nameToInputControl[name].Item2 as TextBox,
                    value,
                    nameToRange[name].Item1,
                    nameToRange[name].Item2))
                    {
                        throw new Exception("生成头文件出错。");
                    }
                }
            }
        }

        #region ValidateAndShowErrorPage
        /// <summary>
        /// Holds the text box of the most recent failed check; ShowErrorControl consumes it and
        /// resets it to null.
        /// </summary>
        private Control ErrorControl;

        /// <summary>
        /// ShowControl raises this on the UI dispatcher with ErrorControl, and the constructor
        /// subscribes ConfigMainControl_setFocus to it.
        /// </summary>
        public event SetFocus setFocus;

        /// <summary>
        /// Empty text fails and is recorded as ErrorControl; text made only of whitespace passes.
        /// </summary>
        private bool ValidateText(TextBox textbox)
        {
            if (textbox.Text == "")
            {
                ErrorControl = textbox;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fails when nothing is selected. Unlike the text checks, it leaves ErrorControl
        /// unchanged.
        /// </summary>
        private bool ValidateComBoxText(ComboBox combox)
        {
            if (combox.SelectedItem == null)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Requires non-empty text in the box, and a value that parses as an integer within
        /// min..max inclusive; a "0x" prefix selects hex. With min 0 and max 255, "0xFF" parses to
        /// 255 and passes, "256" fails, and "12a" throws inside and fails. A null value also fails
        /// through the catch. Every failure records the text box as ErrorControl.
        /// </summary>
        private bool ValidateDigit(TextBox textbox, string value, int min, int max)
        {
            if (textbox.Text == "")
            {
                ErrorControl = textbox;
                return false;
            }
            try
            {
                int temp;
                if (value.StartsWith("0x"))
                {
                    temp = Convert.ToInt32(value, 16);
                }
                else
                {
                    temp = Convert.ToInt32(value);
                }

                if (temp < min || temp > max)
                {
                    ErrorControl = textbox;
                    return false;
                }
            }
            catch
            {
                ErrorControl = textbox;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Selects the tab that holds ErrorControl at once. A worker thread then waits 100 ms and
        /// posts the focus-and-select call through the dispatcher. ErrorControl is cleared right
        /// after the thread starts, because the thread already holds its own reference; nothing
        /// happens when no check recorded a control.
        /// </summary>
        private void ShowErrorControl()
        {
            if (ErrorControl != null)
            {
                ShowTab(ErrorControl);
                Thread thread = new Thread(ShowControl);
                thread.Start(ErrorControl);
                ErrorControl = null;
            }
        }

        private void ConfigMainControl_setFocus(TextBox textbox)
        {
            // Focusing the box and selecting all of its text lets the next keystroke replace the
            // rejected value.
            textbox.Focus();
            textbox.SelectAll();
        }

        /// <summary>
        /// Runs on the worker thread. ErrorControl is only ever assigned text boxes, which matches
        /// the TextBox parameter of the SetFocus delegate invoked here.
        /// </summary>
        private void ShowControl(object control)
        {
            //没有这段代码，在打开一个界面时会报错
            Thread.Sleep(100);

            this.Dispatcher.BeginInvoke(setFocus, control);
        }

        /// <summary>
        /// Walks up from the control to select the tab that contains it. A non-grid element simply
        /// recurses to its visual parent, and a grid that has a visual parent keeps climbing. A
        /// grid with no visual parent belongs to content that is not in the visual tree, as with
        /// the content of a WPF tab that is not selected. In that case its logical Parent is used,
        /// and a TabItem parent is selected. The type tests compare full type names, so subclasses
        /// of Grid or TabItem do not match.
        /// </summary>
        private void ShowTab(DependencyObject control)
        {
            //如果获取的是网格，有可能是tabitem里面直接return，也有可能是grid里面return
            if (control.GetType().ToString() == "System.Windows.Controls.Grid")
            {
                var parentobject = VisualTreeHelper.GetParent(control);
                //为空表示已经是顶层控件
                if (parentobject == null)
                {
                    //如果是顶层控件，先获取其父容器
                    parentobject = (control as Grid).Parent;
                    if (parentobject != null && parentobject.GetType().ToString() == "System.Windows.Controls.TabItem")
                    {
                        (parentobject as TabItem).IsSelected = true;
                    }
                }
                else
                {
                    if (parentobject.GetType().ToString() == "System.Windows.Controls.TabItem")
                    {
                        (VisualTreeHelper.GetParent(control) as TabControl).SelectedItem = (TabItem)control;
                        return;
                    }
                    var parent = VisualTreeHelper.GetParent(control);
                    ShowTab(parent);
                    return;
                }
            }
            else
            {
                // When no such grid is met, the walk ends at the root of the visual tree without
                // selecting anything.
                if (VisualTreeHelper.GetParent(control) != null)
                {
                    var parent = VisualTreeHelper.GetParent(control);
                    ShowTab(parent);
                }
            }
        }

        #endregion ValidateAndShowErrorPage

        /// <summary>
        /// SelectionChanged bubbles, so selection changes in combo boxes inside the tabs also
        /// arrive here, and the Source test lets only tab-control changes through. The handler
        /// flags the chip as pure-button for the "按键" tab and makes the tab's application current
        /// by matching ApplicationName to the header. It then refreshes the pins and rebuilds the
        /// chip's name-to-setting map.
        /// </summary>
        private void btnControl_TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                if (btnControl_TabControl.SelectedItem != null)
                {
                    TabItem tab = btnControl_TabControl.SelectedItem as TabItem;
                    if (tab.Header.ToString() == "按键")
                    {
                        TKStart.tKChip.IsPureButtonApplication = true;
                    }
                    else
                    {
                        TKStart.tKChip.IsPureButtonApplication = false;
                    }
                    foreach (TKApplication application in Application_FiveSetting_dic.Keys)
                    {
                        // The header text is the only link back to the application, so if two
                        // applications shared a name, the last one enumerated would become
                        // current.
                        if (application.ApplicationName == tab.Header.ToString())
                        {
                            TKStart.now_fsc = Application_FiveSetting_dic[application];
                            TKStart.tKChip.SelectedTKApplication = application;
                            this.tKApplication = TKStart.tKChip.SelectedTKApplication;
                        }
                    }
                    TKDebugManage.PinControl.InitPin();
                    TKStart.tKChip.ClearNameToTKSetting();
                    TKStart.tKChip.CreateNameToTkSettingItem();
                }
            }
        }
    }
}

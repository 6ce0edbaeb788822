/*
 * Runs a three-step wizard by swapping StepOneControl, StepTwoControl and StepThreeControl in
 * Interactive_Step_grid according to the static TKInteractive.Interactive_Now_State, and restyles
 * the step images, labels and next button to match. The steps share one SelfAdaptionDebug
 * singleton and one Debugger. A single DebugStartControl is moved into the start panel of
 * whichever of steps two and three is shown. Status text from that control and from step two is
 * forwarded through setstatusmsg and setoutmsg. The next button advances one step or, once its
 * text reads 生成固件, asks step three to generate the project; the back button goes back one step.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TKControlLibrary.TKDebugManage;
using TKControlLibrary.TKDebugControl;
using TKChipClassLibrary;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// InteractiveMainControl.xaml 的交互逻辑
    /// </summary>
    public partial class InteractiveMainControl : UserControl
    {
        /// <summary>
        /// The same instance that ChannelSettingItem_Interactive writes thresholds into, handed to
        /// steps two and three.
        /// </summary>
        private SelfAdaptionDebug selfAdaptionDebug = SelfAdaptionDebug.GetInstance();
        private Debugger debugger = new Debugger();
        /// <summary>
        /// One instance per control; it is moved between the start panels of step two and step
        /// three rather than duplicated.
        /// </summary>
        private DebugStartControl interactiveStartControl;
        private SerialComm comm;
        private StepOneControl stepOne;
        private StepTwoControl stepTwo;
        private StepThreeControl stepThree;
        public delegate void SetStatusMsg(string str);
        public event SetStatusMsg setstatusmsg;
        public delegate void SetInteractiveMsg(string str);
        public event SetInteractiveMsg setoutmsg;

        /// <summary>
        /// The start control's message handler is attached before InteractiveInit, so any message
        /// raised there is already forwarded. Init then shows the step for the current state, and
        /// SetInit loads chip defaults. Because Init reads the static state, a new control opens at
        /// whatever step that state already holds.
        /// </summary>
        public InteractiveMainControl()
        {
            InitializeComponent();
            interactiveStartControl = new DebugStartControl();
            stepOne = new StepOneControl(this);
            stepTwo = new StepTwoControl(selfAdaptionDebug, debugger);
            stepTwo.setstartmsg += new StepTwoControl.Setstartmsg(SetStatusMsgFunc);
            stepThree = new StepThreeControl(selfAdaptionDebug, debugger);
            interactiveStartControl.setstartmsg += new DebugStartControl.Setstartmsg(SetStatusMsgFunc);
            interactiveStartControl.InteractiveInit(comm,debugger);
            Init();

            SetInit();
        }
        public void SetInit()
        {
            stepOne.Init();
            int chip_init_value;
            // Reads the first button setting of the chip's first application choice; if
            // TKSettings[0] is not a TKButtonSetting, the as cast gives null and the Buttons
            // access throws. A DefaultValue that does not parse leaves chip_init_value at 0.
            int.TryParse((TKStart.tKChip.ApplicationChoice[0].TKSettings[0] as TKButtonSetting).Buttons[0].DefaultValue, out chip_init_value);
            List<TKSettingItem> buttons = (TKStart.tKChip.ApplicationChoice[0].TKSettings[0] as TKButtonSetting).Buttons;
            stepTwo.InitDefaultValue(buttons[0].DefaultThresholdValue, buttons[0].MinimumText, buttons[0].MaximumText);
            int chipchannels = TKStart.tKChip.TKChannelNumber;
            // The TK_Channel prefix is the one ChannelSettingItem_Interactive checks before it
            // records a threshold by channel number.
            stepTwo.Init("触控按键个数", "TK_Channel", chipchannels, chip_init_value, ComputeLocationPorts());
            stepTwo.imageInit();
            
            

        }
        /// <summary>
        /// Lets a caller redraw step two's image without rerunning SetInit.
        /// </summary>
        public void InitStepTwoImage()
        {
            stepTwo.imageInit();
        }

        /// <summary>
        /// Raises only setoutmsg, while SetStatusMsgFunc raises both events. Each raise is guarded
        /// because an event with no subscribers is null.
        /// </summary>
        public void OutputMsg(string str)
        {
            if (setoutmsg != null)
            {
                setoutmsg(str);
            }
        }

        void SetStatusMsgFunc(string str)
        {
            if (setstatusmsg != null)
            {
                setstatusmsg(str);
            }
            if (setoutmsg!=null)
            {
                setoutmsg(str);
            }
        }
        /// <summary>
        /// Sizes the array from Keys.Count, then copies the keys in the dictionary's enumeration
        /// order: keys A and B give [A, B], and an empty dictionary gives an empty array.
        /// </summary>
        public string[] ComputeLocationPorts()
        {
            string[] ports2 = new string[TKStart.tKChipItem.dicLocation.Keys.Count];
            int i = 0;
            foreach (string key in TKStart.tKChipItem.dicLocation.Keys)
            {
                ports2[i] = key;
                i++;
            }
            return ports2;
        }
        /// <summary>
        /// Any state other than One or Two shows step three.
        /// </summary>
        public  void Init()
        {
            if (TKInteractive.Interactive_Now_State== TKInteractive.InteractiveState.One)
            {
                Interactive_Step_grid.Children.Add(stepOne);
                
            }
            else if (TKInteractive.Interactive_Now_State == TKInteractive.InteractiveState.Two)
            {
               
                Interactive_Step_grid.Children.Add(stepTwo);
            }
            else
            {
                
                Interactive_Step_grid.Children.Add(stepThree);

            }  
        }

        /// <summary>
        /// In this class 生成固件 is set only on the move to step three, so the text marks the last
        /// step; there a click generates the project and changes nothing else.
        /// </summary>
        private void btn_next_setp_Click(object sender, RoutedEventArgs e)
        {
            if (next_text.Text=="生成固件")
            {
                stepThree.set_generate_project();
            }
            else
            {
                Interactive_Step_grid.Children.Clear();
                // The Two check runs before the One check. Since the One branch sets the state to
                // Two, reversing them would carry a single click from step one straight through to
                // step three.
                if (TKInteractive.Interactive_Now_State == TKInteractive.InteractiveState.Two)
                {
                    // The lines that follow clear both start panels before adding the start
                    // control, because a WPF element can have only one parent and adding it while
                    // it is still in the other panel throws.
                    Interactive_Step_grid.Children.Add(stepThree);
                    ((WrapPanel)stepThree.Interactive_start_panel).Children.Clear();
                    ((WrapPanel)stepTwo.Interactive_start_panel).Children.Clear();
                    ((WrapPanel)stepThree.Interactive_start_panel).Children.Add(interactiveStartControl);
                    // stepThree.Init runs on every entry to step three, after the start control is
                    // in place.
                    stepThree.Init();
                    TKInteractive.Interactive_Now_State = TKInteractive.InteractiveState.Three;
                    BitmapImage bi3 = new BitmapImage();
                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi3.BeginInit();
                    // Pack URIs of the form /TKM;component/... load images built as resources of
                    // the assembly named TKM.
                    bi3.UriSource = new Uri("/TKM;component/TKMImage/gary.jpg", UriKind.RelativeOrAbsolute);
                    bi3.EndInit();
                    step_two_image.Source = bi3;
                    BitmapImage bi4 = new BitmapImage();
                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi4.BeginInit();
                    bi4.UriSource = new Uri("/TKM;component/TKMImage/center2.jpg", UriKind.RelativeOrAbsolute);
                    bi4.EndInit();
                    step_three_image.Source = bi4;
                    // The step being left gets the grey #FF9B9191 label and the step being entered
                    // gets a black one; every transition below uses the same pattern.
                    two_lable.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9B9191"));
                    Three_lable.Foreground = Brushes.Black;
                    BitmapImage bi5 = new BitmapImage();
                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi5.BeginInit();
                    bi5.UriSource = new Uri("/TKM;component/TKMImage/GenerateBtnok.jpg", UriKind.RelativeOrAbsolute);
                    bi5.EndInit();
                    next_image.Source = bi5;
                    // This text switches the next button into the generate mode checked at the top
                    // of this handler.
                    next_text.Text = "生成固件";
                    BitmapImage bi10 = new BitmapImage();
                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi10.BeginInit();
                    bi10.UriSource = new Uri("/TKM;component/TKMImage/course2.png", UriKind.RelativeOrAbsolute);
                    bi10.EndInit();
                    progress_image_two.Source = bi10;
                    progress_image_one.Source = bi10;

                }
                if (TKInteractive.Interactive_Now_State == TKInteractive.InteractiveState.One)
                {
                    Interactive_Step_grid.Children.Add(stepTwo);
                    ((WrapPanel)stepThree.Interactive_start_panel).Children.Clear();
                    ((WrapPanel)stepTwo.Interactive_start_panel).Children.Clear();
                    ((WrapPanel)stepTwo.Interactive_start_panel).Children.Add(interactiveStartControl);
                    TKInteractive.Interactive_Now_State = TKInteractive.InteractiveState.Two;
                    BitmapImage bi3 = new BitmapImage();
                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi3.BeginInit();
                    bi3.UriSource = new Uri("/TKM;component/TKMImage/gary.jpg", UriKind.RelativeOrAbsolute);
                    bi3.EndInit();
                    step_one_image.Source = bi3;
                    BitmapImage bi4 = new BitmapImage();
                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi4.BeginInit();
                    bi4.UriSource = new Uri("/TKM;component/TKMImage/center2.jpg", UriKind.RelativeOrAbsolute);
                    bi4.EndInit();
                    step_two_image.Source = bi4;
                    one_lable.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9B9191"));
                    two_lable.Foreground = Brushes.Black;
                    // The back button is shown from step two onward; going back to step one hides
                    // it again.
                    this.btn_back_setp.Visibility = Visibility.Visible;

                    BitmapImage bi8 = new BitmapImage();
                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi8.BeginInit();
                    bi8.UriSource = new Uri("/TKM;component/TKMImage/course.jpg", UriKind.RelativeOrAbsolute);
                    bi8.EndInit();
                    progress_image_two.Source = bi8;
                    BitmapImage bi9 = new BitmapImage();
                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi9.BeginInit();
                    bi9.UriSource = new Uri("/TKM;component/TKMImage/course2.png", UriKind.RelativeOrAbsolute);
                    bi9.EndInit();
                    progress_image_one.Source = bi9;
                }
            }
            
        }

        /// <summary>
        /// Mirrors the next button: Two goes to One and Three goes to Two. The Two check comes
        /// first, so a click from step three, which sets the state to Two, stops there instead of
        /// falling through to step one.
        /// </summary>
        private void btn_back_setp_Click(object sender, RoutedEventArgs e)
        {
            if (TKInteractive.Interactive_Now_State == TKInteractive.InteractiveState.Two)
            {
                Interactive_Step_grid.Children.Clear();
                Interactive_Step_grid.Children.Add(stepOne);
               TKInteractive.Interactive_Now_State = TKInteractive.InteractiveState.One;
                BitmapImage bi3 = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi3.BeginInit();
                bi3.UriSource = new Uri("/TKM;component/TKMImage/gary.jpg", UriKind.RelativeOrAbsolute);
                bi3.EndInit();
                step_two_image.Source = bi3;
                BitmapImage bi4 = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi4.BeginInit();
                bi4.UriSource = new Uri("/TKM;component/TKMImage/center2.jpg", UriKind.RelativeOrAbsolute);
                bi4.EndInit();
                step_one_image.Source = bi4;
                two_lable.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9B9191"));
                one_lable.Foreground = Brushes.Black;
                this.btn_back_setp.Visibility = Visibility.Hidden;

                BitmapImage bi10 = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi10.BeginInit();
                bi10.UriSource = new Uri("/TKM;component/TKMImage/course2.png", UriKind.RelativeOrAbsolute);
                bi10.EndInit();
                progress_image_two.Source = bi10;
                BitmapImage bi11 = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi11.BeginInit();
                bi11.UriSource = new Uri("/TKM;component/TKMImage/course.jpg", UriKind.RelativeOrAbsolute);
                bi11.EndInit();
                progress_image_one.Source = bi11;
                
            }
            
            if (TKInteractive.Interactive_Now_State==TKInteractive.InteractiveState.Three)
            {
                Interactive_Step_grid.Children.Clear();
                Interactive_Step_grid.Children.Add(stepTwo);
                ((WrapPanel)stepThree.Interactive_start_panel).Children.Clear();
                // Step three's Close_SwitchLights is called on leaving it, after its start panel
                // has been emptied.
                stepThree.Close_SwitchLights();
                ((WrapPanel)stepTwo.Interactive_start_panel).Children.Clear();
                ((WrapPanel)stepTwo.Interactive_start_panel).Children.Add(interactiveStartControl);
                TKInteractive.Interactive_Now_State = TKInteractive.InteractiveState.Two;
                BitmapImage bi3 = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi3.BeginInit();
                bi3.UriSource = new Uri("/TKM;component/TKMImage/gary.jpg", UriKind.RelativeOrAbsolute);
                bi3.EndInit();
                step_three_image.Source = bi3;
                BitmapImage bi4 = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi4.BeginInit();
                bi4.UriSource = new Uri("/TKM;component/TKMImage/center2.jpg", UriKind.RelativeOrAbsolute);
                bi4.EndInit();
                step_two_image.Source = bi4;
                Three_lable.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9B9191"));
                two_lable.Foreground = Brushes.Black;
                BitmapImage bi5 = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi5.BeginInit();
                bi5.UriSource = new Uri("/TKM;component/TKMImage/next.jpg", UriKind.RelativeOrAbsolute);
                bi5.EndInit();
                next_image.Source = bi5;
                // Restoring 下一步 takes the next button out of generate mode, so its next click
                // advances instead of generating.
                next_text.Text = "下一步";
                BitmapImage bi8 = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi8.BeginInit();
                bi8.UriSource = new Uri("/TKM;component/TKMImage/course.jpg", UriKind.RelativeOrAbsolute);
                bi8.EndInit();
                progress_image_two.Source = bi8;
                BitmapImage bi9 = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi9.BeginInit();
                bi9.UriSource = new Uri("/TKM;component/TKMImage/course2.png", UriKind.RelativeOrAbsolute);
                bi9.EndInit();
                progress_image_one.Source = bi9;
           }
           
            
        }
    }
}

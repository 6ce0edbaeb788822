/*
 * Shows live touch-key debug state read from a Debugger: one KeyStateControl per channel with a
 * lamp image, channel number, maximum delta and accumulated press time, plus a slider progress
 * bar, a wheel dial and mode and matrix labels. InitLights must run first to store the debugger
 * and build the per-channel controls. StartSwitch then enables a 5 ms DispatcherTimer whose ticks
 * redraw the lamps and copy the slider, wheel, mode and matrix readings onto the window. Three
 * numeric inputs set the slider maximum, the wheel maximum and the wheel base angle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TKControlLibrary.TKDebugManage;

namespace TKControlLibrary.TKDebugControl
{
    /// <summary>
    /// KeyPanelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class KeyPanelWindow : Window
    {
        /// <summary>
        /// A fixed 100 by 120 panel stacking the lamp image and the channel, max-delta and time
        /// labels in that order; its properties are write-only and only reformat label text.
        /// </summary>
        public class KeyStateControl : StackPanel
        {

            public Image image = new Image();
            Label Channel = new Label();

            public int ChannelLabel
            {
                set { Channel.Content = "Channel:" + value.ToString(); }// 设置一个值
            }
            Label Delta = new Label();

            public int DeltaMax
            {
                set { Delta.Content = "Max:" + value.ToString(); }// 设置一个值
            }


            Label Time = new Label();

            public int PressCount
            {
                set {
                    Time.Content = "Time:";
                    // value is in milliseconds; e.g. 3723500 splits into ms 500 and s 3723, then m
                    // 62, s 3, h 1, m 2, giving Time:1h2m3s500ms.
                    int ms = value % 1000;
                    int s = value / 1000;
                    int m = 0;
                    int h = 0;
                    // Larger units are appended only when nonzero at their stage, so under one
                    // second only the ms part shows, 5000 gives Time:5s0ms and 61000 gives
                    // Time:1m1s0ms.
                    if (s > 0)
                    {
                        m = s / 60;
                        if (m > 0)
                        {
                            s -= 60 * m;
                            h = m / 60;
                            if (h > 0)
                            {
                                m -= 60 * h;
                                Time.Content += h.ToString() + "h";
                            }
                            Time.Content += m.ToString() + "m";
                        }
                        Time.Content += s.ToString() + "s";
                    }
                    Time.Content += ms.ToString() + "ms";
                }// 设置一个值
            }

            public KeyStateControl()
            {
                this.Width = 100;
                this.Height = 120;

                this.image.Width = 48;
                this.image.Height = 48;
                this.image.HorizontalAlignment = HorizontalAlignment.Center;
                this.image.VerticalAlignment = VerticalAlignment.Center;
                this.Children.Add(this.image);


                Channel = new Label();
                Channel.Content = "Channel:";
                Channel.HorizontalAlignment = HorizontalAlignment.Center;
                Channel.VerticalAlignment = VerticalAlignment.Center;
                this.Children.Add(Channel);

                Delta = new Label();
                Delta.Content = "Max:";
                Delta.HorizontalAlignment = HorizontalAlignment.Center;
                Delta.VerticalAlignment = VerticalAlignment.Center;
                this.Children.Add(Delta);

                Time = new Label();
                Time.Content = "Time:";
                Time.HorizontalAlignment = HorizontalAlignment.Center;
                Time.VerticalAlignment = VerticalAlignment.Center;
                this.Children.Add(Time);
                this.Margin = new Thickness(5, 10, 0, 0);
            }


        }


        KeyStateControl[] keys;
        Debugger debugger;
        /// <summary>
        /// Drives the live refresh; its Tick handler runs on the window's dispatcher thread.
        /// </summary>
        DispatcherTimer timer_light = new DispatcherTimer();

        public KeyPanelWindow()
        {
            InitializeComponent();
            timer_light.Tick += Timer_light_Tick;
            // Ticks every 5 ms once StartSwitch enables it; nothing here starts it.
            timer_light.Interval = TimeSpan.FromMilliseconds(5);
            num_base.numbericTxt.TextChanged += Base_TextChanged;
            num_wheel.numbericTxt.TextChanged += Wheel_TextChanged;
            num_slider.numbericTxt.TextChanged += Slider_TextChanged;
        }

        private void Slider_TextChanged(object sender, TextChangedEventArgs e)
        {
            // NumericValue is truncated to int; the slider value is capped at this maximum on each
            // tick.
            progress_slider.Maximum = (int)num_slider.NumericValue;
        }

        private void Wheel_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Writes the dial's field directly, which does not redraw; the new maximum takes
            // effect when the next tick assigns Value.
            progressWheelControl.current_max = (int)num_wheel.NumericValue;
        }

        private void Base_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The Basic property redraws the dial at once with the new base angle.
            progressWheelControl.Basic = (int)num_base.NumericValue;
        }

        public void InitLights(Debugger debugger)
        {
            this.debugger = debugger;
            // One lamp per channel, indexed by channel number to match the bits of KeyPressData
            // and the entries of SumPressTime and DeltaMax.
            keys = new KeyStateControl[debugger.ChannelCount];
            for (int i = 0; i < debugger.ChannelCount; i++)
            {
                KeyStateControl keyState = new KeyStateControl();
                BitmapImage bm = new BitmapImage();
                bm.BeginInit();
                bm.UriSource = new Uri("/TKM;component/TKMImage/black.jpg", UriKind.RelativeOrAbsolute);
                bm.EndInit();
                keyState.image.Source = bm;
                keys[i] = keyState;
                flowpanel_light.Children.Add(keyState);
            }
            // Fills in the labels and lamp images for the current debugger state right away
            // instead of waiting for the first tick.
            SwitchLights();
        }

        public void StartSwitch()
        {
            // Only enables the timer; every tick reads the debugger, so InitLights must have
            // stored it first.
            if (!timer_light.IsEnabled)
                timer_light.IsEnabled = true;
        }

        private void Timer_light_Tick(object sender, EventArgs e)
        {
            SwitchLights();
            // The slider bar is capped at its Maximum while the label below shows the raw reading.
            if (debugger.KeySliderValue > progress_slider.Maximum)
            {
                progress_slider.Value = progress_slider.Maximum;
            }
            else
            {
                progress_slider.Value = debugger.KeySliderValue;
            }
            label_slider.Content = debugger.KeySliderValue.ToString();
            // A Value below zero hides the dial pointer, so a wheel reading of 0 hides it whether
            // or not a key is pressed; with current_max 100, a reading of 130 is pinned to 100.
            if (debugger.KeyWheelValue == 0 && debugger.KeyPressData == 0)
            {
                progressWheelControl.Value = -1;
            }
            else if (debugger.KeyWheelValue > progressWheelControl.current_max)
            {
                progressWheelControl.Value = progressWheelControl.current_max;
            }else if (debugger.KeyWheelValue == 0)
            {
                progressWheelControl.Value = -1;
            }
            else
            {
                progressWheelControl.Value = debugger.KeyWheelValue;
            }
            label_wheel.Content = debugger.KeyWheelValue.ToString();
            label_mode.Content = "模式：" + debugger.KeyModeValue.ToString();
            label_matrix.Content = "矩阵：" + debugger.KeyMatrixValue.ToString();
        }

        /// <summary>
        /// Bit mask of lamp states drawn on the previous pass, compared with KeyPressData to find
        /// channels that changed.
        /// </summary>
        int light_state = 0;
        private void SwitchLights()
        {
            // Set bits mark channels whose press state differs from the last pass; previous 0101
            // and current 0110 give 0011, so channel 0 turns black, channel 1 turns green and
            // channel 2 stays green.
            int light_data = light_state ^ debugger.KeyPressData;
            for (int i = 0; i < debugger.ChannelCount; i++)
            {
                // light_data is shifted right at the end of each pass, so its low bit is always
                // the bit for channel i.
                if (light_data % 2 == 1)
                {
                    if ((light_state >> i) % 2 != 1)
                    {
                        // Invoke runs synchronously, so the lambda uses the current i before the
                        // loop moves on.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            BitmapImage bm1 = new BitmapImage();
                            bm1.BeginInit();
                            bm1.UriSource = new Uri("/TKM;component/TKMImage/greencircle.jpg", UriKind.RelativeOrAbsolute);
                            bm1.EndInit();
                            keys[i].image.Source = bm1;
                        }));

                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            BitmapImage bm = new BitmapImage();
                            bm.BeginInit();
                            bm.UriSource = new Uri("/TKM;component/TKMImage/black.jpg", UriKind.RelativeOrAbsolute);
                            bm.EndInit();
                            keys[i].image.Source = bm;
                        }));
                    }
                }
                light_data >>= 1;
                // Labels are rewritten for every channel on every pass, changed or not;
                // SumPressTime and DeltaMax need at least ChannelCount entries.
                keys[i].ChannelLabel = i;
                keys[i].PressCount = debugger.SumPressTime[i];
                keys[i].DeltaMax = debugger.DeltaMax[i];
            }
            // Saved after the loop so the next pass compares against what was just drawn.
            light_state = debugger.KeyPressData;
            // With no key pressed every lamp is forced black, whatever the comparison above
            // changed.
            if (debugger.KeyPressData == 0)
            {
                for (int i = 0; i < debugger.ChannelCount; i++)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        BitmapImage bm = new BitmapImage();
                        bm.BeginInit();
                        bm.UriSource = new Uri("/TKM;component/TKMImage/black.jpg", UriKind.RelativeOrAbsolute);
                        bm.EndInit();
                        keys[i].image.Source = bm;
                    }));
                }
            }
        }

        /// <summary>
        /// Clears the debugger's keyFlag and stops the light timer when the window closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            debugger.keyFlag = 0;
            timer_light.Stop();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}

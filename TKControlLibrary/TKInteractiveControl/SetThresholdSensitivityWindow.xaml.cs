/*
 * Holds the SelfAdaptionDebug instance handed in by the caller. It also defines slider_panel, a
 * WrapPanel that builds one row in code: a channel label, a slider limited to whole numbers from 1
 * to 17, and a label that echoes the slider value. The cancel button closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// Interaction logic for SetThresholdSensitivityWindow.xaml
    /// </summary>
    public partial class SetThresholdSensitivityWindow : Window
    {
        /// <summary>
        /// Assigned only by the constructor.
        /// </summary>
        private TKControlLibrary.TKDebugManage.SelfAdaptionDebug selfAdaptionDebug;

   
        public SetThresholdSensitivityWindow(TKControlLibrary.TKDebugManage.SelfAdaptionDebug selfAdaptionDebugThree)
        {
            InitializeComponent();
            selfAdaptionDebug = selfAdaptionDebugThree;
           
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
          

        }
        /// <summary>
        /// Builds its children in code, not XAML, so a caller can create a panel per channel and
        /// set its text and value through setchannel_lable and setslider.
        /// </summary>
        public class slider_panel : WrapPanel
        {
            public Label channel_lable = new Label();
            public Slider slider = new Slider();
            public Label slider_lable = new Label();
         

            public slider_panel()
            {
                InitComponents();
            }

            public void setchannel_lable(string str)
            {
                channel_lable.Content = str;
            }
            /// <summary>
            /// The Slider keeps Value within Minimum and Maximum, so setslider(20) shows 17 and
            /// setslider(0) shows 1. The change raises ValueChanged, which updates slider_lable.
            /// </summary>
            public void setslider(int value)
            {
                slider.Value = value;
            }



            private void InitComponents()
            {
                this.Margin = new Thickness(5);

                channel_lable.Content = "channel";

                // The value is set before the handler is attached below, so this initial 8 does
                // not raise Slider_ValueChanged. Raising Minimum to 1 does not move it either.
                slider.Value = 8;
                slider.Minimum = 1;
                slider.Maximum = 17;
                slider.TickFrequency = 1;
                // Snapping to ticks one unit apart keeps the value whole, so the label shows 9
                // rather than 9.37.
                slider.IsSnapToTickEnabled = true;
                slider.Width = 400;
                slider.Height = 40;
                slider.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.BottomRight;
                slider.ValueChanged += Slider_ValueChanged;

                // Must match the slider's starting value by hand, because no ValueChanged event
                // fires for it.
                slider_lable.Content = 8;


              
                this.Children.Add(channel_lable);
                this.Children.Add(slider);
                this.Children.Add(slider_lable);
            }

            private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
            {
                slider_lable.Content = slider.Value;
            }
        }
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            

          
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching selfAdaptionDebug.
            this.Close();
        }
    }
}

/*
 * Draws a bar of fixed-size lime segments, with as many segments as the control's width allows,
 * and shows progress by resizing the inner panel that holds them. Setting Value scales that
 * panel's width by Value over Maximum.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// TProgressBarControl.xaml 的交互逻辑
    /// </summary>
    public partial class TProgressBarControl : UserControl
    {


        public double current_value = 0;
        public double Value {
            get {

                return current_value;
            }
            set {
                current_value = value;


                // Uses the explicitly set Width minus 2; e.g. Maximum 100, Width 232 and value 50
                // give 0.5 × 230 = 115. Maximum must be nonzero and Width must be set for a finite
                // result.
                this.WrapPanel1.Width= (int)(current_value / Maximum * (this.Width- 2));

            }
        
        }

             

        public double Maximum = 100;

        public TProgressBarControl()
        {
            InitializeComponent();




        }

        /// <summary>
        /// Each segment takes 12 units (width 10 plus margins of 1 and 1), e.g. a width of 230
        /// gives 19 segments.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int count = (int)this.Width / 12;
            while (WrapPanel1.Children.Count > count)
            {
                WrapPanel1.Children.RemoveAt(WrapPanel1.Children.Count - 1);
            }
            while (WrapPanel1.Children.Count < count)
            {
                WrapPanel wrapPanel = new WrapPanel
                {
                    Margin = new Thickness(1, 2, 1, 2),
                    Width = 10,
                    Height = this.Height - 6,
                    Background = Brushes.LimeGreen,
                };
                WrapPanel1.Children.Add(wrapPanel);

            }


         
        }
    }
}

/*
 * Draws a circular dial on round_panel: a blue line from the centre to the edge marks the base
 * direction, and a red pointer dot sits at half the radius at the angle for Value. Setting
 * Maximum, Basic or Value clears the canvas and redraws everything, while writing the public
 * fields directly changes nothing until the next redraw. Angles are in degrees, with 0 pointing
 * right and values rising clockwise because screen y grows downward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TKControlLibrary.TKDebugControl
{
    /// <summary>
    /// TProgressWheelControl.xaml 的交互逻辑
    /// </summary>
    public partial class TProgressWheelControl : UserControl
    {
        /// <summary>
        /// 基准记号为零度
        /// </summary>
        public float current_basic = 0;
        /// <summary>
        /// 目标位置
        /// </summary>
        public float current_value = -1;
        /// <summary>
        /// Reads and writes the current_max field, but setting it through the property also
        /// redraws.
        /// </summary>
        public float Maximum
        {
            get { return current_max; }
            set
            {
                current_max = value;
                round_panel.Children.Clear();
                Draw();
            }
        }
        /// <summary>
        /// 基准值
        /// </summary>
        public float Basic
        {
            get { return current_basic; }
            set
            {
                current_basic = value;
                round_panel.Children.Clear();
                Draw();
            }
        }

        /// <summary>
        /// Value<0 时不显示指针
        /// </summary>
        public float Value {
            get { return current_value; }
            set
            {
                current_value = value;
                round_panel.Children.Clear();
                Draw();
            }
        }
        /// <summary>
        /// 最大值（360度对应值）
        /// </summary>
        public float current_max = 100;


        public TProgressWheelControl()
        {
            this.Width = 150;
            this.Height = 150;
            InitializeComponent();
            Draw();


        }

        private void Draw()
        {
            // Value maps linearly onto a full turn from the base direction; value 25, max 100 and
            // basic 0 give (90 + 270) % 360 = 0, a point right of centre, a quarter turn clockwise
            // from the top.
            double angle = (current_value / current_max * 360d + 270d + current_basic) % 360d;

            // Pointer distance from the centre, a quarter of the width; the base line is twice
            // this, reaching the edge.
            double cir_to_line = this.Width / 4d;

            // 270 degrees points straight up; current_basic rotates this clockwise, so a base of
            // 90 makes the line point right.
            double angle_of_basic = (270f + current_basic) % 360f;
            int line_endpoint_x = (int)(Math.Cos((Math.PI * angle_of_basic) / 180d) * cir_to_line * 2);
            int line_endpoint_y = (int)(Math.Sin((Math.PI * angle_of_basic) / 180d) * cir_to_line * 2);
            Line baseline = new Line();
            baseline.Stroke = Brushes.Blue;
            baseline.X1 = (this.Width / 2d);
            baseline.Y1 = (this.Height / 2d);
            baseline.X2 = (this.Width / 2d + line_endpoint_x);
            baseline.Y2 = (this.Height / 2d + line_endpoint_y);
            round_panel.Children.Add(baseline);



            double x1 = Math.Cos((Math.PI * angle) / 180d) * cir_to_line;
            double y1 = Math.Sin((Math.PI * angle) / 180d) * cir_to_line;
            // Negative values skip the pointer, leaving only the base line and outline.
            if (current_value >= 0)
            {
                Ellipse pointer = new Ellipse();
                pointer.Fill = Brushes.MistyRose;
                pointer.Width = 30;
                pointer.Height = 30;
                // The offsets of 15 and 10 are half of each circle's size, so both circles centre
                // on the computed point.
                Canvas.SetTop(pointer, (int)(this.Height/2d + y1 -15));
                Canvas.SetLeft(pointer, (int)(this.Width/2d + x1 - 15));
                Ellipse pointer_core = new Ellipse();
                pointer_core.Fill = Brushes.Red;
                pointer_core.Width = 20;
                pointer_core.Height = 20;
                Canvas.SetTop(pointer_core, (int)(this.Height/2d + y1 - 10));
                Canvas.SetLeft(pointer_core, (int)(this.Width/2d + x1 - 10));
                round_panel.Children.Add(pointer);
                round_panel.Children.Add(pointer_core);
            }
            // The outline is inset by one unit on each side so its stroke stays inside the
            // control.
            Ellipse myEllipse1 = new Ellipse();
            myEllipse1.Stroke = Brushes.Black;
            myEllipse1.Width = this.Width - 2;
            myEllipse1.Height = this.Height - 2;
            Canvas.SetTop(myEllipse1, 1);
            Canvas.SetLeft(myEllipse1, 1);
            round_panel.Children.Add(myEllipse1);
        }
    }
}

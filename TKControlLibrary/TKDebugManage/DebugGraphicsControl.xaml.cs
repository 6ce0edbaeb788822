/*
 * Plots recent values of one channel from a Debugger on a canvas. Four per-channel integer queues
 * (sample, filter, baseline and delta) are drawn as coloured polylines over a grid with top,
 * middle and bottom lines, an optional zero line and tick marks along the bottom. InitDataQueue
 * must run before any painting or channel change, because it binds the queues by reference;
 * InitChannelCount then sets the upper bound of the channel selector. The text boxes for channel,
 * centre value and X/Y stretch write into fields that Draw and DrawLine read. Draw recomputes the
 * plot height from the canvas each time, so a resize triggers a full repaint, and traces are drawn
 * only while the debugger is in Transfer state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TKControlLibrary.TKConfigControl;

namespace TKControlLibrary.TKDebugManage
{
    /// <summary>
    /// DebugGraphicsControl.xaml 的交互逻辑
    /// </summary>
    public partial class DebugGraphicsControl : UserControl
    {
        /// <summary>
        /// Pixel gap above the top grid line; every row coordinate adds it.
        /// </summary>
        int top_gap = 10;
        /// <summary>
        /// Plot height in pixels; Draw overwrites the 170 default with the canvas height minus 25.
        /// </summary>
        public int y_pix = 170;
        /// <summary>
        /// Vertical scale in data units per pixel, so the visible range is y_base ± (y_pix / 2) *
        /// y_rate.
        /// </summary>
        public int y_rate = 4;
        /// <summary>
        /// Horizontal step in pixels between consecutive data points.
        /// </summary>
        public int x_rate = 4;
        /// <summary>
        /// Value shown on the middle line; it is also the initial text of the centre box, which
        /// DrawLine compares against "1000".
        /// </summary>
        int y_base = 1000;

        Debugger debugger = null;
        int channel = 0;

        /// <summary>
        /// Per-channel queues taken by reference from the debugger in InitDataQueue and indexed by
        /// channel; they stay null until then.
        /// </summary>
        List<Queue<int>> sampling_data;
        List<Queue<int>> filtering_data;
        List<Queue<int>> baseline_data;
        List<Queue<int>> delta_data;

        Brush black_brush = Brushes.Black;
        Brush green_brush = Brushes.Green;
        Brush red_brush = Brushes.Red;
        Brush purple_brush = Brushes.Purple;
        Brush blue_brush = Brushes.Blue;

        /// <summary>
        /// Reused on every repaint: Draw clears its children and refills them.
        /// </summary>
        GeometryGroup geometryGroup = new GeometryGroup();//创建几何图形集合对象
        /// <summary>
        /// Scratch endpoints reused for each grid line in Draw.
        /// </summary>
        Point startPt, endPt;
        int y_size;

        public DebugGraphicsControl()
        {
            InitializeComponent();
            // The box is seeded before the handlers are attached, so this assignment does not run
            // YMedium_TextChanged.
            label_YMedium.numbericTxt.Text = y_base.ToString();
            numeric_channel.numbericTxt.TextChanged += Channel_TextChanged;
            label_YMedium.numbericTxt.TextChanged += YMedium_TextChanged;
            numeric_XRate.numbericTxt.TextChanged += XRate_TextChanged;
            numeric_YRate.numbericTxt.TextChanged += YRate_TextChanged;
        }

        private void YRate_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty box or a number with a decimal point is ignored, so the previous y_rate
            // stays.
            int rate;
            if (!int.TryParse(((TextBox)sender).Text.Trim(), out rate))
            {
                return;
            }
            y_rate = rate;
            // With the defaults y_pix 170, y_rate 4 and y_base 1000: 85 * 4 = 340, so the labels
            // read 1340 and 660.
            label_YMax.Content = (y_base + y_pix / 2 * y_rate).ToString();
            label_YMin.Content = (y_base - y_pix / 2 * y_rate).ToString();
        }

        private void XRate_TextChanged(object sender, TextChangedEventArgs e)
        {
            int rate;
            if (!int.TryParse(((TextBox)sender).Text.Trim(), out rate))
            {
                return;
            }
            // The new spacing only shows on the next repaint; nothing is redrawn here.
            x_rate = rate;
        }

        private void YMedium_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                string str = ((TextBox)sender).Text.Trim();
                if (str == "")
                {
                    return;
                }
                // Non-numeric or out-of-range text throws here and is reported by the message box;
                // y_base and the labels then keep their old values.
                y_base = Convert.ToInt32(str);
                label_YMax.Content = (y_base + y_pix / 2 * y_rate).ToString();
                label_YMin.Content = (y_base - y_pix / 2 * y_rate).ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show("输入有误");
            }
        }

        private void Channel_TextChanged(object sender, TextChangedEventArgs e)
        {
            int new_channel;
            if (!int.TryParse(((TextBox)sender).Text.Trim(), out new_channel))
            {
                return;
            }
            // When the number is outside the loaded data the index throws, and the catch leaves
            // the channel and the centre value as they were.
            try
            {
                // Takes only the first, oldest queued sample and makes it the new centre; writing
                // the centre box fires YMedium_TextChanged, which updates y_base and the min/max
                // labels.
                foreach (int v in sampling_data[new_channel])
                {
                    label_YMedium.numbericTxt.Text = v.ToString();
                    break;
                }
                channel = new_channel;
            }
            catch { }
        }

        public void InitDataQueue(Debugger debugger)
        {
            this.debugger = debugger;
            sampling_data = debugger.SamplingData;
            filtering_data = debugger.FilteringData;
            baseline_data = debugger.BaselineData;
            delta_data = debugger.DeltaData;
        }
        public void InitChannelCount()
        {
            // Channels are numbered from 0, so the selector's maximum is one less than the count;
            // a current value above it resets to 0.
            numeric_channel.MaxValue = debugger.ChannelCount - 1;
            if (Convert.ToInt32(numeric_channel.NumericValue) > numeric_channel.MaxValue)
            {
                numeric_channel.NumericValue = 0;
            }
        }

        public void Disable()
        {

        }

        public void PaintGraphics()
        {
            // Removes the previous grid Path and every trace before rebuilding. Any exception from
            // drawing, such as a channel index outside the queues, is shown as a message instead
            // of escaping the event.
            this.panel_paint.Children.Clear();
            try
            {
                Draw();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }

        /// <summary>
        /// 画背景框
        /// </summary>
        /// <param name="Base_LineGroup">绘图对象</param>
        /// <param name="startPt">线段起始坐标</param>
        /// <param name="endPt">线段终点坐标</param>
        public void DrawLineBase(GeometryGroup Base_LineGroup, Point startPt, Point endPt)
        {
            LineGeometry lineGeometry = new LineGeometry();
            lineGeometry.StartPoint = startPt;
            lineGeometry.EndPoint = endPt;
            Base_LineGroup.Children.Add(lineGeometry);
        }

        public void Draw()
        {
            Path path = new Path();//绘制表格的路径
            path.Stroke = System.Windows.Media.Brushes.Black;//设置线条颜色为黑色
            path.StrokeThickness = 2;//设置边框厚度
            geometryGroup.Children.Clear();//几何图形组合对象清除，刷新
            //计算y轴高度
            y_pix = (int)panel_paint.ActualHeight - 25;

            // Half the plot height times the scale gives the data span above and below y_base;
            // integer division drops an odd pixel, so a height of 171 gives 85 * 4 = 340.
            y_size = (y_pix / 2) * y_rate;

            this.label_YMax.Content = (y_base + y_size).ToString();
            this.label_YMin.Content = (y_base - y_size).ToString();

            //各个画图坐标进入线段类DrawLineBase进行绘制
            //线段起点坐标startPt=画板横坐标 & 画板纵坐标+偏移量
            //线段终点坐标endPt
            //添加到几何图形集合对象中

            //绘制最底行横线
            startPt = new Point(0, y_pix + top_gap);
            endPt = new Point((int)this.panel_paint.ActualWidth - 20, y_pix + top_gap);
            DrawLineBase(geometryGroup, startPt, endPt);

            //绘制零值线
            this.label_YMax.Margin = new Thickness(150, top_gap - 14, 0, 0);
            // The zero line appears only when 0 lies strictly inside the visible range. Its row is
            // the top value divided by y_rate, which is its pixel distance below the top line:
            // with y_base 100 and y_size 340 it is 440 / 4 + 10 = 120.
            if (y_base - y_size < 0 && y_base + y_size > 0)
            {
                startPt = new Point(0, ((y_base + y_size) / y_rate) + top_gap);
                endPt = new Point((int)this.panel_paint.ActualWidth - 20, ((y_base + y_size) / y_rate) + top_gap);
                DrawLineBase(geometryGroup, startPt, endPt);
                this.label_zero.Content = 0;
                this.label_zero.Margin = new Thickness(182, ((y_base + y_size) / y_rate) - 2, 0, 0);
                this.label_zero.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.label_zero.Visibility = System.Windows.Visibility.Collapsed;
            }

            //绘制最顶行横线
            startPt = new Point(0, top_gap);
            endPt = new Point((int)this.panel_paint.ActualWidth - 20, top_gap);
            DrawLineBase(geometryGroup, startPt, endPt);

            this.label_YMedium.Margin = new Thickness(100, y_pix / 2 + top_gap - 10, 0, 0);
            //绘制中线
            startPt = new Point(0, y_pix / 2 + top_gap);
            endPt = new Point((int)this.panel_paint.ActualWidth - 20, y_pix / 2 + top_gap);
            DrawLineBase(geometryGroup, startPt, endPt);

            //X轴1格长度=100/数据读取间隔*X轴拉伸系数
            int unit = 100 / debugger.ReadDataInterval * x_rate;
            //panel_paint.ActualWidth可放多少个小格
            int x_num = (int)(panel_paint.ActualWidth - 20) / unit;
            // Publishes the current plot height through a static field on DebugMainControl.
            DebugMainControl.y_px = y_pix;
            //循环绘制底部刻度
            for (int i = 0; i <= x_num; i++)
            {
                // Ticks are unit pixels apart and rise 4 pixels from the bottom line. Because
                // DrawLine advances x_rate pixels per sample, a tick falls every 100 /
                // ReadDataInterval samples: an interval of 20 with x_rate 4 gives unit 20 and a
                // tick every 5 samples.
                startPt = new Point(i * (unit), y_pix + top_gap);
                endPt = new Point(i * unit, y_pix + top_gap - 4);
                DrawLineBase(geometryGroup, startPt, endPt);
            }
            //绑定到路径Data属性：表示要绘制的几何图形的路径数据
            path.Data = geometryGroup;
            panel_paint.Children.Add(path);

            // Traces are added only in Transfer state; otherwise just the empty grid remains.
            if (debugger.State == Debugger.DebugState.Transfer)
            {
                if (cb_sample.IsChecked.Value)
                {
                    // Only the sampling trace passes true, which lets DrawLine adopt its first
                    // value as the centre.
                    DrawLine(sampling_data[channel], green_brush, true);
                }
                if (cb_filter.IsChecked.Value)
                {
                    DrawLine(filtering_data[channel], red_brush, false);
                }
                if (cb_baseline.IsChecked.Value)
                {
                    DrawLine(baseline_data[channel], purple_brush, false);
                }
                if (cb_delta.IsChecked.Value)
                {
                    DrawLine(delta_data[channel], blue_brush, false);
                }
            }
        }
        /// <summary>
        ///  画数据曲线
        /// </summary>
        /// <param name="data">要绘制的数据队列，最多显示数量为绘制面板宽度/x轴拉伸系数</param>
        /// <param name="colour">绘制的曲线颜色</param>
        private void DrawLine(Queue<int> data, Brush colour, bool is_basedata)
        {
            //单基线数原值1000
            if (label_YMedium.numbericTxt.Text == "1000")
            {
                //新得到数据后，更新单基线原值
                if (data.Count >= 1 && data.Count < 10000 && is_basedata)
                {
                    // This runs only while the centre box still holds its initial "1000". Writing
                    // the box fires YMedium_TextChanged, which updates y_base and label_YMin
                    // before the row conversion below reads label_YMin.
                    foreach (int v in data)
                    {
                        label_YMedium.numbericTxt.Text = v.ToString();
                        break;
                    }
                }
            }
            //一个路径几何图形，用来创建绘制的数据曲线
            PathGeometry pathGeometry = new PathGeometry();
            //一个路径形状，用来表示一个物体
            PathFigure path = new PathFigure();
            //一个背景
            Path path2 = new Path();
            //背景线条颜色
            path2.Stroke = colour;
            //线宽
            path2.StrokeThickness = 2;
            //可显示的数据点数量
            int count = (int)(panel_paint.ActualWidth - 20) / x_rate;
            //x轴点位置，即第i个数据点
            int i = 0;
            //加锁访问数据队列
            lock (data)
            {
                //数据曲线初始行列位置，行即数据点的y值
                int x = -1, yy = 0;
                // The walk runs under lock(data) because enumerating a Queue<T> that changes
                // during foreach throws; code filling the queue avoids that only by locking the
                // same object.
                int rowY = 0;
                //实际绘制点位置，用于绘制前进行标准化转换，数据的实际值仅用于纵坐标的换算
                int actualRow = 0;
                //遍历需绘制的数据队列
                foreach (int v in data)
                {
                    //只绘制队列末尾的count个数据点
                    if (i++ + count > data.Count)
                    {
                        //pathfigure到绘制面板的实际值的转换，一切以y_base为基，上下波动
                        int actualV = (v - Convert.ToInt32(label_YMin.Content)) / y_rate;
                        // Rows are clamped: values at or below label_YMin land on the bottom line,
                        // and values y_pix or more pixels above it land on the top line. With min
                        // 660, y_rate 4, y_pix 170 and v 1000, actualV is 85 and the row is 170 -
                        // 85 + 10 = 95, the middle line.
                        if (actualV <= 0) //下极限
                        {
                            actualRow = y_pix + top_gap;
                        }
                        else if (actualV >= y_pix) //上极限
                        {
                            actualRow = top_gap;
                        }
                        else //在极限范围内
                        {
                            actualRow = y_pix - actualV + top_gap;
                        }

                        //值还没确定，则确定起始
                        if (x < 0)
                        {
                            // i is compared before it is incremented, so an item is drawn when i >
                            // data.Count - count. With 10 queued and count 4, the items at
                            // positions 7, 8 and 9 are drawn; a queue shorter than count is drawn
                            // whole. The first drawn item starts the figure at x = 0.
                            x = 0;
                            yy = 0;
                            rowY = actualRow;
                            path.StartPoint = new Point(x, rowY);
                        }
                        else //确定后另外的值绘制延长线
                        {
                            // Each later item moves x_rate pixels right, so the trace always
                            // begins at the left edge and grows rightwards.
                            yy = x + x_rate;

                            //行列确定，将曲线延长至此线当前值yy的位置，以当前值更新起始横坐标x
                            LineSegment lineSegment = new LineSegment();
                            lineSegment.Point = new Point(yy, actualRow);
                            path.Segments.Add(lineSegment);
                        }

                        x = yy;
                        rowY = actualRow;
                    }
                }
                //添加至空白背景
                pathGeometry.Figures.Add(path);
                // Each call adds its own Path on top of the grid; only the Clear in PaintGraphics
                // removes it.
                path2.Data = pathGeometry;
                panel_paint.Children.Add(path2);
            }
        }

        private void numeric_YMin_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        private void panel_paint_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            // Draw reads ActualWidth and ActualHeight, so every resize redraws the grid and the
            // traces.
            PaintGraphics();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {

        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Unshifted digits, Backspace, Left, Right, Enter and the period key get through;
            // digits held with Shift and every other key are marked handled during the tunnelling
            // preview, so they never reach the text boxes inside this control.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift) ||
                    (e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift) ||
                    e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Enter ||
                    e.Key == Key.OemPeriod)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                {
                    e.Handled = false;
                    return;
                }
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}

/*
 * Draws a chip with one PinView per pin and registers every pin in the shared
 * PinControl.nameAndPin map under its zero-based id string. The constructor resets that map and
 * picks the layout from the shape string. One shape lays out two sides of pin_num / 2 pins, the
 * other four sides of pin_num / 4 pins. Setpin then writes the names from dicLocation onto the
 * pins just created, so it must run after the layout loops.
 */
using System;
using System.Collections.Generic;
using TKControlLibrary.TKDebugManage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TKChipClassLibrary;

namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// ChipImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChipImageControl : UserControl
    {

        public ChipImageControl(string ChipShape, int pin_num, string chip_name, Dictionary<string, string> dicLocation)
        {
            InitializeComponent();
            // A fresh map per control stops Dictionary.Add in AddPin from throwing on ids left by
            // an earlier chip. It also means only the newest control's pins can be reached through
            // PinControl.
            PinControl.nameAndPin = new Dictionary<string, PinView>();
            this.Chip_Name.Content = chip_name;
            if (ChipShape == "长方形")
            {
                this.Chip_Name.FontSize = 7;
                int pin_n = pin_num / 2;
                // Shares 120 units of height among the pins, with 2 units between neighbours. For
                // example, 16 pins give pin_n 8 and (120 - 14) / 8 - 0.3 = 12.95.
                double PinHeight = ((double)(120 - ((pin_n - 1) * 2)) / pin_n) - 0.3;
                int PinWidth = 50;
                this.Width = 170;
                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                logo.UriSource = new Uri("/TKM;component/TKMImage/rec.png", UriKind.RelativeOrAbsolute);
                logo.EndInit();
                this.Chip_image.Source = logo;
                for (int i = 0; i < pin_n; i += 1)
                {
                    PinView pin = new PinView();
                    Thickness tkn = new System.Windows.Thickness(0, 1, 0, 1);
                    AddPin(pin, tkn, PinHeight, PinWidth, i, this.Left_pin);                                   
                }

                // The right side is filled from the highest id down to pin_n, so 16 pins put ids
                // 15 through 8 there in that order. The pin turns 180 degrees and its three labels
                // turn back -180 so their text stays upright.
                for (int i = pin_num - 1; i >= pin_n; i -= 1)
                {
                    PinView pin = new PinView();
                    SetTransform(pin, 180);
                    SetTransform(pin.Pin_display_name, -180);
                    SetTransform(pin.pin_num, -180);
                    SetTransform(pin.Pin_Ch_name, -180);
                    Thickness tkn = new System.Windows.Thickness(0, 1, 0, 1);
                    AddPin(pin, tkn, PinHeight, PinWidth, i, this.Right_pin);
                }

            }
            // For example, 32 pins give pin_n 8 and a height of (120 - 14) / 8 - 0.2 = 13.05. A
            // shape string matching neither branch builds no pins.
            if (ChipShape == "正方形")
            {
                this.Chip_Name.FontSize = 10;
                int pin_n = pin_num / 4;
                double PinHeight = ((double)(120 - ((pin_n - 1) * 2)) / pin_n) - 0.2;
                int PinWidth = 50;
                for (int i = 0; i < pin_n; i += 1)
                {
                    PinView pin = new PinView();
                    Thickness tkn = new System.Windows.Thickness(0, 1, 0, 1);
                    AddPin(pin, tkn, PinHeight, PinWidth, i, this.Left_pin);
                }
                // Bottom pins turn 270 degrees and their name and number labels turn 90, a full
                // turn in total, so the text reads normally. The rotation happens before layout,
                // so the 50-wide, PinHeight-tall pin takes PinHeight of width in the panel. These
                // pins get a horizontal margin instead of AddPin's vertical one.
                for (int i = pin_n; i < 2 * pin_n; i += 1)
                {
                    PinView pin = new PinView();
                    SetTransform(pin, 270);
                    SetTransform(pin.Pin_display_name, 90);
                    SetTransform(pin.pin_num, 90);
                    pin.Margin = new System.Windows.Thickness(0.5, 0, 1.5, 0);
                    pin.Height = PinHeight;
                    pin.Width = 50;
                    pin.Name = "Pin" + i;
                    pin.pinId = i.ToString();
                    pin.Pin_display_name.Content = "";
                    pin.pin_num.Content = i + 1;
                    this.Bottom_pin.Children.Add(pin);
                    PinControl.nameAndPin.Add(pin.pinId,pin);
                }
                // The right side holds ids 3 * pin_n - 1 down to 2 * pin_n, e.g. 23 down to 16 for
                // 32 pins.
                for (int i = 3 * pin_n - 1; i >= 2 * pin_n; i -= 1)
                {
                    PinView pin = new PinView();
                    SetTransform(pin, 180);
                    SetTransform(pin.Pin_display_name, -180);
                    SetTransform(pin.pin_num, -180);
                    SetTransform(pin.Pin_Ch_name, -180);
                    Thickness tkn = new System.Windows.Thickness(0, 1, 0, 1);
                    AddPin(pin, tkn, PinHeight, PinWidth, i, this.Right_pin);
                }
                // The top side holds the last pin_n ids in descending order, turned 90 degrees
                // with labels at -90.
                for (int i = 4 * pin_n - 1; i >= 3 * pin_n; i -= 1)
                {
                    PinView pin = new PinView();
                    SetTransform(pin, 90);
                    SetTransform(pin.Pin_display_name, -90);
                    SetTransform(pin.pin_num, -90);
                    pin.Margin = new System.Windows.Thickness(0.5, 0, 1.5, 0);
                    pin.Height = PinHeight;
                    pin.Width = 50;
                    pin.Name = "Pin" + i;
                    pin.Pin_display_name.Content = "";
                    pin.pinId = i.ToString();
                    pin.pin_num.Content = i + 1;
                    this.Top_pin.Children.Add(pin);
                    PinControl.nameAndPin.Add(pin.pinId, pin);
                }
               
            }
            this.Setpin(dicLocation);
        }

        #region 创建引脚界面
        /// <summary>
        /// Sizes and names one pin, stores i as pinId but shows i + 1 as its number, then adds it
        /// to the panel and to the map. Add throws if the id is already present.
        /// </summary>
        public void AddPin(PinView pin, Thickness tkn, double Height, double Width, int i, Panel con)
        {
            pin.Margin = tkn;
            pin.Height = Height;
            pin.Width = Width;
            pin.Name = "Pin" + i;
            pin.Pin_display_name.Content = "";
            pin.pinId = i.ToString();
            pin.pin_num.Content = i + 1;
            con.Children.Add(pin);
            PinControl.nameAndPin.Add(pin.pinId,pin);
        }
        #endregion
        #region 设置引脚
        /// <summary>
        /// Each key is the name to show and each value is a pin id string such as "0". An id with
        /// no created pin makes the indexer throw KeyNotFoundException.
        /// </summary>
        public void Setpin(Dictionary<string, string> dicLocation)
        {
            foreach (string str in dicLocation.Keys)
            {
                PinControl.nameAndPin[dicLocation[str]].Pin_display_name.Content = str;
            }
        }
        #endregion


        /// <summary>
        /// Uses LayoutTransform, so the panel measures and arranges the control at its rotated
        /// size.
        /// </summary>
        private void SetTransform(Control control, int angle)
        {
            TransformGroup tfg = new TransformGroup();
            RotateTransform rt = new RotateTransform(angle);
            tfg.Children.Add(rt);
            control.LayoutTransform = tfg;
        }
    }
}

/*
 * One threshold row for a channel. Each slider change shows the whole-number value in a label and
 * writes it into the shared static dictionary SelfAdaptionDebug.channelToThresholdSlider under the
 * channel label's text. The two buttons step the value down or up by one within 1 to 17. The
 * constructor disables all three inputs, so a caller must call SetControlEnabled(true) before any
 * edits.
 */
using System.Windows;
using System.Windows.Controls;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// Interaction logic for SliderItemControl.xaml
    /// </summary>
    public partial class SliderItemControl : UserControl
    {
        public SliderItemControl()
        {
            InitializeComponent();
            SetControlEnabled(false);
              

        }

        private void AllChanel_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged can fire while the XAML is still loading, before the named slider field
            // is assigned.
            if (SingleChanel_Slider!= null)
            {

                Slider_lable.Content =(int) SingleChanel_Slider.Value;
                // The indexer adds the channel key if it is missing and overwrites it if present,
                // so there is one entry per distinct label text.
                TKDebugManage.SelfAdaptionDebug.channelToThresholdSlider[Channel_name.Content.ToString()] = (int)SingleChanel_Slider.Value;
            }
           
        }

        private void delicacy_Click(object sender, RoutedEventArgs e)
        {
            // At 1 the value stays at 1; at 2 it drops to 1. The change raises ValueChanged, which
            // records the new value.
            if (SingleChanel_Slider.Value > 1)
                SingleChanel_Slider.Value = SingleChanel_Slider.Value - 1;

           
        }

        private void stabilization_Click(object sender, RoutedEventArgs e)
        {
            if (SingleChanel_Slider.Value < 17)
                SingleChanel_Slider.Value = SingleChanel_Slider.Value + 1;
        }


        public void SetControlEnabled(bool isEnabled)
        {

            this.delicacy.IsEnabled= isEnabled;
            this.SingleChanel_Slider.IsEnabled= isEnabled;
            this.stabilization.IsEnabled= isEnabled;

        }
    }
}

/*
 * Drives one WPF channel row that shows a number, a channel name, a status image and a results
 * text. Init fills the number and name, SetTKname and SetThreshold replace the name and results
 * text, and Setimage redraws the image from the public now_image field. Callers must assign
 * now_image before calling Setimage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TKControlLibrary.TKInteractiveControl
{
    /// <summary>
    /// управление, ТК и название канала
    /// </summary>
    public partial class InteractiveChannelControl : UserControl
    {
        public enum imagestate { unselected,selected,success}
        /// <summary>
        /// Starts as unselected, the enum's zero value, until a caller assigns it.
        /// </summary>
        public imagestate now_image;

        public InteractiveChannelControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化
        /// номер потока и номер ТК определяют канал
        /// </summary>
        public void Init(int num,int tkname) 
        {
            TK_num.Content = num;
            // For example, tkname 3 shows "TK3".
            TK_channel_name.Content = "TK" + tkname;
        }

        /// <summary>
        /// изменение статуса по нажатию мышью
        /// </summary>
        public void Setimage() 
        {
            // selected maps to black.jpg, success to greencircle.jpg, and any other value,
            // including unselected, to Greycircle.jpg.
            if (now_image == imagestate.selected)
            {
                BitmapImage binder_image = new BitmapImage();
                // UriSource only takes effect between BeginInit and EndInit.
                binder_image.BeginInit();
                binder_image.UriSource = new System.Uri("/TKM;component/TKMImage/black.jpg", System.UriKind.RelativeOrAbsolute);
                binder_image.EndInit();
                this.TK_image.Source = binder_image;
            }
            else if(now_image==imagestate.success)
            {
                BitmapImage binder_image = new BitmapImage();
                binder_image.BeginInit();
                binder_image.UriSource = new System.Uri("/TKM;component/TKMImage/greencircle.jpg", System.UriKind.RelativeOrAbsolute);
                binder_image.EndInit();
                this.TK_image.Source = binder_image;
            }
            else
            {
                BitmapImage binder_image = new BitmapImage();
                binder_image.BeginInit();
                binder_image.UriSource = new System.Uri("/TKM;component/TKMImage/Greycircle.jpg", System.UriKind.RelativeOrAbsolute);
                binder_image.EndInit();
                this.TK_image.Source = binder_image;
            }
        }

        /// <summary>
        /// установка имени ТК
        /// </summary>
        public void SetTKname(string tkvalue) 
        {
            // Replaces the "TK"-prefixed name from Init with the string exactly as given.
            TK_channel_name.Content = tkvalue;
        }

        /// <summary>
        /// установка результатов, которые нужно отобразить
        /// </summary>
        public void SetThreshold(string threshold) 
        {
            // The string is displayed unchanged.
            TK_debugging_results.Text = threshold;
        }
    }
}

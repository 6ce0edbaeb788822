/*
 * A single row pairing a name label with a port combo box. Whenever the selection changes, the row
 * records its label text mapped to the selected port in the shared ItemDict.my_dict, adding the
 * key or overwriting it. Init sets the name, fills the box and picks a default port, which stores
 * the first entry. InitPorts later reconciles the box with a new port list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TKControlLibrary.TKConfigControl
{
    public class SliderSettingItem : WrapPanel
    {
        public string name;
        private string[] channels;
        private int default_channel;
        private string tk;
        /// <summary>
        /// Row index from Init, used to build the fallback port name when the selected port is
        /// removed.
        /// </summary>
        private int i_count;
        private Label lb1_name = new Label();
        public ComboBox cb1_channel = new ComboBox();
        public SliderSettingItem()
        {
            this.InitComponents();
        }




        public void SetValue(string item)
        {
            this.cb1_channel.SelectedItem = item;


        }
        public void InitPorts(string[] _channels)
        {

            if (this.cb1_channel.Items.Count < _channels.Length)
            {
                // Adds only names not already present, so repeated calls do not duplicate entries.
                for (int i = 0; i < _channels.Length; i++)
                {
                    if (!this.cb1_channel.Items.Contains(_channels[i]))
                    {
                        this.cb1_channel.Items.Add(_channels[i]);

                    }
                }
            }
            else
            {
                // Walks backwards so that removing an item does not shift the indexes still to be
                // visited.
                for (int i = this.cb1_channel.Items.Count; i > 0; i--)
                {
                    if (!_channels.Contains(this.cb1_channel.Items[i - 1]))
                    {
                        // Before the selected port is removed, the selection moves to "TK_Ch" plus
                        // this row's index, e.g. row 2 moves to TK_Ch2.
                        if (this.cb1_channel.SelectedItem == this.cb1_channel.Items[i - 1])
                        {
                            this.cb1_channel.SelectedItem = "TK_Ch"+ i_count.ToString();
                        }
                        this.cb1_channel.Items.Remove(this.cb1_channel.Items[i - 1]);
                    }

                }
            }
        }



        public void Init(string _name, string[] _channels, int _default_channel, string _tk, int _i)
        {

            this.name = _name;
            this.channels = _channels;
            this.default_channel = _default_channel;
            this.tk = _tk;
            this.i_count = _i;

            this.lb1_name.Content = this.name;
            this.cb1_channel.Items.Clear();
            for (int i = 0; i < this.channels.Length; i++)
            {
                this.cb1_channel.Items.Add(this.channels[i]);
            }

            // Setting the index fires the selection handler, so the row's mapping is stored as
            // soon as Init runs.
            this.cb1_channel.SelectedIndex = default_channel;

        }



        private void cb1_channel_SelectedIndexChanged(object sender, EventArgs e)
        {
            //根据节点编号匹配键名，对应的绑定电极为键值，切换下拉框，更新对应的键值对

            if (ItemDict.my_dict.ContainsKey(this.lb1_name.Content.ToString()))
            {
                // The key is the displayed row name, so two rows with the same name share one
                // entry.
                ItemDict.my_dict[this.lb1_name.Content.ToString()] = this.cb1_channel.SelectedItem.ToString() ;
            }
            else
            {
                ItemDict.my_dict.Add(this.lb1_name.Content.ToString(), this.cb1_channel.SelectedItem.ToString());
            }
        }

        private void InitComponents()
        {
            this.Margin = new Thickness(20, 3, 3, 3);
            this.cb1_channel.Width = 120;
            this.cb1_channel.Height = 20;
            this.cb1_channel.Margin = new Thickness(20, 3, 3, 3);
            this.cb1_channel.SelectionChanged += new SelectionChangedEventHandler(this.cb1_channel_SelectedIndexChanged);



            this.Children.Add(this.lb1_name);
            this.Children.Add(this.cb1_channel);



        }
    }
    }

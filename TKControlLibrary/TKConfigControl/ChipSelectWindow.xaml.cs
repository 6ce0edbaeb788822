/*
 * Shows a chip picker: a two-level tree of chips from TKStart.chipList with their chip items
 * beneath, a search box that filters the tree, and a text panel describing the selected node. On
 * opening, the item whose name equals TKStart.tKChipItem's is selected and its chip expanded.
 * Confirming with the OK button or a double-click on an item passes the chosen TKChipItem to
 * updateChipimage subscribers and closes the window. Filtering hides items that do not match and
 * then moves the selection, so SetVisibility must run before EnsureSelectItem.
 */
using System;
using System.Linq;
using TKChipClassLibrary;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using TKControlLibrary.TKDebugManage;
namespace TKControlLibrary.TKConfigControl
{
    /// <summary>
    /// ChipSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChipSelectWindow : Window
    {
        /// <summary>
        /// Raised with the chosen chip item when a selection is confirmed.
        /// </summary>
        public delegate void UpdateChipimage(TKChipItem chipitem);
        public event UpdateChipimage updateChipimage;
        public ChipSelectWindow()
        {
            InitializeComponent();
            InitChipTree();
            foreach (TreeViewItem tvitem in this.chip_tree.Items)
            {
                foreach (TreeViewItem tvitem1 in tvitem.Items)
                {
                    // Matching is by header text. The first item whose name equals the current one
                    // is selected and the constructor returns.
                    if (TKStart.tKChipItem.ChipItemName != tvitem1.Header.ToString())
                    {
                        continue;
                    }
                    tvitem1.IsSelected = true;
                    tvitem.IsExpanded = true;
                    return;
                }
            }
        }
        public void InitChipTree()
        {
            // Each node keeps its data object in Tag, which the handlers below cast back.
            // Top-level nodes hold a TKChip and their children hold a TKChipItem.
            foreach (var chip in TKStart.chipList)
            {
                TreeViewItem tvItem = new TreeViewItem();
                tvItem.Header = chip.ChipName;
                tvItem.Tag = chip;
                foreach (var chipItem in chip.TKChipItems)
                {
                    TreeViewItem tvItem2 = new TreeViewItem();
                    tvItem2.Header = chipItem.ChipItemName;
                    tvItem2.Tag = chipItem;
                    tvItem2.MouseDoubleClick += new MouseButtonEventHandler(TreeViewItem2_MouseDoubleClick);
                    tvItem.Items.Add(tvItem2);
                }
                this.chip_tree.Items.Add(tvItem);
            }
        }

        void TreeViewItem2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ok_btn_Click(null, null);
        }
        /// <summary>
        /// If a chip node with children is selected, its first item becomes the selection.
        /// SelectedItem is then read again, so the event receives that child's TKChipItem. A chip
        /// node without children holds a TKChip in Tag, so the cast yields null. The window closes
        /// whether or not anything was chosen.
        /// </summary>
        private void ok_btn_Click(object sender, RoutedEventArgs e)
        {
            if (this.chip_tree.SelectedItem != null)
            {
                TreeViewItem thisTvItem = (this.chip_tree.SelectedItem as TreeViewItem);
                if (thisTvItem.Items.Count > 0)
                {
                    thisTvItem.IsExpanded = true;
                    TreeViewItem childTvItem = thisTvItem.Items[0] as TreeViewItem;
                    childTvItem.IsSelected = true;
                }
                if (updateChipimage != null)
                {
                    updateChipimage((this.chip_tree.SelectedItem as TreeViewItem).Tag as TKChipItem);
                }
            }
            this.Close();
        }

        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A node without children is read as a chip item. It shows its own remark when there is
        /// one, and otherwise the parent chip's remark. A node with children shows the chip's name
        /// and remark.
        /// </summary>
        private void chip_tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tv = (sender as TreeView);
            if (tv.SelectedItem == null)
            {
                return;
            }
            var thisTvItem = tv.SelectedItem as TreeViewItem;
            if (thisTvItem.Items.Count == 0)
            {
                var item = thisTvItem.Tag as TKChipItem;
                info_text.Text = "芯片名称: " + item.ChipItemName + "\n";
                info_text.Text += "芯片管脚个数: " + item.PinNum + "\n";
                if (item.ChipItemRemark != null)
                {
                    info_text.Text += "说明：" + item.ChipItemRemark + "\n";
                    return;
                }
                info_text.Text += "说明：" + item.Parent.ChipRemark + "\n";
                return;
            }
            var item2 = thisTvItem.Tag as TKChip;
            info_text.Text = "芯片名称: " + item2.ChipName + "\n";
            info_text.Text += "说明：" + item2.ChipRemark + "\n";
        }
        /// <summary>
        /// Matches item headers by case-insensitive substring; chip headers are not searched. A
        /// chip stays visible only while at least one of its items matches. An empty filter matches
        /// every item, since Contains returns true for an empty string.
        /// </summary>
        private void SetVisibility(string match)
        {
            match = match.ToUpper();
            foreach (TreeViewItem tvItem1 in this.chip_tree.Items)
            {
                bool match_chip = false;
                foreach (TreeViewItem tvItem2 in tvItem1.Items)
                {
                    if (tvItem2.Header.ToString().ToUpper().Contains(match))
                    {
                        tvItem2.Visibility = Visibility.Visible;
                        match_chip = true;
                        continue;
                    }
                    tvItem2.Visibility = Visibility.Collapsed;
                }
                if (match_chip)
                {
                    tvItem1.Visibility = Visibility.Visible;
                    continue;
                }
                tvItem1.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Keeps the current selection only when it is the active TKStart.tKChipItem and still
        /// visible, and expands its ancestors. Otherwise a selected item is deselected and the
        /// first visible item in tree order is selected. If no item is visible, nothing new is
        /// selected.
        /// </summary>
        private void EnsureSelectItem()
        {
            TreeViewItem tvItem = this.chip_tree.SelectedItem as TreeViewItem;
            if (tvItem != null)
            {
                var item = tvItem.Tag as TKChipItem;
                if (item != null && item == TKStart.tKChipItem)
                {
                    if (tvItem.Visibility == Visibility.Visible)
                    {
                        ExpandTree(tvItem);
                        return;
                    }
                    else
                        tvItem.IsSelected = false;
                }
                else if (item != null)
                    tvItem.IsSelected = false;
            }

            foreach (TreeViewItem tvItem1 in this.chip_tree.Items)
            {
                foreach (TreeViewItem tvItem2 in tvItem1.Items)
                {
                    if (tvItem2.Visibility == Visibility.Visible)
                    {
                        tvItem2.IsSelected = true;
                        ExpandTree(tvItem2);
                        return;
                    }
                }

            }
        }


        /// <summary>
        /// Walks up through TreeViewItem parents and stops at a top-level node, whose Parent is the
        /// TreeView itself.
        /// </summary>
        private void ExpandTree(TreeViewItem item)
        {
            item.IsExpanded = true;
            TreeViewItem tvp = item.Parent as TreeViewItem;
            if (tvp != null)
            {
                ExpandTree(tvp);
            }
        }
        /// <summary>
        /// The filter handler is attached here, so typing filters the tree only once the window has
        /// loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            search_cb.TextChanged += new TextChangedEventHandler(Text_box_TextChanged);
        }

        /// <summary>
        /// Leading and trailing spaces are ignored, so " abc " filters the same as "abc".
        /// </summary>
        private void Text_box_TextChanged(object sender, TextChangedEventArgs e)
        {
            string match = (sender as System.Windows.Controls.TextBox).Text.Trim();
            SetVisibility(match);
            EnsureSelectItem();
        }
    }
}

/*
 * Declares the ItemChanged callback shape: a sender plus the newly chosen item as an int.
 */
using System.Windows.Controls;

namespace TKControlLibrary.TKConfigControl
{
    public delegate void ItemChanged(object sender, int new_item);
}

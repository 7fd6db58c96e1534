/*
 * Handler signature for a selected item changing, given the sender and its event args.
 */
namespace VELVAVIK.Framework.WPF.Controls
{
    using System.Windows;

    public delegate void SelectedItemChangingEventHandler(object sender, SelectedItemChangingEventArgs e);
}

/*
 * Handler signature for a num-pad routed event, given the sender and its args.
 */
namespace VELVAVIK.Framework.WPF
{
    using System.Windows;

    public delegate void NumPadRoutedEventHandler(object sender, NumPadRoutedEventArgs eventArgs);
}

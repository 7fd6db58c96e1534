/*
 * Handler signature for validation raised before an element loses focus, with its args.
 */
namespace VELVAVIK.Framework.WPF
{
    public delegate void PreLostFocusValidationHandler(object sender, PreLostFocusValidationEventArgs e);
}

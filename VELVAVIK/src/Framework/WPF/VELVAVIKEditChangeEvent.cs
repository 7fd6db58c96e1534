/*
 * Handler delegates for edit control changes: user selection, user text changing, edit value
 * changed and changing, and user value changed; each takes the sender and its own event args type.
 */
namespace VELVAVIK.Framework.WPF
{
    public delegate void UserSelectionChangedEventHandler(object sender, UserSelectionChangedEventArgs eventArgs);

    public delegate void UserTextChangingEventHandler(object sender, UserTextChangingEventArgs eventArgs);

    public delegate void VELVAVIKEditValueChangedEventHandler(object sender, VELVAVIKEditValueChangedEventArgs e);

    public delegate void VELVAVIKEditValueChangingEventHandler(object sender, VELVAVIKEditValueChangingEventArgs e);

    public delegate void UserValueChangedEventHandler(object sender, UserValueChangedEventArgs eventArgs);
}

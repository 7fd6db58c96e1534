/*
 * Chooses which side a requested binding refresh writes to; UpdateSource is zero.
 */
namespace VELVAVIK.Framework.MVVM
{
    public enum RequestUpdateCurrentBindingMode
    {
        UpdateSource = 0,
        UpdateTarget
    }
}

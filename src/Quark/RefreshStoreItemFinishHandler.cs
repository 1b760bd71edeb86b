/*
 * Callback type with no parameters and no return value.
 */
namespace Quark
{
    public delegate void RefreshStoreItemFinishHandler();
}

/*
 * Parameterless void callback type, declared in the Quark namespace.
 */
namespace Quark
{
    public delegate void PurchaseStateHandler();
}

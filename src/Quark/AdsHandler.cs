/*
 * Declares a parameterless void callback type in the Quark namespace.
 */
namespace Quark
{
    public delegate void AdsHandler();
}

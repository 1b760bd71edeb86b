/*
 * Enum of two values: Soomla is 0 and Reign is 1.
 */
namespace Quark
{
    public enum PlatformType
    {
        Soomla,
        Reign
    }
}

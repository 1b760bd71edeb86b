/*
 * Callback type taking one message string and returning nothing.
 */
namespace Quark
{
    public delegate void StringHandler(string message);
}

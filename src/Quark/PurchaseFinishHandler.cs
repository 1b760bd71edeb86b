/*
 * Callback type taking an item id, an amount and a payload string.
 */
namespace Quark
{
    public delegate void PurchaseFinishHandler(string itemid, int amount, string payload);
}

// Replacement for DOTween's DG.Tweening.Core delegates and DG.Tweening.Core.Enums (part of the DOTween replacement): the getter and setter a tween drives, and play versus jump.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Core.Enums
{
    // Update: the tween plays (sequence callbacks and OnStart fire); Goto: it jumps (they do not).
    internal enum UpdateMode
    {
        Update,
        Goto
    }
}

// Stand-in for TouchScript.Layers' TouchLayer (8.x): nothing is raycast here, so a hit test misses.
using TouchScript.Hit;
using UnityEngine;

namespace TouchScript.Layers
{
    public abstract class TouchLayer : MonoBehaviour
    {
        public enum LayerHitResult
        {
            Error = 0,
            Hit = 1,
            Miss = 2
        }

        public virtual LayerHitResult Hit(Vector2 position, out TouchHit hit)
        {
            hit = default(TouchHit);
            return LayerHitResult.Miss;
        }
    }
}

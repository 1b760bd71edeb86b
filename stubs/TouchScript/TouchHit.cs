// Stand-in for TouchScript.Hit's TouchHit (8.x): what a layer's hit test found.
using UnityEngine;

namespace TouchScript.Hit
{
    public struct TouchHit
    {
        public Transform Transform { get; internal set; }
    }
}

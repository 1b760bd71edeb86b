// Stand-in for TouchScript's TouchPoint (8.x): a touch's screen position, hit layer and target; no device is here, so none is ever made.
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript
{
    public class TouchPoint
    {
        public Vector2 Position { get; internal set; }

        public TouchLayer Layer { get; internal set; }

        public Transform Target { get; internal set; }
    }
}

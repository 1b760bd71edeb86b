// Stand-in for TouchScript.Gestures' TransformGesture: a component the game switches on and off; no touch moves it
// here, so Transformed is never raised.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class TransformGesture : MonoBehaviour
    {
        public event EventHandler<EventArgs> Transformed;

        public Vector3 DeltaPosition { get; private set; }
    }
}

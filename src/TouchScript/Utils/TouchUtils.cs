using TouchScript.Hit;
using UnityEngine;

namespace TouchScript.Utils
{
    /// <summary>
    /// Various helpers which manipulate <see cref="TouchPoint"/>.
    /// </summary>
    public static class TouchUtils
    {
        #region Public methods

        /// <summary>
        /// Checks if a touch hits an object in scene.
        /// </summary>
        /// <param name="touch">Touch touch to check for hit.</param>
        /// <param name="target">Target to check for hit.</param>
        /// <returns>True if the touch hits the target. False otherwise.</returns>
        public static bool IsTouchOnTarget(TouchPoint touch, Transform target)
        {
            // A null touch, a touch without a layer, or a null target is a miss, and no hit test
            // runs.
            if (touch == null || touch.Layer == null || target == null) return false;

            TouchHit hit;
            var result = touch.Layer.Hit(touch.Position, out hit);
            if (result == TouchScript.Layers.TouchLayer.LayerHitResult.Hit)
            {
                // A hit on the target or on any of its descendants counts.
                if (target == hit.Transform || hit.Transform.IsChildOf(target))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if a touch hits its target.
        /// </summary>
        /// <param name="touch">Touch touch to check for hit.</param>
        /// <returns>True if the touch hits its' target. False otherwise.</returns>
        public static bool IsTouchOnTarget(TouchPoint touch)
        {
            if (touch == null) return false;
            // A touch with no Target returns false through the null check above.
            return IsTouchOnTarget(touch, touch.Target);
        }

        #endregion
    }
}

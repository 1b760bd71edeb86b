/*
 * Converts world-space points, directions and vectors into the parent space that a transform's
 * local values use.
 */
#region

using UnityEngine;

#endregion

namespace TouchScript.Utils
{
    internal static class TransformUtils
    {
        #region Public methods

        /// <summary>
        /// With no parent, local space and world space coincide, so the input is returned
        /// unchanged.
        /// </summary>
        public static Vector3 GlobalToLocalPosition(Transform transform, Vector3 global)
        {
            if (transform.parent == null)
                return global;
            return transform.parent.InverseTransformPoint(global);
        }

        public static Vector3 GlobalToLocalDirection(Transform transform, Vector3 global)
        {
            if (transform.parent == null)
                return global;
            return transform.parent.InverseTransformDirection(global);
        }

        /// <summary>
        /// Recurses up to the root, then undoes each parent's rotation and scale from the top down,
        /// ignoring position. For example, a root-level parent scaled (2,1,0) with no rotation maps
        /// (4,3,5) to (2,3,0), because a zero scale axis gives 0 instead of dividing by zero.
        /// </summary>
        public static Vector3 GlobalToLocalVector(Transform transform, Vector3 global)
        {
            var parent = transform.parent;
            if (parent == null) return global;

            var scale = parent.localScale;
            var res = GlobalToLocalVector(parent, global);
            res = Quaternion.Inverse(parent.localRotation)*res;
            res.x = Mathf.Approximately(scale.x, 0) ? 0 : res.x/scale.x;
            res.y = Mathf.Approximately(scale.y, 0) ? 0 : res.y/scale.y;
            res.z = Mathf.Approximately(scale.z, 0) ? 0 : res.z/scale.z;

            return res;
        }

        #endregion
    }
}

// Stand-in for UnityEngine.Ray (engine stand-in): a half-line by origin and unit direction, members the game calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        // The direction is normalized.
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }
}

using UnityEngine;

namespace TouchScript.Utils
{
    /// <summary>
    /// Utils to create projections from x/y positions of touches to object in 3D.
    /// </summary>
    public static class ProjectionUtils
    {
        #region Public methods

        /// <summary>
        /// Gets the projection of touch position onto a plane as seen by a camera.
        /// </summary>
        /// <param name="position">2D window position i.e. <see cref="TouchPoint.Position"/>.</param>
        /// <param name="camera">Camera to use for projection.</param>
        /// <param name="projectionPlane">Plane to project touch onto.</param>
        /// <returns>3D position of the touch projected onto the plane.</returns>
        public static Vector3 CameraToPlaneProjection(Vector2 position, Camera camera, Plane projectionPlane)
        {
            var dist = 0f;
            var ray = camera.ScreenPointToRay(position);
            // Raycast misses with distance 0 for a ray parallel to the plane, and with a negative
            // distance when the plane lies behind the ray.
            var hit = projectionPlane.Raycast(ray, out dist);
            // Only the parallel case takes this fallback: the plane point nearest the world
            // origin, whatever the touch position.
            if (!hit && Mathf.Approximately(dist, 0))
            {
                // ray is inside of the place => project outwards from the camera
                return -projectionPlane.normal * projectionPlane.GetDistanceToPoint(Vector3.zero);
            }
            return ray.origin + ray.direction * dist;
        }

        /// <summary>
        /// Gets the projection of touch position onto a plane seen from the infite distance.
        /// </summary>
        /// <param name="position">2D window position i.e. <see cref="TouchPoint.Position"/>.</param>
        /// <param name="projectionPlane">Plane to project touch onto.</param>
        /// <returns>3D position of the touch projected onto the plane.</returns>
        public static Vector3 ScreenToPlaneProjection(Vector2 position, Plane projectionPlane)
        {
            var dist = 0f;
            // Pixel x/y become world x/y at z 0, cast along +Z, so the plane must live in that
            // same pixel space.
            var ray = new Ray(position, Vector3.forward);
            var hit = projectionPlane.Raycast(ray, out dist);
            if (!hit && Mathf.Approximately(dist, 0))
            {
                // ray is inside of the place => project outwards from the camera
                return -projectionPlane.normal * projectionPlane.GetDistanceToPoint(Vector3.zero);
            }
            // Along +Z this is (x, y, dist); a negative dist puts the point behind z 0.
            return ray.origin + new Vector3(0, 0, dist);
        }

        #endregion
    }
}

// Stand-in for UnityEngine's renderers, cameras, canvases and Screen (engine stand-in): they keep what the game sets
// and nothing is drawn. Camera.main and the camera's screen-to-world math work as in Unity.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        Material m_Material;
        [SerializeField]
        int m_SortingOrder;
        bool ownsMaterial;

        // As in Unity, the first read gives this renderer its own copy of its material (a copy made by Instantiate
        // starts from the original's material).
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    Material shared = m_Material;
                    m_Material = shared != null ? Instantiate(shared) : new Material();
                    m_Material.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
                    ownsMaterial = true;
                }
                return m_Material;
            }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField]
        Sprite m_Sprite;
        [SerializeField]
        Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField]
        Vector3[] m_Positions = new Vector3[0];

        [Obsolete("Use positionCount instead.")]
        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_Positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }

    public class Camera : Behaviour
    {
        // What a scene would set; Unity's defaults.
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        // The first enabled camera, on an active object, tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in PlayerLoop.AllGameObjects())
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
                        continue;
                    foreach (Camera c in go.GetComponents<Camera>())
                        if (c.enabled)
                            return c;
                }
                return null;
            }
        }

        // A screen point (pixels, z = distance in front of the camera) in world space.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = 2f * position.x / Screen.width - 1f;
            float ny = 2f * position.y / Screen.height - 1f;
            float halfHeight = orthographic ? orthographicSize : position.z * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return transform.position + transform.rotation * new Vector3(nx * halfWidth, ny * halfHeight, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        float m_Alpha = 1f;
        [SerializeField]
        bool m_Interactable = true;
        [SerializeField]
        bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    // A portrait phone screen of fixed size.
    public static class Screen
    {
        public static int width
        {
            get { return 720; }
        }

        public static int height
        {
            get { return 1280; }
        }

        public static bool fullScreen { get; set; }

        public static int sleepTimeout { get; set; } = -2;
    }
}

// Stand-in for the Unity engine's Camera (not the engine): an orthographic view that maps screen points to world points; renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_Aspect = -1f;

        public bool orthographic { get; set; } = true;

        public float orthographicSize
        {
            get => m_OrthographicSize;
            set => m_OrthographicSize = value;
        }

        // Screen width / height unless set.
        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height;
            set => m_Aspect = value;
        }

        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.LiveComponents())
                {
                    if (c is Camera cam && cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Ignores the camera's rotation and the orthographic flag, mapping the whole Screen onto
        /// an unrotated orthographic view; Unity applies rotation, perspective and the camera's
        /// viewport rect.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                cam.x + (position.x / Screen.width * 2f - 1f) * halfWidth,
                cam.y + (position.y / Screen.height * 2f - 1f) * halfHeight,
                cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                ((position.x - cam.x) / halfWidth + 1f) / 2f * Screen.width,
                ((position.y - cam.y) / halfHeight + 1f) / 2f * Screen.height,
                position.z - cam.z);
        }
    }
}

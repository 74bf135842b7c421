// Stand-in for the Unity engine's 2D physics (not the engine): box colliders, a point Raycast, trigger enters by box overlap; no bodies, no movement.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, "GridSlot", "CloudDestroy"
        };

        // The project's layer table.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] != null && names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;

        public Vector2 offset
        {
            get => m_Offset;
            set => m_Offset = value;
        }

        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;

        internal virtual bool Holds(Vector2 point) => false;

        internal virtual Rect WorldBox => new Rect();
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        // transform.position + offset, size times the lossy scale.
        internal override Rect WorldBox
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float w = m_Size.x * System.Math.Abs(scale.x);
                float h = m_Size.y * System.Math.Abs(scale.y);
                Vector3 p = transform.position;
                // The box ignores rotation. The offset is added in world units, not scaled by the
                // lossy scale. Unity's BoxCollider2D turns with the transform and scales its
                // offset.
                return new Rect(p.x + offset.x - w / 2f, p.y + offset.y - h / 2f, w, h);
            }
        }

        internal override bool Holds(Vector2 point) => WorldBox.Contains(point);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static HashSet<(int, int)> overlapping = new HashSet<(int, int)>();

        // The stand-in tests the origin point only: the first active, enabled box collider on a
        // layer in the mask that holds it.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Holds(origin))
                {
                    return new RaycastHit2D { collider = c };
                }
            }
            return new RaycastHit2D();
        }

        private static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (Component c in Engine.LiveComponents())
            {
                if (c is Collider2D col && col.Live)
                {
                    list.Add(col);
                }
            }
            return list;
        }

        // Engine: once per frame after Update and coroutines, OnTriggerEnter2D to both objects'
        // behaviours for every pair of boxes that began to overlap.
        internal static void SendTriggerEnters()
        {
            List<Collider2D> colliders = Colliders();
            var now = new HashSet<(int, int)>();
            var began = new List<(Collider2D, Collider2D)>();
            // Every pair of live boxes on different objects counts here. Unity sends trigger
            // messages only when one collider is a trigger and a Rigidbody2D is involved, and it
            // also sends stay and exit messages.
            for (int i = 0; i < colliders.Count; i++)
            {
                Rect a = colliders[i].WorldBox;
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (colliders[i].gameObject == colliders[j].gameObject)
                    {
                        continue;
                    }
                    Rect b = colliders[j].WorldBox;
                    if (a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax) // touching edges do not count
                    {
                        var key = (colliders[i].GetInstanceID(), colliders[j].GetInstanceID());
                        now.Add(key);
                        if (!overlapping.Contains(key))
                        {
                            began.Add((colliders[i], colliders[j]));
                        }
                    }
                }
            }
            overlapping = now;
            foreach ((Collider2D a, Collider2D b) in began)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        // Unity sends collision messages to every MonoBehaviour on the object.
        private static void SendTrigger(Collider2D self, Collider2D other)
        {
            if (Object.IsNull(self) || Object.IsNull(other))
            {
                return;
            }
            foreach (Component c in self.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    Engine.Send(c, "OnTriggerEnter2D", other);
                }
            }
        }

        internal static void Reset()
        {
            overlapping = new HashSet<(int, int)>();
        }
    }
}

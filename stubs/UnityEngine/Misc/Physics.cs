// Part of the stand-in of the Unity engine: rays, colliders, Physics.RaycastAll (boxes tested against the ray), the 2D boxes'
// triggers (Physics2D) and layers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }

        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal float m_Distance;
        internal Vector3 m_Point;

        public Collider collider { get { return m_Collider; } }

        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }

        public float distance { get { return m_Distance; } }

        public Vector3 point { get { return m_Point; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // Distance along the ray to the box (axis-aligned in the world, scaled as its transform), or -1 when missed.
        internal float Hit(Ray ray, float maxDistance)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(m_Center, scale);
            Vector3 half = Vector3.Scale(m_Size, scale) * 0.5f;
            float near = 0f, far = maxDistance;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = ray.origin[axis], d = ray.direction[axis];
                float lo = c[axis] - Mathf.Abs(half[axis]), hi = c[axis] + Mathf.Abs(half[axis]);
                if (Mathf.Approximately(d, 0f))
                {
                    if (o < lo || o > hi)
                        return -1f;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far)
                    return -1f;
            }
            // A ray that starts inside the box hits it here at distance 0. Unity's raycasts do not
            // detect colliders that contain the ray's origin.
            return near;
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] Vector2 m_Offset;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        void Awake() { Physics2D.s_Boxes.Add(this); }

        // The two boxes meet (axis-aligned in the world, scaled as their transforms).
        internal bool Overlaps(BoxCollider2D other)
        {
            for (int axis = 0; axis < 2; axis++)
            {
                if (Mathf.Abs(Centre(axis) - other.Centre(axis)) > HalfSize(axis) + other.HalfSize(axis))
                    return false;
            }
            return true;
        }

        float Centre(int axis) { return transform.position[axis] + m_Offset[axis] * transform.lossyScale[axis]; }

        float HalfSize(int axis) { return Mathf.Abs(m_Size[axis] * transform.lossyScale[axis]) * 0.5f; }
    }

    // Each frame, two enabled 2D boxes on active objects that have come to meet since the last frame tell each other's
    // behaviours (OnTriggerEnter2D with the other's collider).
    public static class Physics2D
    {
        internal static readonly List<BoxCollider2D> s_Boxes = new List<BoxCollider2D>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> s_Meeting = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        /// <summary>
        /// Here any two overlapping boxes report to each other, with no trigger flag or Rigidbody2D
        /// needed, and no OnTriggerStay2D or OnTriggerExit2D is sent. Unity sends OnTriggerEnter2D
        /// only when a collider is a trigger and a Rigidbody2D takes part.
        /// </summary>
        internal static void Simulate()
        {
            s_Boxes.RemoveAll(b => b.m_Destroyed);
            BoxCollider2D[] boxes = s_Boxes.Where(b => b.isActiveAndEnabled).ToArray();
            HashSet<(BoxCollider2D, BoxCollider2D)> meeting = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Length; i++)
            {
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    if (!a.isActiveAndEnabled || !b.isActiveAndEnabled || !a.Overlaps(b) || !meeting.Add((a, b)) || s_Meeting.Contains((a, b)))
                        continue;
                    Enter(a, b);
                    Enter(b, a);
                }
            }
            s_Meeting = meeting;
        }

        static void Enter(BoxCollider2D box, Collider2D other)
        {
            foreach (MonoBehaviour mb in box.GetComponents<MonoBehaviour>())
            {
                System.Reflection.MethodInfo m = Engine.FindMethod(mb.GetType(), "OnTriggerEnter2D");
                if (m != null && m.GetParameters().Length == 1 && mb.isActiveAndEnabled)
                    Engine.Call(mb, () => m.Invoke(mb, new object[] { other }));
            }
        }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Engine.AllSceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled)
                        continue;
                    float d = box.Hit(ray, maxDistance);
                    if (d >= 0f)
                        hits.Add(new RaycastHit { m_Collider = box, m_Distance = d, m_Point = ray.GetPoint(d) });
                }
            }
            return hits.ToArray();
        }
    }

    public struct LayerMask
    {
        // Unity's own layers, then the project's, given the next free number the first time they are named.
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>
        /// An unknown name gets the next free number here, starting at 8, until 32 layers exist.
        /// Unity returns -1 for a name that is not set up in the project.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            int i = s_Names.IndexOf(layerName);
            if (i >= 0)
                return i;
            if (s_Names.Count >= 32)
                return -1;
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
    }
}

// Stand-in for Unity (UnityEngine): not the engine; colliders and Rigidbody hold their state; a collider's world bounds come from its transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }

    public class Collider : Component
    {
        // Every collider made (components are always constructed); Physics walks this instead of the whole scene.
        internal static readonly List<Collider> all = new List<Collider>();
        public Collider() { all.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // World-space axis-aligned box around the collider; empty (zero) when disabled or inactive, as Unity reports.
        public Bounds bounds
        {
            get
            {
                Vector3 c, s;
                if (!enabled || !gameObject.activeInHierarchy || !LocalBox(out c, out s)) return new Bounds();
                return TransformBox(transform.localToWorldMatrix, c, s);
            }
        }

        // The shape in local space as a box (center, size); false when there is no shape.
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size) { center = size = Vector3.zero; return false; }

        internal static Bounds TransformBox(Matrix4x4 m, Vector3 c, Vector3 s)
        {
            Vector3 e = s * 0.5f, wc = m.MultiplyPoint3x4(c);
            // Extents of the transformed box: sum of absolute column contributions.
            Vector3 we = new Vector3(
                System.Math.Abs(m.m00 * e.x) + System.Math.Abs(m.m01 * e.y) + System.Math.Abs(m.m02 * e.z),
                System.Math.Abs(m.m10 * e.x) + System.Math.Abs(m.m11 * e.y) + System.Math.Abs(m.m12 * e.z),
                System.Math.Abs(m.m20 * e.x) + System.Math.Abs(m.m21 * e.y) + System.Math.Abs(m.m22 * e.z));
            return new Bounds(wc, we * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
    }

    public class MeshCollider : Collider
    {
        Mesh m_mesh;
        bool m_meshSet;
        // Unity fills sharedMesh from the MeshFilter when the collider is added; here it is read from it until set.
        public Mesh sharedMesh
        {
            get { if (!m_meshSet) { var f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } return m_mesh; }
            set { m_mesh = value; m_meshSet = true; }
        }
        public bool convex { get; set; }
        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            Mesh m = sharedMesh;
            if (m == null) { c = s = Vector3.zero; return false; }
            Bounds b = m.bounds; c = b.center; s = b.size; return true;
        }
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
    }
}

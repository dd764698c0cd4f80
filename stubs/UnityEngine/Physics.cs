// A plain stand-in for Unity's 2D physics, written from the calls that src/ and example/ make; it
// is not Unity. Boxes are axis-aligned and bodies have no gravity and no contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        // The box turned by its object's z angle, as an axis-aligned box at the object's position.
        public override Bounds bounds
        {
            get
            {
                double r = transform.eulerAngles.z * Math.PI / 180;
                float c = (float)Math.Abs(Math.Round(Math.Cos(r), 6)), s = (float)Math.Abs(Math.Round(Math.Sin(r), 6));
                return new Bounds(transform.position, new Vector3(size.x * c + size.y * s, size.x * s + size.y * c, 0));
            }
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic }

    // A Dynamic body moves by its velocity each fixed step; a Kinematic one does not.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public float distance;
        public Collider2D collider;
        public Transform transform => collider?.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class LayerMask
    {
        internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI",
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };

        public static int NameToLayer(string name) => Array.IndexOf(names, name);
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        /// <summary>
        /// Every enabled collider of an active object on the mask's layers that the ray meets, nearest
        /// first; a ray that starts inside a box meets it at its origin.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return hits.ToArray();
            foreach (Collider2D col in Host.live<Collider2D>())
            {
                if (col.enabled && !col.dead && col.gameObject.activeInHierarchy && (layerMask & (1 << col.gameObject.layer)) != 0
                    && entry(col.bounds, origin, dir, distance, out float at))
                {
                    hits.Add(new RaycastHit2D { point = origin + dir * at, distance = at, collider = col });
                }
            }
            return hits.OrderBy(hit => hit.distance).ToArray();
        }

        // Where the ray enters the box, by the slab method.
        private static bool entry(Bounds box, Vector2 origin, Vector2 dir, float distance, out float at)
        {
            double near = 0, far = distance;
            float[] o = { origin.x, origin.y }, d = { dir.x, dir.y }, lo = { box.min.x, box.min.y }, hi = { box.max.x, box.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) near = double.MaxValue;
                    continue;
                }
                double t1 = ((double)lo[i] - o[i]) / d[i], t2 = ((double)hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            at = (float)near;
            return near <= far;
        }
    }
}

// Stand-in for the Unity engine (not Unity's code): colliders, a character controller that stops
// on the ground, and raycasts against the world bounds of the enabled colliders.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
        public Bounds bounds { get { return LocalBounds.Transformed(transform.localToWorldMatrix); } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds LocalBounds
        {
            get
            {
                if (sharedMesh != null) return sharedMesh.bounds;
                MeshFilter mf = GetComponent<MeshFilter>();
                return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds();
            }
        }
    }

    public class CharacterController : Collider
    {
        public float height = 2f, radius = 0.5f;
        internal override Bounds LocalBounds { get { return new Bounds(Vector3.zero, new Vector3(radius * 2, height, radius * 2)); } }

        /// <summary>
        /// Moves the body; a downward move stops with its feet on the first solid collider below
        /// its centre, and a body sunk into that collider is lifted onto it.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (motion.y < 0)
            {
                RaycastHit hit;
                if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, height / 2 - motion.y, Physics.DefaultRaycastLayers, false))
                {
                    motion.y = height / 2 - hit.distance;
                }
            }
            transform.position += motion;
        }
    }

    public class Rigidbody : Component { public bool freezeRotation; }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Vector2 textureCoord;
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
                                           "preview_True", "prev_nonHit", "lod_0", "lod_1", "raycheckForZ", "terrain" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }

        /// <summary>
        /// The nearest enabled collider on the mask whose world bounds the ray meets within the
        /// distance; a collider holding the ray's origin is not hit, as from inside a body.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return Raycast(ray, out hit, distance, layerMask, true); }
        internal static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask, bool hitTriggers)
        {
            hit = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.active || ((1 << go.layer) & layerMask) == 0) continue;
                foreach (Collider c in go.components.OfType<Collider>())
                {
                    if (!c.enabled || c.destroyed || c.isTrigger && !hitTriggers || c is CharacterController) continue;
                    Bounds b = c.bounds;
                    float d;
                    if (!b.IntersectRay(ray, out d) || d <= 0 || d > distance || d >= best) continue;
                    best = d;
                    Vector3 p = ray.GetPoint(d);
                    hit = new RaycastHit { point = p, distance = d, collider = c, normal = -ray.direction, textureCoord = TextureCoord(c, p) };
                }
            }
            return hit.collider != null;
        }

        /// <summary>The hit point in the collider's own bounds, over its two widest axes.</summary>
        static Vector2 TextureCoord(Collider c, Vector3 worldPoint)
        {
            Bounds lb = c.LocalBounds;
            Vector3 p = c.transform.InverseTransformPoint(worldPoint) - lb.min, s = lb.size;
            int flat = s.x <= s.y && s.x <= s.z ? 0 : (s.y <= s.z ? 1 : 2);
            int a = flat == 0 ? 1 : 0, b = flat == 2 ? 1 : 2;
            return new Vector2(s[a] > 0 ? Mathf.Clamp01(p[a] / s[a]) : 0, s[b] > 0 ? Mathf.Clamp01(p[b] / s[b]) : 0);
        }
    }
}

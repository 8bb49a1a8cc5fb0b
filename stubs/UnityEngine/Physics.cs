// Stand-in for the Unity engine: plain physics of axis-aligned boxes; shapes are never rotated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        /// <summary>
        /// Box bounds here use only the transform position with center and size, ignoring the
        /// transform's scale and rotation, whereas Unity scales a BoxCollider's size by its
        /// transform's scale.
        /// </summary>
        internal Vector3 min => transform.position + center - size / 2;
        internal Vector3 max => transform.position + center + size / 2;
    }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Vector3 worldCenterOfMass => transform.position;
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force * Time.fixedDeltaTime;
    }

    public enum ForceMode { Acceleration }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public struct LayerMask
    {
        public int value;
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground" };
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => System.Array.IndexOf(names, layerName);
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(origin, direction, 0, out hitInfo, maxDistance, layerMask);

        /// <summary>The capsule is cast as a ray from its middle against boxes grown by its radius.</summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Cast((point1 + point2) / 2, direction, radius, out hitInfo, maxDistance, ~0);

        /// <summary>The nearest box met, skipping boxes that hold the start.</summary>
        static bool Cast(Vector3 origin, Vector3 direction, float grow, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized, g = new Vector3(grow, grow, grow);
            float best = maxDistance;
            foreach (Collider c in PlayerLoop.Live<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                Vector3 min = c.min - g, max = c.max + g;
                float enter = 0, exit = best;
                int axis = -1;
                for (int k = 0; k < 3 && enter <= exit; k++)
                {
                    if (System.Math.Abs(d[k]) < 1e-6f)
                    {
                        if (origin[k] < min[k] || origin[k] > max[k]) exit = -1;
                        continue;
                    }
                    float t1 = (min[k] - origin[k]) / d[k], t2 = (max[k] - origin[k]) / d[k];
                    if (System.Math.Min(t1, t2) > enter) { enter = System.Math.Min(t1, t2); axis = k; }
                    exit = System.Math.Min(exit, System.Math.Max(t1, t2));
                }
                if (axis < 0 || enter > exit) continue;
                best = enter;
                var normal = new Vector3();
                normal[axis] = d[axis] > 0 ? -1 : 1;
                hit = new RaycastHit { point = origin + d * enter, normal = normal, collider = c };
            }
            return hit.collider;
        }

        /// <summary>Sends enter and exit messages for each body's box that starts or stops overlapping another collider.</summary>
        internal static void Contacts()
        {
            var colliders = PlayerLoop.Live<Collider>().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject != b.gameObject && (a.rigidbody || b.rigidbody) && Overlap(a, b)) now.Add((a, b));
                }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList()) Touch(a, b, true);
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList()) Touch(a, b, false);
            touching = now;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            for (int k = 0; k < 3; k++)
                if (aMin[k] >= bMax[k] || bMin[k] >= aMax[k]) return false;
            return true;
        }

        static void Touch(Collider a, Collider b, bool enter)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            // Only OnCollisionEnter, OnTriggerEnter and OnTriggerExit are ever sent; unlike Unity,
            // this stub sends no OnCollisionExit, OnCollisionStay or OnTriggerStay, so code
            // relying on those never hears of them here.
            if (!enter && !trigger) return;
            string message = trigger ? (enter ? "OnTriggerEnter" : "OnTriggerExit") : "OnCollisionEnter";
            Send(a.gameObject, message, trigger ? b : (object)new Collision { collider = b });
            Send(b.gameObject, message, trigger ? a : (object)new Collision { collider = a });
        }

        static void Send(GameObject g, string message, object argument)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
                if (g.activeInHierarchy && !b.destroyed) Message.Send(b, message, argument);
        }
    }
}

// Stand-in for Unity's physics (colliders, rigidbodies, raycasts, trigger and collision messages), written from
// this project's callers, with no physics engine: world boxes are compared by arithmetic and nothing moves by itself.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual Vector3 localCenter { get { return Vector3.zero; } }
        internal virtual Vector3 localSize { get { return Vector3.one; } }

        /// <summary>World axis-aligned box of the local box moved by the transform's position, rotation and lossyScale;
        /// empty for a disabled collider or an inactive object.</summary>
        public Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds();
                Vector3 half = localSize * 0.5f;
                Bounds box = new Bounds(LocalToWorld(transform, localCenter - half), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    box.Encapsulate(LocalToWorld(transform, localCenter + new Vector3((i & 1) == 0 ? -half.x : half.x,
                        (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z)));
                }
                return box;
            }
        }

        internal static Vector3 LocalToWorld(Transform t, Vector3 point)
        {
            return t.position + t.rotation * Vector3.Scale(t.lossyScale, point);
        }

        /// <summary>The Rigidbody on this object or its nearest parent with one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 localCenter { get { return center; } }
        internal override Vector3 localSize { get { return size; } }
    }

    // Only added and removed by AutoRotate; their bounds are the unit box.
    public class SphereCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class MeshCollider : Collider { }
    public class WheelCollider : Collider { }
    public class TerrainCollider : Collider { }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    /// <summary>Keeps its settings; with no physics engine the forces it is given move nothing.</summary>
    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public void AddRelativeForce(Vector3 relativeForce) { }

        public void AddTorque(Vector3 torque) { }
    }

    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; private set; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        static readonly HashSet<int> ignoredLayers = new HashSet<int>();
        // Pairs whose boxes overlapped at the last SendMessages.
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) ignoredLayers.Add(LayerPair(layer1, layer2));
            else ignoredLayers.Remove(LayerPair(layer1, layer2));
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignoredLayers.Contains(LayerPair(layer1, layer2));
        }

        static int LayerPair(int a, int b)
        {
            return System.Math.Min(a, b) * 32 + System.Math.Max(a, b);
        }

        /// <summary>Hits the nearest collider box the ray enters within maxDistance; a ray starting inside a box does not hit it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in ActiveColliders())
            {
                float distance;
                if (c.bounds.IntersectRay(ray, out distance) && distance >= 0f
                    && distance <= (found ? hitInfo.distance : maxDistance))
                {
                    found = true;
                    hitInfo.collider = c;
                    hitInfo.distance = distance;
                    hitInfo.point = ray.origin + ray.direction * distance;
                }
            }
            return found;
        }

        static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled) list.Add(c);
                }
            }
            return list;
        }

        /// <summary>
        /// Called by the frame loop once a frame: sends OnTriggerEnter/OnTriggerExit and OnCollisionEnter to both
        /// objects of each pair whose boxes start (or stop) overlapping. Pairs under one root or on ignored layers
        /// make none; a pair that is no longer compared (disabled, destroyed, inactive) is dropped without a message.
        /// </summary>
        internal static void SendMessages()
        {
            List<Collider> all = ActiveColliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.transform.root == b.transform.root || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    bool was = touching.Contains((a, b)) || touching.Contains((b, a));
                    if (a.bounds.Intersects(b.bounds))
                    {
                        now.Add((a, b));
                        if (was) continue;
                        if (trigger)
                        {
                            Send(a, "OnTriggerEnter", b);
                            Send(b, "OnTriggerEnter", a);
                        }
                        else
                        {
                            Send(a, "OnCollisionEnter", new Collision(b));
                            Send(b, "OnCollisionEnter", new Collision(a));
                        }
                    }
                    else if (was && trigger)
                    {
                        Send(a, "OnTriggerExit", b);
                        Send(b, "OnTriggerExit", a);
                    }
                }
            }
            touching = now;
        }

        static void Send(Collider to, string message, object value)
        {
            to.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}

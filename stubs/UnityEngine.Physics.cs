// Stand-in for the engine's 3D physics: colliders as axis-aligned boxes, rigidbodies that slide to rest,
// trigger/collision messages, raycasts and overlap queries, and the character controller.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Gives scripts a small physics world in which every collider is treated as its world-space
    /// axis-aligned box. Simulate moves bodies, then compares this step's overlapping collider
    /// pairs with those kept from the last step to send enter, stay and exit messages. Raycast,
    /// OverlapSphere and CharacterController.Move each scan all colliders found in the scene on
    /// every call.
    /// </summary>
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange,
    }

    /// <summary>Base collider; on its own a 1 m box around the object.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>World-space axis-aligned box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                GetLocalBox(out Vector3 center, out Vector3 size);
                Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                Quaternion r = transform.rotation;
                Vector3 ex = r * new Vector3(s.x, 0f, 0f), ey = r * new Vector3(0f, s.y, 0f), ez = r * new Vector3(0f, 0f, s.z);
                var ext = new Vector3(
                    Mathf.Abs(ex.x) + Mathf.Abs(ey.x) + Mathf.Abs(ez.x),
                    Mathf.Abs(ex.y) + Mathf.Abs(ey.y) + Mathf.Abs(ez.y),
                    Mathf.Abs(ex.z) + Mathf.Abs(ey.z) + Mathf.Abs(ez.z));
                return new Bounds(transform.TransformPoint(center), ext * 2f);
            }
        }

        internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.one;
        }

        /// <summary>Enabled and on an active, living object.</summary>
        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void GetLocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = size;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool detectCollisions = true;
        public float mass = 1f;

        /// <summary>Ignored by kinematic bodies. Force/Acceleration act over one fixed step.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / m * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m; break;
                default: velocity += force; break;
            }
        }

        /// <summary>Pushes away from the explosion (lowered by upwardsModifier), weaker linearly with distance.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = transform.position - (explosionPosition - new Vector3(0f, upwardsModifier, 0f));
            float dist = Vector3.Distance(transform.position, explosionPosition);
            if (explosionRadius > 0f && dist > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = d == Vector3.zero ? Vector3.up : d.normalized;
            AddForce(dir * (explosionForce * falloff), mode);
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform;
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;

        /// <summary>The rigidbody's transform when there is one, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                if (collider == null)
                {
                    return null;
                }
                Rigidbody rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller;
        public Collider collider;
        public Vector3 moveDirection;
        public float moveLength;

        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    /// <summary>
    /// Upright box of 2*radius x height x 2*radius. Move does not block: it moves, tracks velocity and sends
    /// OnControllerColliderHit for each solid collider it then overlaps. There is no ground, so it is always grounded.
    /// </summary>
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float height = 2f;
        public float radius = 0.5f;

        public Vector3 velocity { get; private set; }
        public bool isGrounded => true;

        internal override void GetLocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f);
        }

        /// <summary>
        /// Unlike Unity's Move, which returns CollisionFlags, this one returns nothing and never
        /// stops the motion.
        /// </summary>
        public void Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            if (!Live || motion.sqrMagnitude == 0f)
            {
                return;
            }
            Bounds box = bounds;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.isTrigger && c.gameObject != gameObject && c.Live && box.Intersects(c.bounds))
                {
                    var hit = new ControllerColliderHit
                    {
                        controller = this,
                        collider = c,
                        moveDirection = motion.normalized,
                        moveLength = motion.magnitude,
                    };
                    gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>2D collider; only appears in message signatures.</summary>
    public class Collider2D : Behaviour
    {
    }

    /// <summary>2D collision; only appears in message signatures.</summary>
    public class Collision2D
    {
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        /// <summary>Nearest live collider (triggers included) on a layer in layerMask. Colliders holding the origin are skipped.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = c.bounds;
                if (b.Contains(origin) || !RayBox(origin, dir, b, out float t, out Vector3 normal) || t > maxDistance)
                {
                    continue;
                }
                if (!found || t < hitInfo.distance)
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = normal };
                }
            }
            return found;
        }

        /// <summary>Live colliders (triggers included) whose box comes within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var result = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0
                    && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        /// <summary>Slab test; t is the entry distance (ray starting outside the box).</summary>
        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
        {
            Vector3 lo = b.min, hi = b.max;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            normal = Vector3.zero;
            t = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float la = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
                float ha = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
                if (Mathf.Abs(da) < 1e-8f)
                {
                    if (oa < la || oa > ha)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (la - oa) / da, t2 = (ha - oa) / da;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            t = tMin;
            return tMin >= 0f;
        }

        struct Body
        {
            public Collider collider;
            public Rigidbody rigidbody;
            public Bounds box;
            public bool moving;
        }

        /// <summary>Collider pair, equal in either order.</summary>
        struct Pair : System.IEquatable<Pair>
        {
            public Collider a;
            public Collider b;

            public bool Equals(Pair o) =>
                (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));

            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        /// <summary>Layer pairs that neither collide nor trigger (the project's layer collision matrix).</summary>
        static readonly HashSet<int> ignoredLayerPairs = new HashSet<int>();

        static int LayerPair(int a, int b) => Mathf.Min(a, b) * 32 + Mathf.Max(a, b);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredLayerPairs.Add(LayerPair(layer1, layer2));
            }
            else
            {
                ignoredLayerPairs.Remove(LayerPair(layer1, layer2));
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayerPairs.Contains(LayerPair(layer1, layer2));

        /// <summary>Overlapping pairs from the last step; the value tells trigger (true) from collision.</summary>
        static readonly Dictionary<Pair, bool> contacts = new Dictionary<Pair, bool>();

        /// <summary>
        /// One fixed step: moves non-kinematic bodies (velocity slowing to rest), then sends
        /// OnTriggerEnter/Stay/Exit(Collider) for overlaps involving a trigger and OnCollisionEnter/Stay/Exit(Collision)
        /// for solid overlaps involving a non-kinematic body.
        /// </summary>
        public static void Simulate(float step)
        {
            // No gravity is applied here, unlike Unity bodies with useGravity on, and the rotation
            // never changes because angularVelocity only decays. Both velocities are scaled by 1 -
            // 2*step in place of drag, so a step of 0.02 keeps 96% of the speed each step, and a
            // step of 0.5 or more stops the body at once.
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic)
                {
                    continue;
                }
                rb.transform.position += rb.velocity * step;
                float keep = Mathf.Max(0f, 1f - 2f * step);
                rb.velocity *= keep;
                rb.angularVelocity *= keep;
                if (rb.velocity.sqrMagnitude < 1e-4f)
                {
                    rb.velocity = Vector3.zero;
                }
                if (rb.angularVelocity.sqrMagnitude < 1e-4f)
                {
                    rb.angularVelocity = Vector3.zero;
                }
            }

            var bodies = new List<Body>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live)
                {
                    continue;
                }
                Rigidbody rb = c.attachedRigidbody;
                if (rb != null && !rb.detectCollisions)
                {
                    continue;
                }
                bodies.Add(new Body { collider = c, rigidbody = rb, box = c.bounds, moving = rb != null && !rb.isKinematic });
            }

            var now = new Dictionary<Pair, bool>();
            for (int i = 0; i < bodies.Count; i++)
            {
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    Body x = bodies[i], y = bodies[j];
                    bool trigger = x.collider.isTrigger || y.collider.isTrigger;
                    // A trigger overlapping another collider is reported here even when neither
                    // side has a rigidbody, whereas Unity sends trigger messages only when at
                    // least one side has one.
                    if ((!trigger && !x.moving && !y.moving)
                        || x.collider.gameObject == y.collider.gameObject
                        || (x.rigidbody != null && x.rigidbody == y.rigidbody)
                        || GetIgnoreLayerCollision(x.collider.gameObject.layer, y.collider.gameObject.layer)
                        || !x.box.Intersects(y.box))
                    {
                        continue;
                    }
                    now[new Pair { a = x.collider, b = y.collider }] = trigger;
                }
            }

            var events = new List<(Pair pair, bool trigger, string phase)>();
            foreach (var kv in contacts)
            {
                // As in the engine, a side that was disabled, deactivated or destroyed gets no Exit.
                if (!now.ContainsKey(kv.Key) && kv.Key.a.Live && kv.Key.b.Live)
                {
                    events.Add((kv.Key, kv.Value, "Exit"));
                }
            }
            foreach (var kv in now)
            {
                events.Add((kv.Key, kv.Value, contacts.TryGetValue(kv.Key, out bool was) && was == kv.Value ? "Stay" : "Enter"));
            }
            contacts.Clear();
            foreach (var kv in now)
            {
                contacts[kv.Key] = kv.Value;
            }

            foreach (var e in events)
            {
                Send(e.pair.a, e.pair.b, e.trigger, e.phase);
                Send(e.pair.b, e.pair.a, e.trigger, e.phase);
            }
        }

        /// <summary>Tells the receiver's object (and its rigidbody's object) about the other collider.</summary>
        static void Send(Collider receiver, Collider other, bool trigger, string phase)
        {
            if (!receiver.Live)
            {
                return;
            }
            object arg = other;
            if (!trigger)
            {
                Rigidbody mine = receiver.attachedRigidbody;
                Rigidbody theirs = other != null ? other.attachedRigidbody : null;
                arg = new Collision
                {
                    collider = other,
                    rigidbody = theirs,
                    gameObject = theirs != null ? theirs.gameObject : other != null ? other.gameObject : null,
                    transform = theirs != null ? theirs.transform : other != null ? other.transform : null,
                    relativeVelocity = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero),
                };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            receiver.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = receiver.attachedRigidbody;
            if (rb != null && rb.gameObject != receiver.gameObject && rb.gameObject.activeInHierarchy)
            {
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}

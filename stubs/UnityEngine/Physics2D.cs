// Stand-in for the Unity engine's 2D physics: Rigidbody2D, BoxCollider2D, contacts and raycasts.
// Not the engine itself: boxes are axis-aligned, the engine adds no gravity and there is no
// collision response; contacts only raise the script messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;

        /// <summary>
        /// Follows the transform's z angle, from -180 to 180 degrees.
        /// </summary>
        public float rotation
        {
            get
            {
                float angle = transform.rotation.eulerAngles.z;
                // The result always falls in -180..180 here, while Unity's own
                // Rigidbody2D.rotation is not wrapped and can pass 180 or 360 as a body keeps
                // turning.
                return angle > 180f ? angle - 360f : angle;
            }
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            // Force mode changes velocity at once by force / mass * fixedDeltaTime (force 10, mass
            // 2, step 0.02 adds 0.1); Unity holds the force until the next physics step, so
            // velocity read before that step is unchanged there.
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; !(t is null); t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (!(body is null))
                    {
                        return body;
                    }
                }

                return null;
            }
        }

        internal virtual (Vector2 min, Vector2 max) Box => (transform.position, transform.position);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override (Vector2 min, Vector2 max) Box
        {
            get
            {
                var scale = transform.lossyScale;
                var center = (Vector2)transform.position + offset * (Vector2)scale;
                var half = new Vector2(System.Math.Abs(size.x * scale.x), System.Math.Abs(size.y * scale.y)) / 2f;
                return (center - half, center + half);
            }
        }
    }

    public class Collision2D
    {
        /// <summary>
        /// The other collider in the contact.
        /// </summary>
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Transform transform { get; internal set; }
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// The nearest solid box along the ray; triggers and a box holding the origin are passed
        /// through, as this game's physics settings ask.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            var dir = direction / direction.magnitude;
            var best = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (var collider in ActiveColliders().Where(c => !c.isTrigger))
            {
                var (min, max) = collider.Box;
                if (origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y)
                {
                    continue;
                }

                if (Intersect(origin, dir, min, max, out float t) && t <= distance && t < nearest)
                {
                    nearest = t;
                    best = new RaycastHit2D
                    {
                        point = origin + dir * t, distance = t, collider = collider, transform = collider.transform
                    };
                }
            }

            return best;
        }

        private static bool Intersect(Vector2 origin, Vector2 dir, Vector2 min, Vector2 max, out float enter)
        {
            enter = 0f;
            float exit = float.MaxValue;
            float[] o = { origin.x, origin.y }, d = { dir.x, dir.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (System.Math.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        return false;
                    }

                    continue;
                }

                float t1 = (lo[axis] - o[axis]) / d[axis];
                float t2 = (hi[axis] - o[axis]) / d[axis];
                enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                exit = System.Math.Min(exit, System.Math.Max(t1, t2));
            }

            return enter <= exit;
        }

        private static List<Collider2D> ActiveColliders() =>
            EngineHost.Components.OfType<Collider2D>().Where(c => !c.destroyed && c.isActiveAndEnabled).ToList();

        internal static void Clear() => touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Moves the bodies that are not kinematic, then reports the contacts that began (and the
        /// trigger overlaps that ended) in this step.
        /// </summary>
        internal static void Step()
        {
            foreach (var body in EngineHost.Components.OfType<Rigidbody2D>().ToList())
            {
                if (!body.destroyed && body.gameObject.activeInHierarchy && !body.isKinematic)
                {
                    body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                }
            }

            var colliders = ActiveColliders();
            var boxes = colliders.ToDictionary(c => c, c => c.Box);
            var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider2D, Collider2D)>();
            var began = new List<(Collider2D, Collider2D)>();
            foreach (var mover in colliders.Where(c => !(bodies[c] is null)))
            {
                var body = bodies[mover];
                var a = boxes[mover];
                foreach (var other in colliders)
                {
                    var otherBody = bodies[other];
                    var b = boxes[other];
                    if (other == mover || otherBody == body || a.min.x >= b.max.x || a.max.x <= b.min.x ||
                        a.min.y >= b.max.y || a.max.y <= b.min.y)
                    {
                        continue;
                    }

                    bool trigger = mover.isTrigger || other.isTrigger;
                    bool moving = !body.isKinematic || (!(otherBody is null) && !otherBody.isKinematic);
                    var pair = mover.order < other.order ? (mover, other) : (other, mover);
                    if ((trigger || moving) && now.Add(pair) && !touching.Contains(pair))
                    {
                        began.Add(pair);
                    }
                }
            }

            // Only trigger pairs get an exit message; Unity also sends OnCollisionExit2D when
            // solid contacts end, and Stay messages while pairs keep touching, none of which are
            // sent here.
            var ended = touching.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger) &&
                                            p.Item1.isActiveAndEnabled && p.Item2.isActiveAndEnabled).ToList();
            touching = now;

            foreach (var (first, second) in began)
            {
                if (first.isTrigger || second.isTrigger)
                {
                    EngineHost.SendToObject(first.gameObject, "OnTriggerEnter2D", second);
                    EngineHost.SendToObject(second.gameObject, "OnTriggerEnter2D", first);
                }
                else
                {
                    EngineHost.SendToObject(first.gameObject, "OnCollisionEnter2D", new Collision2D { collider = second });
                    EngineHost.SendToObject(second.gameObject, "OnCollisionEnter2D", new Collision2D { collider = first });
                }
            }

            foreach (var (first, second) in ended)
            {
                EngineHost.SendToObject(first.gameObject, "OnTriggerExit2D", second);
                EngineHost.SendToObject(second.gameObject, "OnTriggerExit2D", first);
            }
        }
    }
}

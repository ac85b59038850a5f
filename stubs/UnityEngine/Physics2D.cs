// Stand-in for Unity's 2D physics, plain: no gravity and no motion integration. Rigidbody2D holds its
// values; each frame overlapping colliders (axis-aligned boxes) are paired into trigger and collision
// enter/stay/exit messages; Linecast and OverlapCollider query the same boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic, Kinematic, Static
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
        public float gravityScale = 1f;
        public RigidbodyConstraints2D constraints;
        public bool simulated = true;
        private bool sleeping;

        public void Sleep()
        {
            sleeping = true;
        }

        public void WakeUp()
        {
            sleeping = false;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        internal virtual Vector2[] LocalCorners()
        {
            return new Vector2[0];
        }

        /// <summary>The axis-aligned box around the collider's shape in world space.</summary>
        internal Rect WorldBox()
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (Vector2 corner in LocalCorners())
            {
                Vector3 p = transform.TransformPoint(corner + offset);
                minX = Mathf.Min(minX, p.x);
                minY = Mathf.Min(minY, p.y);
                maxX = Mathf.Max(maxX, p.x);
                maxY = Mathf.Max(maxY, p.y);
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            Rect box = WorldBox();
            foreach (Collider2D other in Physics2D.Colliders())
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (other == this || (other.attachedRigidbody != null && other.attachedRigidbody == attachedRigidbody)
                    || (!contactFilter.useTriggers && other.isTrigger)
                    || (contactFilter.useLayerMask && (contactFilter.layerMask.value & (1 << other.gameObject.layer)) == 0)
                    || !box.Overlaps(other.WorldBox()))
                {
                    continue;
                }
                results[count++] = other;
            }
            return count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2[] LocalCorners()
        {
            return new[] { new Vector2(-size.x / 2, -size.y / 2), new Vector2(size.x / 2, size.y / 2) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Vector2[] LocalCorners()
        {
            return points;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size { get { return new Vector2(width, height); } }

        public bool Overlaps(Rect other)
        {
            // Edges that merely touch count as overlapping here, since the tests use <=, while
            // Unity's Rect.Overlaps uses strict comparisons; for example (0, 0, 1, 1) and (1, 0,
            // 1, 1) overlap here but not in Unity.
            return x <= other.x + other.width && other.x <= x + width && y <= other.y + other.height && other.y <= y + height;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 relativeVelocity { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }

        /// <summary>The other body's object: its Rigidbody2D's object, else its collider's.</summary>
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float fraction { get; internal set; }
    }

    /// <summary>Unity's built-in layer numbers; any other layer name is numbered on first use.</summary>
    public struct LayerMask
    {
        private static readonly List<string> names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            int layer = names.IndexOf(layerName);
            // An unknown name is appended and given the next number, so the first new name gets 8;
            // Unity's NameToLayer returns -1 for a name with no layer.
            if (layer < 0)
            {
                names.Add(layerName);
                layer = names.Count - 1;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                mask |= 1 << NameToLayer(name);
            }
            return mask;
        }
    }

    public static class Physics2D
    {
        private static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static void Reset()
        {
            contacts.Clear();
        }

        /// <summary>Enabled colliders on active objects whose body, if any, is simulated.</summary>
        internal static List<Collider2D> Colliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is Collider2D collider && collider.enabled)
                    {
                        Rigidbody2D body = collider.attachedRigidbody;
                        if (body == null || body.simulated)
                        {
                            list.Add(collider);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>Pairs overlapping colliders and sends the enter, stay and exit messages of triggers and collisions.</summary>
        internal static void ContactPass()
        {
            List<Collider2D> colliders = Colliders();
            Rect[] boxes = colliders.ConvertAll(c => c.WorldBox()).ToArray();
            Dictionary<(Collider2D, Collider2D), bool> current = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.GetInstanceID() > b.GetInstanceID())
                    {
                        (a, b) = (b, a);
                    }
                    Rigidbody2D bodyA = a.attachedRigidbody;
                    if ((bodyA != null && bodyA == b.attachedRigidbody) || !boxes[i].Overlaps(boxes[j]))
                    {
                        continue;
                    }
                    // Pairs get messages even when neither collider has a Rigidbody2D, whereas
                    // Unity sends trigger and collision messages only when at least one of the two
                    // has one.
                    bool trigger = a.isTrigger || b.isTrigger;
                    current[(a, b)] = trigger;
                    string phase = contacts.ContainsKey((a, b)) ? "Stay2D" : "Enter2D";
                    Notify(a, b, trigger, phase);
                }
            }
            foreach (KeyValuePair<(Collider2D, Collider2D), bool> pair in contacts)
            {
                if (!current.ContainsKey(pair.Key) && pair.Key.Item1 && pair.Key.Item2)
                {
                    Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit2D");
                }
            }
            contacts = current;
        }

        private static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            Deliver(a, b, trigger, phase);
            Deliver(b, a, trigger, phase);
        }

        private static void Deliver(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (!self || !other)
            {
                return;
            }
            object arg = other;
            if (!trigger)
            {
                Rigidbody2D mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
                Vector2 relative = (theirs != null ? theirs.velocity : Vector2.zero) - (mine != null ? mine.velocity : Vector2.zero);
                arg = new Collision2D
                {
                    collider = other,
                    rigidbody = theirs,
                    relativeVelocity = relative,
                    contacts = new[] { new ContactPoint2D { relativeVelocity = relative } }
                };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Engine.SendToObject(self.gameObject, message, arg);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                Engine.SendToObject(body.gameObject, message, arg);
            }
        }

        /// <summary>The nearest collider within the layer mask that the segment crosses.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            RaycastHit2D hit = new RaycastHit2D { fraction = float.MaxValue };
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float fraction = Cross(c.WorldBox(), start, end);
                if (fraction < hit.fraction)
                {
                    hit = new RaycastHit2D { collider = c, fraction = fraction };
                }
            }
            // Only collider and fraction are set; Unity's RaycastHit2D also carries the hit point,
            // normal and distance.
            return hit.collider != null ? hit : new RaycastHit2D();
        }

        /// <summary>Where the segment enters the box, as a fraction of its length; MaxValue when it misses.</summary>
        private static float Cross(Rect box, Vector2 start, Vector2 end)
        {
            float enter = 0f, exit = 1f;
            float[] origin = { start.x, start.y }, delta = { end.x - start.x, end.y - start.y };
            float[] min = { box.x, box.y }, max = { box.x + box.width, box.y + box.height };
            for (int axis = 0; axis < 2; axis++)
            {
                if (Math.Abs(delta[axis]) < 1e-7f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                    {
                        return float.MaxValue;
                    }
                    continue;
                }
                float t1 = (min[axis] - origin[axis]) / delta[axis], t2 = (max[axis] - origin[axis]) / delta[axis];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit ? enter : float.MaxValue;
        }
    }
}

// Stands in for the game engine's 2D physics: Rigidbody2D (force, drag, no gravity), Collider2D /
// BoxCollider2D as oriented boxes, and the trigger messages (Enter, Stay, Exit).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float mass = 1f;
        [NonSerialized] Vector2 force;

        /// <summary>A continuous force: applied over the next physics step (dv = F / m * dt).</summary>
        public void AddForce(Vector2 force)
        {
            this.force += force;
        }

        /// <summary>
        /// Unlike Unity, which pulls dynamic bodies down by Physics2D.gravity times gravityScale
        /// and stops them against solid colliders, this step applies no gravity and no collision
        /// response: the body only moves by its velocity.
        /// </summary>
        internal void Integrate(float dt)
        {
            velocity += force / mass * dt;
            force = Vector2.zero;
            velocity *= 1f / (1f + drag * dt);
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The Rigidbody2D on its own object or the nearest parent that has one.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t is not null; t = t.parentTransform)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body is not null) return body;
                }
                return null;
            }
        }

        /// <summary>The world box around the collider's corners.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2[] corners = WorldCorners();
                Vector2 min = corners[0], max = corners[0];
                foreach (Vector2 c in corners)
                {
                    min = new Vector2(Math.Min(min.x, c.x), Math.Min(min.y, c.y));
                    max = new Vector2(Math.Max(max.x, c.x), Math.Max(max.y, c.y));
                }
                var b = new Bounds();
                b.center = new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, transform.position.z);
                b.extents = new Vector3((max.x - min.x) / 2f, (max.y - min.y) / 2f, 0f);
                return b;
            }
        }

        internal abstract Vector2[] WorldCorners();

        internal override void OnSwitch(bool on)
        {
            if (!on) Physics2D.EndContacts(this);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[] WorldCorners()
        {
            float hx = size.x / 2f, hy = size.y / 2f;
            return new Vector2[]
            {
                transform.TransformPoint(new Vector3(offset.x - hx, offset.y - hy, 0f)),
                transform.TransformPoint(new Vector3(offset.x + hx, offset.y - hy, 0f)),
                transform.TransformPoint(new Vector3(offset.x + hx, offset.y + hy, 0f)),
                transform.TransformPoint(new Vector3(offset.x - hx, offset.y + hy, 0f)),
            };
        }
    }

    /// <summary>The physics step and the trigger contacts of the live colliders.</summary>
    static class Physics2D
    {
        static readonly List<(Collider2D a, Collider2D b)> contacts = new List<(Collider2D, Collider2D)>();

        internal static void Clear() => contacts.Clear();

        /// <summary>Moves the bodies, then sends Exit, Enter and Stay. Paused time (dt 0) runs no step.</summary>
        internal static void Step(float dt)
        {
            // Unity steps 2D physics at a fixed timestep (0.02 seconds by default), zero or more
            // times per rendered frame; this stub runs at most one step per Host.Frame, using that
            // frame's delta.
            if (dt <= 0f)
            {
                return;
            }
            var colliders = new List<Collider2D>();
            foreach (Component c in Host.components.ToArray())
            {
                if (c is Rigidbody2D body && body.isOn) body.Integrate(dt);
            }
            foreach (Component c in Host.components)
            {
                if (c is Collider2D col && col.isOn) colliders.Add(col);
            }
            var corners = new Vector2[colliders.Count][];
            for (int i = 0; i < colliders.Count; i++) corners[i] = colliders[i].WorldCorners();

            var touching = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (Interacts(colliders[i], colliders[j]) && Overlap(corners[i], corners[j]))
                    {
                        touching.Add(Pair(colliders[i], colliders[j]));
                    }
                }
            }

            var before = new HashSet<(Collider2D, Collider2D)>(contacts);
            var now = new HashSet<(Collider2D, Collider2D)>(touching);
            foreach (var pair in contacts.ToArray())
            {
                if (!now.Contains(pair) && contacts.Remove(pair)) Deliver(pair, "OnTriggerExit2D");
            }
            foreach (var pair in touching)
            {
                if (before.Contains(pair))
                {
                    // Skipped when a message earlier in this step ended the contact.
                    if (contacts.Contains(pair)) Deliver(pair, "OnTriggerStay2D");
                }
                else if (pair.Item1.isOn && pair.Item2.isOn)
                {
                    contacts.Add(pair);
                    Deliver(pair, "OnTriggerEnter2D");
                }
            }
        }

        /// <summary>A collider that is disabled, deactivated or destroyed leaves its contacts (Exit).</summary>
        internal static void EndContacts(Collider2D collider)
        {
            foreach (var pair in contacts.ToArray())
            {
                if ((ReferenceEquals(pair.a, collider) || ReferenceEquals(pair.b, collider)) && contacts.Remove(pair))
                {
                    Deliver(pair, "OnTriggerExit2D");
                }
            }
        }

        static (Collider2D, Collider2D) Pair(Collider2D x, Collider2D y) => x.GetInstanceID() < y.GetInstanceID() ? (x, y) : (y, x);

        /// <summary>One is a trigger and at least one has a body (not both the same one).</summary>
        static bool Interacts(Collider2D x, Collider2D y)
        {
            // Unity treats two non-trigger colliders with a body as a collision: it pushes them
            // apart and sends OnCollisionEnter2D, Stay and Exit. This stub gives such a pair no
            // contact and no message at all.
            if (!x.isTrigger && !y.isTrigger) return false;
            Rigidbody2D bx = x.attachedRigidbody, by = y.attachedRigidbody;
            if (bx is null && by is null) return false;
            return !ReferenceEquals(bx, by);
        }

        /// <summary>Separating axis test between two convex quads.</summary>
        static bool Overlap(Vector2[] p, Vector2[] q)
        {
            return !Separated(p, p, q) && !Separated(q, p, q);
        }

        static bool Separated(Vector2[] edges, Vector2[] p, Vector2[] q)
        {
            for (int i = 0; i < edges.Length; i++)
            {
                Vector2 e = edges[(i + 1) % edges.Length] - edges[i];
                var axis = new Vector2(-e.y, e.x);
                if (axis.sqrMagnitude == 0f) continue;
                Project(p, axis, out float pMin, out float pMax);
                Project(q, axis, out float qMin, out float qMax);
                if (pMax < qMin || qMax < pMin) return true;
            }
            return false;
        }

        static void Project(Vector2[] points, Vector2 axis, out float min, out float max)
        {
            min = max = Vector2.Dot(points[0], axis);
            foreach (Vector2 point in points)
            {
                float d = Vector2.Dot(point, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        /// <summary>Each side's enabled scripts get the message with the other collider.</summary>
        static void Deliver((Collider2D a, Collider2D b) pair, string message)
        {
            Host.SendToObject(pair.a.gameObject, message, pair.b);
            Host.SendToObject(pair.b.gameObject, message, pair.a);
        }
    }
}

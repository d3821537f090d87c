// Stands in for Unity's engine: 2D bodies, colliders, contact messages and raycasts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;
        public Vector2 centerOfMass;
        Vector2 force;

        /// <summary>The force acts over the next physics step, on a mass of 1.</summary>
        public void AddForce(Vector2 force) => this.force += force;

        /// <summary>
        /// Bodies never collide with or push each other here, and angularVelocity never turns them;
        /// in Unity the physics step does both.
        /// </summary>
        internal void Step()
        {
            velocity += (force + Physics2D.gravity * gravityScale) * Time.fixedDeltaTime;
            force = Vector2.zero;
            var position = transform.position;
            transform.position = new Vector3(position.x + velocity.x * Time.fixedDeltaTime, position.y + velocity.y * Time.fixedDeltaTime, position.z);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>The outline in world space, as a line through these points.</summary>
        internal abstract Vector2[] Outline();

        public Bounds bounds
        {
            get
            {
                var outline = Outline();
                float left = outline.Min(p => p.x), right = outline.Max(p => p.x);
                float bottom = outline.Min(p => p.y), top = outline.Max(p => p.y);
                return new Bounds(new Vector3((left + right) / 2, (bottom + top) / 2, 0), new Vector3(right - left, top - bottom, 0));
            }
        }
    }

    /// <summary>An upright box centred on its object.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2[] Outline()
        {
            Vector2 c = transform.position;
            float x = size.x / 2, y = size.y / 2;
            return new[] { c + new Vector2(-x, -y), c + new Vector2(x, -y), c + new Vector2(x, y), c + new Vector2(-x, y), c + new Vector2(-x, -y) };
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Vector2[] Outline() => points.Select(transform.TransformPoint).ToArray();
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new();

        /// <summary>The nearest hit along the ray on active colliders of the mask's layers.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // A miss returns a hit at (0, 0) with no collider to tell it apart, where Unity's
            // result has a null collider and tests false.
            var hit = new RaycastHit2D();
            foreach (var collider in Engine.Active<Collider2D>().Where(c => (layerMask >> c.gameObject.layer & 1) != 0))
            {
                var outline = collider.Outline();
                for (int i = 1; i < outline.Length; i++)
                {
                    Vector2 start = outline[i - 1], edge = outline[i] - start, toStart = start - origin;
                    var denominator = Cross(direction, edge);
                    if (denominator == 0)
                        continue;
                    float along = Cross(toStart, edge) / denominator, across = Cross(toStart, direction) / denominator;
                    if (along >= 0 && along <= distance && across >= 0 && across <= 1)
                    {
                        distance = along;
                        hit.point = origin + direction * along;
                    }
                }
            }
            return hit;
        }

        /// <summary>
        /// Moves every active body, then sends an enter message to both objects for each pair of
        /// colliders whose bounds began to overlap, where at least one object has a body.
        /// </summary>
        internal static void Step()
        {
            foreach (var body in Engine.Active<Rigidbody2D>())
                body.Step();
            // Only enter messages are sent here, never Stay or Exit, and overlap is tested on
            // axis-aligned bounds rather than the colliders' shapes, unlike Unity.
            var colliders = Engine.Active<Collider2D>();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy
                        || a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null || !Overlap(a.bounds, b.bounds))
                        continue;
                    touching.Add((a, b));
                    if (contacts.Contains((a, b)))
                        continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.Message(a.gameObject, "OnTriggerEnter2D", b);
                        Engine.Message(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Engine.Message(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        Engine.Message(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
                }
            contacts.Clear();
            contacts.UnionWith(touching);
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
    }
}

// Stand-in for UnityEngine's 2D physics types: bodies move by velocity and gravity each fixed step; contacts come from the host, no collision detection.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            Vector2 dv = force / mass;
            velocity += mode == ForceMode2D.Impulse ? dv : dv * Time.fixedDeltaTime;
        }

        internal static void Step(float fixedDt)
        {
            foreach (var effector in FindObjectsOfType<AreaEffector2D>())
                if (effector.enabled) effector.Push(fixedDt);
            foreach (var body in FindObjectsOfType<Rigidbody2D>())
            {
                // Kinematic bodies are skipped entirely, so they never move under their velocity
                // here, while Unity still moves a kinematic Rigidbody2D by its velocity each step.
                if (body.bodyType != RigidbodyType2D.Dynamic) continue;
                body.velocity += Physics2D.gravity * body.gravityScale * fixedDt;
                body.transform.position += (Vector3)(body.velocity * fixedDt);
            }
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness { get; set; }
        public float friction { get; set; } = 0.4f;

        public PhysicsMaterial2D() { name = ""; }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class EdgeCollider2D : Collider2D
    {
        Vector2[] edgePoints = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get { return (Vector2[])edgePoints.Clone(); }
            set { edgePoints = (Vector2[])value.Clone(); }
        }
    }

    public class AreaEffector2D : Behaviour
    {
        public float forceAngle { get; set; }
        public float forceMagnitude { get; set; }
        public bool useGlobalAngle { get; set; }
        /// <summary>
        /// The host must fill this list itself, because no overlap detection runs here. Unity's
        /// AreaEffector2D has no such property and finds the bodies from colliders inside its area.
        /// </summary>
        public List<Rigidbody2D> bodies { get; } = new List<Rigidbody2D>();

        internal void Push(float fixedDt)
        {
            Vector3 dir = Quaternion.Euler(0f, 0f, forceAngle) * Vector3.right;
            if (!useGlobalAngle) dir = transform.rotation * dir;
            foreach (var body in bodies)
                if (body && body.gameObject.activeInHierarchy && body.bodyType == RigidbodyType2D.Dynamic)
                    body.velocity += (Vector2)(dir * (forceMagnitude / body.mass * fixedDt));
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }

        public ContactPoint2D(Vector2 point, Vector2 normal) { this.point = point; this.normal = normal; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public ContactPoint2D[] contacts { get; set; }

        public Collision2D(Collider2D collider, Collider2D otherCollider, params ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.contacts = contacts ?? new ContactPoint2D[0];
        }

        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
}

// Stand-in for Unity's physics engine, cameras and renderers: rigid bodies that move by their velocities,
// sphere colliders that send trigger and collision messages when they begin or stop overlapping (no collision
// response, no meshes), raycasts, and a camera view that tells what is visible.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool detectCollisions = true;

        public void AddForce(Vector3 force) => velocity += force / mass * Time.deltaTime;

        /// <summary>
        /// Adds torque straight to angular velocity, ignoring the inertia tensor that Unity
        /// applies.
        /// </summary>
        public void AddRelativeTorque(float x, float y, float z) =>
            angularVelocity += transform.rotation * new Vector3(x, y, z) * Time.deltaTime;

        internal void Step(float dt)
        {
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            velocity *= Mathf.Clamp01(1 - drag * dt);
            angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is { } body) return body;
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get
            {
                var scale = transform.lossyScale;
                return radius * System.MathF.Max(System.MathF.Abs(scale.x), System.MathF.Max(System.MathF.Abs(scale.y), System.MathF.Abs(scale.z)));
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        private static HashSet<(SphereCollider, SphereCollider)> _touching = new HashSet<(SphereCollider, SphereCollider)>();

        private static SphereCollider[] Colliders() => Object.FindObjectsOfType<SphereCollider>().Where(c => c.enabled).ToArray();

        internal static void Step()
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>()) body.Step(Time.deltaTime);
            var colliders = Colliders();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            var centres = colliders.Select(c => c.transform.position).ToArray();
            var radii = colliders.Select(c => c.worldRadius).ToArray();
            var touching = new HashSet<(SphereCollider, SphereCollider)>();
            for (var i = 0; i < colliders.Length; i++)
            for (var j = i + 1; j < colliders.Length; j++)
            {
                if (bodies[i] == bodies[j] || bodies[i] && !bodies[i].detectCollisions || bodies[j] && !bodies[j].detectCollisions) continue;
                if (Vector3.Distance(centres[i], centres[j]) < radii[i] + radii[j]) touching.Add((colliders[i], colliders[j]));
            }
            foreach (var (a, b) in touching.Except(_touching)) Meet(a, b, true);
            foreach (var (a, b) in _touching.Except(touching).Where(p => p.Item1 && p.Item2)) Meet(a, b, false);
            _touching = touching;
        }

        private static void Meet(Collider a, Collider b, bool enter)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            // Touching solid colliders send only OnCollisionEnter, unlike Unity, which also sends
            // OnCollisionStay and OnCollisionExit; trigger pairs get no OnTriggerStay.
            if (!trigger && !enter) return;
            string message = !trigger ? "OnCollisionEnter" : enter ? "OnTriggerEnter" : "OnTriggerExit";
            Notify(a, b, message, trigger);
            Notify(b, a, message, trigger);
        }

        // The message goes to the scripts on the collider's object and on its rigid body's object.
        private static void Notify(Collider self, Collider other, string message, bool trigger)
        {
            object arg = trigger ? other : new Collision { gameObject = other.gameObject };
            PlayerLoop.SendAll(self.gameObject, message, arg);
            var body = self.attachedRigidbody;
            if (body && body.gameObject != self.gameObject) PlayerLoop.SendAll(body.gameObject, message, arg);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            var d = direction.normalized;
            foreach (var collider in Colliders())
            {
                var offset = origin - collider.transform.position;
                float r = collider.worldRadius, c = offset.sqrMagnitude - r * r, b = Vector3.Dot(offset, d);
                if (c <= 0 || b * b - c < 0) continue;
                float t = -b - System.MathF.Sqrt(b * b - c);
                if (t <= 0 || t >= nearest) continue;
                nearest = t;
                hitInfo.point = origin + d * t;
            }
            return nearest < float.MaxValue;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        // A perspective of 60 degrees at the screen's aspect.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            // Unlike Unity's Camera, no fieldOfView or projection setting changes this.
            float height = System.MathF.Tan(30 * Mathf.Deg2Rad) * local.z, width = height * Screen.width / Screen.height;
            return new Vector3(0.5f + local.x / width / 2, 0.5f + local.y / height / 2, local.z);
        }

        internal bool Sees(Vector3 position)
        {
            var p = WorldToViewportPoint(position);
            return p.z > 0 && p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1;
        }
    }

    public class Renderer : Behaviour
    {
        /// <summary>
        /// Tests only the transform's position against each camera, while Unity tests the
        /// renderer's bounds, so an object partly in view can read as invisible here.
        /// </summary>
        public bool isVisible => Object.FindObjectsOfType<Camera>().Any(c => c.enabled && c.Sees(transform.position));
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }
}

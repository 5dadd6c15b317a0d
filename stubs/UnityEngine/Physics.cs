// Stand-in for Unity's physics (Rigidbody, BoxCollider, Collision): gravity, impulses, and a body landing on
// axis-aligned boxes. Not the Unity engine.
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 centerOfMass;
        bool sleeping;
        BoxCollider restingOn;

        // Only ForceMode.Impulse is used: the velocity changes at once.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            sleeping = false;
            velocity += force * (1 / mass);
        }

        public void Sleep()
        {
            sleeping = true;
            velocity = Vector3.zero;
        }

        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;

        internal void Step(float dt, BoxCollider[] boxes)
        {
            var box = GetComponent<BoxCollider>();
            if (!sleeping)
            {
                velocity.y -= 9.81f * dt;
                transform.position += velocity * dt;
            }
            // A resting body follows its box while it does not rise.
            if (restingOn != null && velocity.y <= 0 && box.OverlapsFlat(restingOn))
            {
                SetOnTop(box, restingOn);
                return;
            }
            restingOn = boxes.FirstOrDefault(b => b != box && box.Overlaps(b));
            if (restingOn != null)
            {
                SetOnTop(box, restingOn);
                var collision = new Collision { collider = restingOn };
                // OnCollisionEnter goes only to scripts on the moving body; Unity also sends it to
                // scripts on the object that was hit.
                foreach (var script in gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    Engine.Send(script, "OnCollisionEnter", collision);
                }
            }
        }

        void SetOnTop(BoxCollider box, BoxCollider below)
        {
            var p = transform.position;
            p.y = below.Max.y + box.Size.y / 2;
            transform.position = p;
            // Landing also zeroes horizontal velocity, so the body stops at once; Unity keeps
            // sideways motion, slowed by friction.
            velocity = Vector3.zero;
        }
    }

    // An axis-aligned unit box times the object's world scale.
    public class BoxCollider : Component
    {
        internal Vector3 Size => transform.lossyScale;
        internal Vector3 Min => transform.position - Size * 0.5f;
        internal Vector3 Max => transform.position + Size * 0.5f;

        internal bool OverlapsFlat(BoxCollider o) => Min.x < o.Max.x && Max.x > o.Min.x && Min.z < o.Max.z && Max.z > o.Min.z;
        internal bool Overlaps(BoxCollider o) => OverlapsFlat(o) && Min.y <= o.Max.y + 0.0001f && Max.y >= o.Min.y;
    }

    public class Collision
    {
        public BoxCollider collider;
        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics
    {
        internal static void Step(float dt)
        {
            var boxes = Object.FindObjectsOfType<BoxCollider>();
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Step(dt, boxes);
            }
        }
    }
}

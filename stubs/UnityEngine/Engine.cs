// Stands in for the Unity engine's player loop and clock. Engine is the host's part, not Unity API: the host builds
// a scene and calls Step once a frame.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

        // Empties the scene and sets the clock back to zero.
        public static void Clear()
        {
            objects.Clear();
            contacts.Clear();
            Time.time = Time.deltaTime = 0f;
        }

        // One frame: Start of new scripts, the physics step, then Update and LateUpdate of every enabled script.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> scripts = Components<MonoBehaviour>().Where(s => s.enabled).ToList();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
            Simulate(deltaTime);
            foreach (MonoBehaviour script in scripts)
                Call(script, "Update");
            foreach (MonoBehaviour script in scripts)
                Call(script, "LateUpdate");
        }

        // Moves and turns the bodies, then tells the scripts of boxes that begin or stop touching.
        private static void Simulate(float deltaTime)
        {
            foreach (Rigidbody body in Components<Rigidbody>().Where(b => !b.isKinematic))
            {
                body.transform.position += body.velocity * deltaTime;
                Vector3 spin = body.angularVelocity;
                body.transform.rotation = Quaternion.AngleAxis(spin.magnitude * deltaTime * Mathf.Rad2Deg, spin) * body.transform.rotation;
            }
            List<BoxCollider> boxes = Components<BoxCollider>().Where(b => b.enabled).ToList();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    bool trigger = a.isTrigger || b.isTrigger, touching = a.Overlaps(b);
                    if (touching && contacts.Add((a, b)))
                    {
                        Send(a.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision());
                        Send(b.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision());
                    }
                    else if (!touching && contacts.Remove((a, b)) && !trigger)
                    {
                        Send(a.gameObject, "OnCollisionExit", new Collision());
                        Send(b.gameObject, "OnCollisionExit", new Collision());
                    }
                }
        }

        private static void Send(GameObject target, string method, object argument)
        {
            foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>().ToList())
                Call(script, method, argument);
        }

        // Finds the method by name, private ones too, as Unity does.
        internal static void Call(MonoBehaviour script, string method, params object[] arguments)
        {
            MethodInfo info = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
                info.Invoke(script, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        internal static IEnumerable<T> Components<T>()
        {
            return objects.SelectMany(o => o.components).OfType<T>();
        }
    }
}

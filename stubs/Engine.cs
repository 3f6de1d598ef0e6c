// Stand-in for the engine (UnityEngine): objects, components, the transform hierarchy and the
// fixed step that the engine runs. Not the engine: only what the arena's scripts and its host call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Like the engine, the game object goes at the end of the step.
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.Live().SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component) where T : Component
        {
            component = gameObject.GetComponent<T>();
            return component != null;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    // Rotation about y only: x' = x cos + z sin, z' = -x sin + z cos.
    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        Vector3 itsEuler;

        public Vector3 localEulerAngles
        {
            get { return itsEuler; }
            set { itsEuler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(itsEuler); }
            set { localEulerAngles = value.eulerAngles; }
        }

        public Vector3 eulerAngles => parent == null ? itsEuler : new Vector3(itsEuler.x, Wrap(parent.eulerAngles.y + itsEuler.y), itsEuler.z);

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.TransformDirection(localPosition); }
            set { localPosition = parent == null ? value : parent.Turn(value - parent.position, -1); }
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return Turn(direction, 1);
        }

        Vector3 Turn(Vector3 v, float sign)
        {
            float yaw = sign * eulerAngles.y * Mathf.PI / 180f;
            return new Vector3(v.x * Mathf.Cos(yaw) + v.z * Mathf.Sin(yaw), v.y, -v.x * Mathf.Sin(yaw) + v.z * Mathf.Cos(yaw));
        }

        static float Wrap(float angle)
        {
            return (angle % 360f + 360f) % 360f;
        }
    }

    // The engine's scene and its fixed step, run by the host.
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        static HashSet<(Collider, Collider)> itsOverlaps = new HashSet<(Collider, Collider)>();

        public static void NewScene()
        {
            scene.Clear();
            itsOverlaps.Clear();
        }

        // Start once for each new behaviour, FixedUpdate for each live one, rigidbody motion,
        // OnTriggerEnter on both objects when two boxes begin to overlap, destroyed objects dropped.
        public static void FixedStep()
        {
            List<MonoBehaviour> behaviours = Live().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.gameObject.destroyed))
            {
                Call(behaviour, "FixedUpdate");
            }
            foreach (Rigidbody body in Live().SelectMany(o => o.components.OfType<Rigidbody>()).Where(b => !b.asleep))
            {
                body.transform.position = body.transform.position + body.velocity * Time.fixedDeltaTime;
                body.transform.localEulerAngles = body.transform.localEulerAngles + Vector3.up * (body.angularVelocity.y * 180f / Mathf.PI * Time.fixedDeltaTime);
            }
            List<Collider> colliders = Colliders().ToList();
            HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (colliders[i].gameObject != colliders[j].gameObject && colliders[i].Overlaps(colliders[j]))
                    {
                        overlaps.Add((colliders[i], colliders[j]));
                    }
                }
            }
            foreach ((Collider a, Collider b) in overlaps.Where(p => !itsOverlaps.Contains(p)))
            {
                Send(a.gameObject, "OnTriggerEnter", b);
                Send(b.gameObject, "OnTriggerEnter", a);
            }
            itsOverlaps = overlaps;
            scene.RemoveAll(o => o.destroyed);
        }

        internal static IEnumerable<Collider> Colliders()
        {
            return Live().SelectMany(o => o.components.OfType<Collider>());
        }

        internal static IEnumerable<GameObject> Live()
        {
            return scene.Where(o => !o.destroyed);
        }

        static void Send(GameObject target, string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                Call(behaviour, message, args);
            }
        }

        static void Call(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, args);
        }
    }
}

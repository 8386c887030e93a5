// Stand-in for the Unity engine: the frame loop (messages, coroutines, nav agents, triggers), scenes,
// input from the keys the start holds, and a text screen in place of drawing.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        public static string sceneName;
        public static bool quit;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static string pendingScene;
        static bool building;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public float resumeAt;
            public bool stopped;
        }

        internal static List<T> Active<T>() =>
            objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().ToList();

        /// <summary>Awakes the behaviours of an active object that have not woken yet, unless its scene is
        /// still being built.</summary>
        internal static void Wake(GameObject o)
        {
            if (building || !o.activeSelf) return;
            foreach (var behaviour in o.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
        }

        /// <summary>Ends the current scene's objects and builds the named one with its registered builder.</summary>
        public static void Load(string name)
        {
            pendingScene = null;
            if (!SceneManagement.SceneManager.builders.TryGetValue(name, out var build))
            {
                System.Console.WriteLine($"No scene named \"{name}\" is in the build.");
                return;
            }
            objects = new List<GameObject>();
            routines.Clear();
            touching.Clear();
            sceneName = name;
            System.Console.WriteLine($"-- scene {name} --");
            building = true;
            build();
            building = false;
            foreach (var o in objects.ToList()) Wake(o);
        }

        /// <summary>One frame of FrameTime with these keys held.</summary>
        public static void Frame(IEnumerable<string> keys)
        {
            Input.previous = Input.held;
            Input.held = new HashSet<string>(keys);
            var behaviours = Active<MonoBehaviour>().Where(b => b.awoken).ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.gameObject.activeSelf)) Send(b, "Update");
            Time.time += Time.deltaTime;
            foreach (var routine in routines.ToList())
                if (!routine.stopped && routine.owner.gameObject.activeSelf && routine.resumeAt <= Time.time + 1e-4f)
                    Guard(routine.owner, routine.name, () => Advance(routine));
            foreach (var agent in Active<NavMeshAgent>()) agent.Step();
            Triggers();
            if (pendingScene != null) Load(pendingScene);
        }

        /// <summary>Calls a message method by name, public or not, with as many of args as it takes.</summary>
        static void Send(Component target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = target.GetType().GetMethods(Members).FirstOrDefault(m => m.Name == message);
            if (method != null)
                Guard(target, message, () => method.Invoke(target, args.Take(method.GetParameters().Length).ToArray()));
        }

        /// <summary>As in Unity, a script's exception is printed and the frame goes on.</summary>
        static void Guard(Component target, string message, System.Action call)
        {
            try { call(); }
            catch (System.Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                System.Console.WriteLine($"{e.GetType().Name} in {target.GetType().Name}.{message}: {e.Message}");
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, string name, object value)
        {
            var method = owner.GetType().GetMethod(name, Members);
            var body = (IEnumerator)method.Invoke(owner, method.GetParameters().Length > 0 ? new[] { value } : null);
            var routine = new Routine { owner = owner, name = name, body = body };
            routines.Add(routine);
            Advance(routine);
        }

        static void Advance(Routine routine)
        {
            if (routine.body.MoveNext() && !routine.stopped)
                routine.resumeAt = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0);
            else
                routines.Remove(routine);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string name)
        {
            foreach (var routine in routines.Where(r => r.owner == owner && r.name == name).ToList())
            {
                routine.stopped = true;
                routines.Remove(routine);
            }
        }

        /// <summary>OnTriggerEnter and OnTriggerExit, to both objects, as a CharacterController starts or
        /// stops overlapping a trigger.</summary>
        static void Triggers()
        {
            var colliders = Active<Collider>();
            // Only CharacterControllers raise trigger messages in this stub; in Unity, a Rigidbody
            // meeting a trigger does too.
            foreach (var body in colliders.OfType<CharacterController>())
                foreach (var trigger in colliders.Where(c => c.isTrigger && c.gameObject != body.gameObject))
                {
                    bool now = body.Overlaps(trigger);
                    if (now == touching.Contains((body, trigger))) continue;
                    if (now) touching.Add((body, trigger));
                    else touching.Remove((body, trigger));
                    string message = now ? "OnTriggerEnter" : "OnTriggerExit";
                    foreach (var b in trigger.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(b, message, body);
                    foreach (var b in body.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(b, message, trigger);
                }
        }

        /// <summary>The scene's name and, for each active object, its name, position and what it shows.</summary>
        public static string Screen()
        {
            var screen = new StringBuilder($"[{sceneName}] {Time.time:0.00} s, time scale {Time.timeScale}\n");
            foreach (var o in objects.Where(o => o.activeSelf))
            {
                screen.Append($"  {o.name} {o.transform.position}");
                foreach (var component in o.components)
                    screen.Append(component switch
                    {
                        SpriteRenderer r when r.sprite != null => $" shows {r.sprite.name}",
                        RectTransform t => $" width {t.localScale.x:0.00}",
                        Animator a when a.values.Count > 0 || a.lastTrigger != null =>
                            " animator " + string.Join(" ", a.values.Select(v => $"{v.Key}={v.Value}")) + $" trigger={a.lastTrigger}",
                        AudioSource a when a.playing != null => $" plays {a.playing.name}",
                        _ => ""
                    });
                screen.AppendLine();
            }
            return screen.ToString();
        }
    }

    public enum KeyCode { Escape }

    /// <summary>Keys by Unity's names, as the start holds them frame by frame.</summary>
    public static class Input
    {
        internal static HashSet<string> held = new HashSet<string>(), previous = new HashSet<string>();

        static float Key(string key, string other) => held.Contains(key) || held.Contains(other) ? 1 : 0;

        /// <summary>
        /// Keys give -1, 0 or 1 at once here, whereas Unity's default axes ramp toward those
        /// values. Any name other than Horizontal reads the vertical keys in this stub, while Unity
        /// throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) =>
            axisName == "Horizontal" ? Key("d", "right") - Key("a", "left") : Key("w", "up") - Key("s", "down");

        public static bool GetKeyDown(string name) => held.Contains(name) && !previous.Contains(name);

        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString().ToLowerInvariant());

        public static bool GetKeyUp(string name) => previous.Contains(name) && !held.Contains(name);

        public static bool anyKeyDown => held.Any(key => !previous.Contains(key));
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Each scene's builder, registered by the start under the name the scripts load.</summary>
        public static readonly Dictionary<string, System.Action> builders = new Dictionary<string, System.Action>();

        /// <summary>Ends the current scene at the end of this frame and builds the named one.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction listeners;

        public void AddListener(UnityAction call) => listeners += call;

        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    /// <summary>Walks straight to its destination at its speed, facing the way, on the floor it stands on;
    /// there is no mesh.</summary>
    public class NavMeshAgent : Component
    {
        public float speed = 3.5f;
        Vector3? destination;

        /// <summary>
        /// This stub gives the straight-line distance, not the length along the path as Unity does.
        /// </summary>
        public float remainingDistance => destination is Vector3 d ? Vector3.Distance(transform.position, d) : 0;
        /// <summary>
        /// This stub always reports PathComplete, whereas Unity reports a partial or invalid path
        /// when the destination cannot be reached.
        /// </summary>
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;

        public bool SetDestination(Vector3 target)
        {
            destination = new Vector3(target.x, transform.position.y, target.z);
            return true;
        }

        internal void Step()
        {
            if (destination is not Vector3 d) return;
            var way = d - transform.position;
            float step = speed * Time.deltaTime;
            if (way.magnitude <= step)
            {
                transform.position = d;
                return;
            }
            transform.rotation = Quaternion.LookRotation(way);
            transform.position += way.normalized * step;
        }
    }
}

// Stand-in for the Unity engine: objects, components and what they hold. Children follow their
// parent's moves (not its turns); nothing is drawn or played, each part only keeps what it was given.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Active<T>().ToArray();

        public static T FindObjectOfType<T>() where T : Object => Engine.Active<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            // This stub only wakes the object, while Unity also sends OnEnable or OnDisable to its
            // behaviours.
            activeSelf = value;
            Engine.Wake(this);
        }

        /// <summary>
        /// In this stub, a tag that was never defined gives null like any unused tag, unlike Unity,
        /// which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.activeSelf && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(string methodName, object value = null) => Engine.StartCoroutine(this, methodName, value);

        public void StopCoroutine(string methodName) => Engine.StopCoroutine(this, methodName);
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute { }

    public class Transform : Component
    {
        Vector3 _position;
        Transform _parent;
        readonly List<Transform> children = new List<Transform>();
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => _position;
            set
            {
                var moved = value - _position;
                _position = value;
                foreach (var child in children) child.position += moved;
            }
        }

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }

    public class RectTransform : Transform { }

    public class Canvas : Component { }

    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        /// <summary>The clip of the last Play.</summary>
        public AudioClip playing;

        public void Play() => playing = clip;
    }

    public class Animator : Component
    {
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public string lastTrigger;

        public void SetFloat(string name, float value) => values[name] = value;

        public void SetBool(string name, bool value) => values[name] = value;

        public void SetTrigger(string name) => lastTrigger = name;
    }
}

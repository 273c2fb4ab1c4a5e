// Stand-in for the Unity engine: its objects, components and scene hierarchy, holding only the
// members the game's scripts call. Not Unity's code; see README.md.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)original.Clone();
        }

        /// <summary>
        /// No scene is ever unloaded here, so there is nothing to keep.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal virtual Object Clone()
        {
            return (Object)MemberwiseClone();
        }
    }

    /// <summary>
    /// An asset; the host runs its OnEnable through Engine.Load once its fields are set.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        /// <summary>
        /// On an active object the new component wakes at once, as in the engine; on an inactive
        /// one it waits for SetActive(true), so its fields can be set first.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
            if (activeInHierarchy) component.Activate();
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Propagate(value);
        }

        void Propagate(bool on)
        {
            foreach (Component component in components.ToArray())
            {
                if (on) component.Activate();
                else component.Deactivate();
            }
            foreach (Transform child in transform.children.Where(c => c.gameObject.active).ToArray())
                child.gameObject.Propagate(on);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>() =>
            GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// A copy with copies of its components, made active.
        /// </summary>
        internal override Object Clone()
        {
            GameObject copy = new GameObject(name + "(Clone)");
            copy.active = false;
            copy.transform.localPosition = transform.localPosition;
            foreach (Component component in components.Where(c => c != transform))
                copy.Attach((Component)component.Clone());
            copy.SetActive(true);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal virtual void Activate()
        {
        }

        internal virtual void Deactivate()
        {
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, started;

        public bool isActiveAndEnabled => awoken && isEnabled && gameObject.activeInHierarchy;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        internal override void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Send(this, "Awake");
            }
            if (isEnabled) Engine.Send(this, "OnEnable");
        }

        internal override void Deactivate()
        {
            if (isEnabled) Engine.Send(this, "OnDisable");
        }

        internal override Object Clone()
        {
            Behaviour copy = (Behaviour)base.Clone();
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine at once up to its first yield; later frames resume it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Run(routine);
    }

    /// <summary>
    /// Position only: no rotation or scale.
    /// </summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}

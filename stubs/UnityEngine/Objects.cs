// Stand-in for the Unity engine's objects: GameObjects, their components and behaviours, as the
// game's scripts use them. Host (Host.cs) runs them frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool _destroyed;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the component's GameObject, active, with all its components, and awakes the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var component = (Component)(Object)original;
            List<Component> source = component.gameObject._components;
            return (T)(Object)component.gameObject.Copy()._components[source.IndexOf(component)];
        }

        /// <summary>
        /// At once; a GameObject goes with its components.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject._components.ForEach(c => c._destroyed = true);
                Host.Objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject._components.Remove(component);
            }
            obj._destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? ((Component)target).gameObject)._kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Host.Active<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _kept;
        public int layer;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            Host.Objects.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)_components[0];

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value && !Host.Loading)
            {
                Host.Wake(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!_components.Any(required.type.IsInstanceOfType))
                {
                    AddComponent(required.type);
                }
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            _components.Add(component);
            if (activeSelf && !Host.Loading)
            {
                Host.Wake(this);
            }
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Calls the method of that name on each behaviour of an active object, passing value where
        /// the method takes a parameter.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>().ToList())
            {
                if (activeSelf && !behaviour._destroyed)
                {
                    Host.Call(behaviour, methodName, value);
                }
            }
        }

        public static GameObject Find(string name) => Host.Objects.FirstOrDefault(g => g.activeSelf && g.name == name);

        /// <summary>
        /// Component copies share no engine state with the originals, and their references to this
        /// object or its components point at the copy's.
        /// </summary>
        internal GameObject Copy()
        {
            var copy = new GameObject(name + "(Clone)") { layer = layer };
            copy._components.Clear();
            copy._components.AddRange(_components.Select(c => c.Copy()));
            foreach (Component component in copy._components)
            {
                foreach (var field in Host.Fields(component.GetType()))
                {
                    object value = field.GetValue(component);
                    if (ReferenceEquals(value, this))
                    {
                        field.SetValue(component, copy);
                    }
                    else if (value is Component c && ReferenceEquals(c.gameObject, this))
                    {
                        field.SetValue(component, copy._components[_components.IndexOf(c)]);
                    }
                }
            }
            Host.Wake(copy);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy()
        {
            var copy = (Component)MemberwiseClone();
            if (copy is MonoBehaviour behaviour)
            {
                behaviour._awoken = behaviour._started = false;
            }
            return copy;
        }
    }

    /// <summary>
    /// No parenting: local values are the world values.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation;

        public Vector3 localPosition
        {
            get => position;
            set => position = value;
        }

        public Quaternion localRotation
        {
            get => rotation;
            set => rotation = value;
        }

        public void Translate(Vector3 translation) => position += translation;
    }

    /// <summary>
    /// Awake, Start, FixedUpdate and Update are called by name, of any access, where declared.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool _awoken, _started;

        public void StartCoroutine(string methodName, object value = null) => Host.StartCoroutine(this, methodName, value);

        public void StopAllCoroutines() => Host.StopCoroutines(this);
    }
}

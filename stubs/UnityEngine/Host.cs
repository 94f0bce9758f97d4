// Stand-in for the part of the Unity engine that plays a game: scene loads from builders, frames,
// coroutines, input, contacts and serialized fields. Not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private class Coroutine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public int Frame;
            public float Until;
            public bool Done;
        }

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Scene name to the code that builds it, as a scene file would.
        /// </summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        internal static bool Loading;
        internal static string PendingScene;
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(GameObject a, GameObject b)> _contacts = new List<(GameObject, GameObject)>();
        private static int _frame;

        public static void SetAxis(string name, float value) => Axes[name] = value;

        public static void Press(KeyCode key) => Pressed.Add(key);

        /// <summary>
        /// Start, FixedUpdate, the physics step, Update, coroutines, then a pending scene load.
        /// </summary>
        public static void Frame()
        {
            _frame++;
            Time.fixedTime += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour._started && Live(behaviour))
                {
                    behaviour._started = true;
                    Call(behaviour, "Start");
                }
            }
            Each("FixedUpdate");
            foreach (Rigidbody2D body in Active<Rigidbody2D>())
            {
                if (!body.isKinematic)
                {
                    if (!Touching(body.gameObject))
                    {
                        body.velocity += Physics2D.gravity * Time.deltaTime;
                    }
                    body.position += body.velocity * Time.deltaTime;
                }
            }
            Each("Update");
            foreach (Coroutine coroutine in _coroutines.ToList())
            {
                if (!coroutine.Done && coroutine.Frame < _frame && Time.fixedTime >= coroutine.Until - 1e-4f && Live(coroutine.Owner))
                {
                    Resume(coroutine);
                }
            }
            _coroutines.RemoveAll(c => c.Done || c.Owner._destroyed);
            Pressed.Clear();
            if (PendingScene != null)
            {
                Load();
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>
        /// Destroys what is not kept, builds the scene, awakes it, then raises sceneLoaded.
        /// </summary>
        private static void Load()
        {
            string name = PendingScene;
            PendingScene = null;
            Objects.Where(g => !g._kept).ToList().ForEach(Object.Destroy);
            _contacts.RemoveAll(c => c.a._destroyed || c.b._destroyed);
            SceneManager._activeScene = new Scene { name = name };
            Loading = true;
            if (Scenes.TryGetValue(name, out Action build))
            {
                build();
            }
            Loading = false;
            Objects.ToList().ForEach(Wake);
            SceneManager.sceneLoaded?.Invoke(SceneManager._activeScene, LoadSceneMode.Single);
            Console.WriteLine($"[Scene] {name}");
        }

        /// <summary>
        /// A contact: each body loses its velocity along the normal, a gets OnCollisionEnter2D with
        /// the normal and b with its negation.
        /// </summary>
        public static void Collide(GameObject a, GameObject b, Vector2 normal)
        {
            _contacts.Add((a, b));
            foreach (Rigidbody2D body in new[] { a.GetComponent<Rigidbody2D>(), b.GetComponent<Rigidbody2D>() })
            {
                if (body != null)
                {
                    body.velocity -= normal * (body.velocity.x * normal.x + body.velocity.y * normal.y);
                }
            }
            a.SendMessage("OnCollisionEnter2D", new Collision2D(b, normal));
            b.SendMessage("OnCollisionEnter2D", new Collision2D(a, Vector2.zero - normal));
        }

        public static void Separate(GameObject a, GameObject b)
        {
            _contacts.RemoveAll(c => c == (a, b) || c == (b, a));
            a.SendMessage("OnCollisionExit2D", new Collision2D(b, Vector2.zero));
            b.SendMessage("OnCollisionExit2D", new Collision2D(a, Vector2.zero));
        }

        internal static bool Touching(GameObject gameObject) => _contacts.Any(c => c.a == gameObject || c.b == gameObject);

        /// <summary>
        /// Sets a field by name, of any access, as a scene file does.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            Fields(target.GetType()).First(f => f.Name == field).SetValue(target, value);
        }

        /// <summary>
        /// For tests: destroys everything, kept objects too, and sets the engine's state back.
        /// </summary>
        public static void Reset()
        {
            Objects.ToList().ForEach(Object.Destroy);
            _coroutines.Clear();
            _contacts.Clear();
            Axes.Clear();
            Pressed.Clear();
            PendingScene = null;
            Time.fixedTime = 0;
            Physics2D.gravity = new Vector2(0, -9.81f);
            Application.isPlaying = true;
            SceneManager.sceneLoaded = null;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Declared))
                {
                    yield return field;
                }
            }
        }

        /// <summary>
        /// Awakes the behaviours of an active object that are not awake yet.
        /// </summary>
        internal static void Wake(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject._components.OfType<MonoBehaviour>().ToList())
            {
                if (gameObject.activeSelf && !behaviour._destroyed && !behaviour._awoken)
                {
                    behaviour._awoken = true;
                    Call(behaviour, "Awake");
                }
            }
        }

        /// <summary>
        /// Calls a method by name, of any access, passing value where it takes a parameter.
        /// </summary>
        internal static object Call(object target, string methodName, object value = null)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, Declared);
                if (method != null)
                {
                    object[] arguments = method.GetParameters().Length == 0 ? null : new[] { value };
                    return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the method at once up to its first yield; it resumes in a later frame.
        /// </summary>
        internal static void StartCoroutine(MonoBehaviour owner, string methodName, object value)
        {
            var coroutine = new Coroutine { Owner = owner, Body = (IEnumerator)Call(owner, methodName, value) };
            _coroutines.Add(coroutine);
            Resume(coroutine);
        }

        /// <summary>
        /// The calling coroutine too: it is not resumed after its next yield.
        /// </summary>
        internal static void StopCoroutines(MonoBehaviour owner) => _coroutines.Where(c => c.Owner == owner).ToList().ForEach(c => c.Done = true);

        private static void Resume(Coroutine coroutine)
        {
            if (!coroutine.Body.MoveNext())
            {
                coroutine.Done = true;
            }
            coroutine.Frame = _frame;
            coroutine.Until = coroutine.Body.Current is WaitForSeconds wait ? Time.fixedTime + wait.seconds : 0;
        }

        /// <summary>
        /// The components of type T on active objects, in creation order.
        /// </summary>
        internal static List<T> Active<T>() => Objects.Where(g => g.activeSelf).SelectMany(g => g._components).OfType<T>().ToList();

        private static List<MonoBehaviour> Behaviours() => Objects.SelectMany(g => g._components).OfType<MonoBehaviour>().ToList();

        private static bool Live(MonoBehaviour behaviour) => !behaviour._destroyed && behaviour._awoken && behaviour.gameObject.activeSelf;

        private static void Each(string methodName)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour._started && Live(behaviour))
                {
                    Call(behaviour, methodName);
                }
            }
        }
    }
}

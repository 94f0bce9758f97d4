// Stand-in for the Unity engine's drawing, UI, events and scenes: nothing is drawn; a subtitle
// that changes is printed as [Text].
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Component
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => _values.TryGetValue(name, out float value) ? value : 0;
        public void SetBool(string name, bool value) => SetFloat(name, value ? 1 : 0);
        public bool GetBool(string name) => GetFloat(name) != 0;
    }

    public class SpriteRenderer : Component
    {
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>
        /// This stub draws nothing, whereas Unity's Gizmos.DrawCube draws a solid box in the Scene
        /// view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color;
    }

    public class Text : Graphic
    {
        private string _text;

        public string text
        {
            get => _text;
            set
            {
                if (!string.IsNullOrEmpty(value) && value != _text)
                {
                    // Unity's Text only renders its string; this stub also prints each new
                    // non-empty value.
                    Console.WriteLine("[Text] " + value);
                }
                _text = value;
            }
        }
    }

    public class Image : Graphic
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;
        public void Invoke() => _calls?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    /// <summary>
    /// A scene loads at the end of the frame, from its builder in Host.Scenes.
    /// </summary>
    public static class SceneManager
    {
        public static Action<Scene, LoadSceneMode> sceneLoaded;
        internal static Scene _activeScene;

        public static void LoadScene(string sceneName) => Host.PendingScene = sceneName;
        public static Scene GetActiveScene() => _activeScene;
    }
}

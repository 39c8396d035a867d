// Stand-in for the Unity engine: not the engine, only the plain members that CydaRen and the
// example's host use. AddComponent runs the component's Awake and Destroy its OnDestroy, found by
// name, as the engine does.
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public string name { get; set; } = "";

        public static void Destroy(Object obj) => obj.RunMessage("OnDestroy");

        internal void RunMessage(string message) => GetType().GetMethod(message, Instance)?.Invoke(this, null);
    }

    public class MonoBehaviour : Object
    {
    }

    public class GameObject : Object
    {
        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new() { name = name };
            component.RunMessage("Awake");
            return component;
        }
    }

    public class Texture2D : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Object
    {
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        B = 98
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}

// Stand-in for the Unity engine: objects, components, SendMessage, time and a seeded generator.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Only null counts as false here; in Unity a destroyed object also tests false.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake runs here; Unity calls it during AddComponent on an active object.
            var component = new T { gameObject = this };
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName)
        {
            foreach (Component c in _components.ToArray())
                c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(c, null);
        }
    }

    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static float unscaledTime => (float)Clock.Elapsed.TotalSeconds;
    }

    public static class Random
    {
        public struct State
        {
            internal ulong Value;
        }

        private static ulong _state = (ulong)Stopwatch.GetTimestamp();

        public static State state
        {
            get => new State { Value = _state };
            set => _state = value.Value;
        }

        public static void InitState(int seed) => _state = (ulong)seed;

        public static int Range(int min, int max)
        {
            _state = _state * 6364136223846793005 + 1442695040888963407;
            return min + (int)((_state >> 33) % (ulong)(max - min));
        }
    }
}

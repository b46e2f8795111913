// Stand-in for the Unity engine: the scene is the list of GameObjects made so far, and the host
// runs its frames through Player. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string name;
        public bool isStatic;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        // Awake is called as soon as the component is added.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return scene.Find(go => go.name == name);
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // Nothing is drawn and colliders are boxes along the axes, so a rotation changes nothing here.
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // The engine calls the script's own Awake, Start and Update by name, private ones included.
        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    // The host's side of the engine: what its player loop does each frame.
    public static class Player
    {
        public static IReadOnlyList<GameObject> Scene => GameObject.scene;

        // Start before a script's first Update, then Update; the frame's input holds for this frame only.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (var script in GameObject.scene.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList())
            {
                if (!script.started)
                {
                    script.started = true;
                    script.Call("Start");
                }
                script.Call("Update");
            }
            Input.EndFrame();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        // Stands in for the browser.
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            Environment.Exit(0);
        }
    }
}

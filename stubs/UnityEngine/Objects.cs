// Stand-in for the Unity engine's object model (Object, GameObject, components, Resources): it
// holds the scene in memory so the plugin's code can run outside the engine. Not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        // Every object that has been created and not destroyed, as Resources sees the scene.
        internal static readonly List<Object> Live = new List<Object>();

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public Object()
        {
            Live.Add(this);
        }

        public static void Destroy(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                gameObject._destroyed = true;
                foreach (Component component in gameObject._components) Live.Remove(component);
            }
            Live.Remove(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _destroyed;
        private bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            // The Transform is always the first component, as in the engine.
            AddComponent<Transform>();
        }

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !_destroyed;
        public Transform transform => (Transform)_components[0];

        public void SetActive(bool value)
        {
            _active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            Component component = (Component)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            _components.Add(component);
            component.Invoke("Awake");
            return (T)component;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);
        public Component[] GetComponents(Type type) => _components.FindAll(type.IsInstanceOfType).ToArray();

        /// <summary>Calls the named method, public or not, on every component of this object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in _components.ToArray()) component.Invoke(methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);

        internal void Invoke(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes);
            if (method == null) return;
            // Like the engine, an exception in a message is logged and the frame goes on.
            try { method.Invoke(this, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }
    }

    public sealed class Transform : Component
    {
        public Vector3 position { get; set; }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public static class Resources
    {
        /// <summary>Every live object of the type, active or not.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.Live.Where(type.IsInstanceOfType).ToArray();
    }
}

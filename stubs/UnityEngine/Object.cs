// Stand-in for the Unity engine, not Unity itself: the scene objects, without rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void Destroy(GameObject gameObject) => gameObject.transform.Siblings().Remove(gameObject.transform);

        public static GameObject Instantiate(GameObject original, Transform parent) => original.Copy(parent);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) =>
            GameObject.AllActive().SelectMany(go => go.components).FirstOrDefault(type.IsInstanceOfType);
    }

    public class GameObject : Object
    {
        internal static List<Transform> roots = new List<Transform>();
        internal List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            roots.Add(transform);
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.Select(child => child.gameObject.GetComponentInChildren<T>())).FirstOrDefault(c => c != null);

        public void SendMessage(string methodName, object value) => components.ToList().ForEach(c => c.Call(methodName, value));

        public static GameObject Find(string name) => AllActive().FirstOrDefault(go => go.name == name);

        internal static IEnumerable<GameObject> AllActive() => roots.ToList().SelectMany(root => root.gameObject.Tree());

        internal IEnumerable<GameObject> Tree() =>
            activeSelf ? transform.children.ToList().SelectMany(child => child.gameObject.Tree()).Prepend(this) : new GameObject[0];

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.SetParent(parent);
            copy.components.AddRange(components.Skip(1).Select(component => component.CopyTo(copy)));
            foreach (var button in copy.components.OfType<UI.Button>())
            {
                button.onClick = button.onClick.Copy(this, copy);
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal Component CopyTo(GameObject copy)
        {
            var component = (Component)MemberwiseClone();
            component.gameObject = copy;
            return component;
        }

        // As Unity: by name, private ones too, printing what they throw.
        internal void Call(string methodName, params object[] arguments)
        {
            try
            {
                GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public void SetParent(Transform newParent)
        {
            Siblings().Remove(this);
            parent = newParent;
            Siblings().Add(this);
        }

        internal List<Transform> Siblings() => parent == null ? GameObject.roots : parent.children;

        public Transform GetChild(int index) => children[index];

        public void SetAsFirstSibling()
        {
            parent.children.Remove(this);
            parent.children.Insert(0, this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Player.invokes.Add((this, methodName, Time.time + time));

        public bool IsInvoking(string methodName) => Player.invokes.Any(i => i.behaviour == this && i.methodName == methodName);
    }
}

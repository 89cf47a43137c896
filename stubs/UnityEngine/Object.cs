// Stand-in for the Unity engine (not Unity's code): objects, components, scripts and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return a ? (b && ReferenceEquals(a, b)) : !b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Gives the bare name, while Unity's ToString also appends the type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        // A deep copy of a GameObject with its children and components, as Unity instantiates a prefab.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // The clone keeps the original's name, whereas Unity adds "(Clone)" to it; a component
            // passed in makes the cast throw, though Unity would accept it.
            var map = new Dictionary<Object, Object>();
            var copy = ((GameObject)original).Copy(null, map);
            foreach (var component in map.Values.OfType<Component>())
                foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped)) field.SetValue(component, mapped);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Takes effect at once, while Unity delays destruction until after the current Update
        /// loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is Component c) c.gameObject.components.Remove(c);
            else if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
                Player.objects.Remove(go);
                if (go.transform.parent) go.transform.parent.children.Remove(go.transform);
                go.Gone();
            }
            o.destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;
        public bool active = true;
        public Transform transform;
        public Animation animation { get { return GetComponent<Animation>(); } }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Player.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.type) == null) AddComponent(required.type);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // A destroyed object's components are destroyed with it.
        internal void Gone()
        {
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        /// <summary>
        /// Inactive objects are searched as well, unlike Unity, which by default returns a
        /// component only from an active object.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            var c = GetComponent<T>();
            if (c != null) return c;
            foreach (Transform child in transform)
                if ((c = child.gameObject.GetComponentInChildren<T>()) != null) return c;
            return null;
        }

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform) child.gameObject.SetActiveRecursively(state);
        }

        /// <summary>
        /// A method no script declares is skipped silently, and inactive objects still receive the
        /// message; Unity's default SendMessage logs an error for a missing receiver and sends
        /// nothing to inactive objects.
        /// </summary>
        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        internal void SendMessage(string methodName, object arg)
        {
            foreach (var script in components.OfType<MonoBehaviour>().ToArray()) script.Message(methodName, arg);
        }

        /// <summary>
        /// Matches the whole name only, while Unity also takes a path with slashes here.
        /// </summary>
        public static GameObject Find(string name) { return Player.objects.FirstOrDefault(o => o.active && o.name == name); }

        /// <summary>
        /// An unknown tag gives an empty array, unlike Unity, which throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Player.objects.Where(o => o.active && o.tag == tag).ToArray(); }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, active = active };
            map[this] = copy;
            copy.components.Clear();
            foreach (var c in components)
            {
                var cc = c.Copy();
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.children = new List<Transform>();
            copy.transform.parentTransform = parent;
            if (parent) parent.children.Add(copy.transform);
            foreach (Transform child in transform) child.gameObject.Copy(copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool active { get { return gameObject.active; } set { gameObject.active = value; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }

        /// <summary>
        /// Fields holding lists or arrays end up shared between original and clone, since
        /// Instantiate rebinds only Object fields, while Unity gives the clone its own copies of
        /// serialized lists and arrays.
        /// </summary>
        internal virtual Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        public void StartCoroutine(IEnumerator routine) { Player.StartCoroutine(this, routine); }

        public static void print(object message) { Console.WriteLine(message); }

        // Unity calls a script's message on its most derived class, public or not, whether it overrides or hides.
        internal static MethodInfo Find(Type type, string methodName)
        {
            if (messages.TryGetValue((type, methodName), out var found)) return found;
            for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(m => m.Name == methodName);
            return messages[(type, methodName)] = found;
        }

        internal bool Message(string methodName, object arg = null)
        {
            var m = Find(GetType(), methodName);
            if (m == null) return false;
            try { m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
            return true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            // No scale enters here, unlike Unity, where the parent's scale multiplies
            // localPosition.
            get { return parentTransform ? parentTransform.position + parentTransform.rotation * localPosition : localPosition; }
            set { localPosition = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position) : value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform ? parentTransform.rotation * localRotation : localRotation; }
            set { localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value) value.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}

namespace UnityScript.Lang
{
    // UnityScript's runtime library: the scripts import its namespace and call none of it.
    public static class Extensions { }
}

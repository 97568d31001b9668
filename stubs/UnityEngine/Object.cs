// Stand-in for the Unity 4 engine (UnityEngine): objects, components and the transform hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every GameObject in Engine.objects and does all creation, cloning, destruction and
    /// lookup at once on in-memory lists, with Awake sent as soon as a MonoBehaviour is made; the
    /// engine's deferred destruction, activation messages and serialization rules are not
    /// reproduced.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // Like the engine's, a destroyed object is false and equals null.
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Copies the whole hierarchy with its components; references inside it point at the copies.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    {
                        // Every instance field declared below Component is copied, public or
                        // private, serialized or not, unlike Unity, which copies only serialized
                        // fields; object references inside the cloned hierarchy are swapped for
                        // their copies.
                        foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        {
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                        }
                    }
                }
            }
            // Awake is sent to each cloned MonoBehaviour even on inactive objects, unlike Unity,
            // which waits until the object is active.
            foreach (Object o in map.Values)
            {
                if (o is MonoBehaviour) Engine.Send((MonoBehaviour)o, "Awake");
            }
            return map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.activeSelf = source.activeSelf;
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object && map.TryGetValue((Object)value, out mapped)) return mapped;
            if (!(value is Array)) return value;
            var array = (Array)((Array)value).Clone();
            for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
            return array;
        }

        /// <summary>
        /// Destruction is immediate and sends no OnDestroy, unlike Unity, which destroys at the end
        /// of the frame and calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject)
            {
                var g = (GameObject)obj;
                g.transform.parent?.children.Remove(g.transform);
                g.transform._parent = null;
                Kill(g);
                return;
            }
            obj.destroyed = true;
            ((Component)obj).gameObject.components.Remove((Component)obj);
        }

        static void Kill(GameObject g)
        {
            g.destroyed = true;
            Engine.objects.Remove(g);
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform t in g.transform.children) Kill(t.gameObject);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? ((Component)target).gameObject).transform.root.gameObject.kept = true;
        }

        /// <summary>The components of that type on active objects of the running level.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject g in Engine.objects)
            {
                if (g.activeInHierarchy) found.AddRange(g.components.FindAll(type.IsInstanceOfType));
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public bool activeSelf { get; internal set; }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            AddComponent(typeof(Transform));
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Only the flag changes: no OnEnable, OnDisable or deferred Awake is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour) Engine.Send((MonoBehaviour)c, "Awake");
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }
        public Component GetComponent(string type) { return components.Find(c => c.GetType().Name == type); }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component found = GetComponent(type);
            foreach (Transform child in transform.children)
            {
                if (found == null) found = child.gameObject.GetComponentInChildren(type);
            }
            return found;
        }

        /// <summary>
        /// The name is matched whole, so a path with slashes finds nothing, unlike Unity, which
        /// walks the hierarchy along such a path.
        /// </summary>
        public static GameObject Find(string name) { return Engine.objects.Find(g => g.name == name && g.activeInHierarchy); }
    }

    public class Component : Object
    {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public NetworkView networkView { get { return (NetworkView)GetComponent(typeof(NetworkView)); } }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public sealed class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Reparenting keeps the world position and rotation.</summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }
}

// Stand-in for the Unity engine (not the real engine): objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object o) { return o is Object && this == (Object)o; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj) { Engine.DestroyLater(obj); }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned here; a component original throws
            // InvalidCastException, unlike Unity, which clones the component's whole object and
            // returns the copied component.
            return (T)(Object)Engine.Clone((GameObject)(Object)original);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.ActiveObjects())
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool _isSceneRoot;
        internal bool _active = true;

        public GameObject(string name = "GameObject") : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, where a plain GameObject gets
            // a Transform.
            var t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            _isSceneRoot = inScene;
            if (inScene) Engine.Roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!_active || _destroyed) return false;
                var parent = transform.parent;
                return parent == null ? _isSceneRoot : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            _active = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in components)
                if (c is T && !c._destroyed) return c as T;
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        /// <summary>Calls the method on every component that has it; the value is converted to its parameter type.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no component has is silently skipped, unlike Unity, whose default
            // SendMessage logs an error.
            foreach (var c in components.ToArray())
                Engine.Call(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.ActiveObjects())
                if (go.name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal bool _awake, _onEnabled, _started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return StartCoroutine((IEnumerator)Engine.Call(this, methodName, value));
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// worldPositionStays is ignored, and a null parent is not accepted, unlike Unity, where
        /// null moves the object to the scene root.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Detach();
            parent = newParent;
            newParent.children.Add(this);
            Engine.Refresh(gameObject);
        }

        internal void Detach()
        {
            if (parent != null) parent.children.Remove(this);
            else if (gameObject._isSceneRoot) Engine.Roots.Remove(gameObject);
            parent = null;
            gameObject._isSceneRoot = false;
        }

        internal void Attach(Transform child)
        {
            child.parent = this;
            children.Add(child);
        }

        /// <summary>
        /// Matches direct children by exact name only, unlike Unity, which also accepts a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string name)
        {
            foreach (var child in children)
                if (child.name == name) return child;
            return null;
        }

        public void SetAsFirstSibling()
        {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(0, this);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }
}

/*
 * Stand-in for the Unity engine (not the engine itself): objects with Unity's null rules, game
 * objects with components and a transform hierarchy, and MonoBehaviours with coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Serializable so that a BinaryFormatter copy of a class holding an empty Object field works.
    [Serializable]
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        private static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        // A destroyed object compares equal to null and tests false, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = Alive(a), aliveB = Alive(b);
            return aliveA && aliveB ? ReferenceEquals(a, b) : aliveA == aliveB;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        /// <summary>
        /// Destruction happens at once here, where Unity delays it to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (Alive(obj))
            {
                obj.OnDestroyed();
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // For a component this gives a shallow clone that still points at the same game object
            // and is not in its list, where Unity copies the whole game object.
            return (T)original.Copy();
        }

        internal virtual void OnDestroyed()
        {
            destroyed = true;
        }

        internal virtual Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, (bool?)false)
        {
            EngineLoop.roots.Add(this);
        }

        /// <summary>An object outside the scene, such as a loaded prefab.</summary>
        internal GameObject(string name, bool? rect)
        {
            this.name = name;
            if (rect.HasValue)
            {
                Attach(rect.Value ? new RectTransform() : new Transform());
            }
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            // Only the flag changes: no OnEnable or OnDisable is sent, and the object's coroutines
            // just pause, where Unity stops them.
            activeSelf = value;
        }

        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is Transform t)
            {
                transform = t;
            }
            return component;
        }

        public Component AddComponent(Type type)
        {
            // Awake and OnEnable are not called here, unlike Unity. Start waits for the next
            // RunFrame.
            return Attach((Component)Activator.CreateInstance(type, true));
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>Calls the named method on every component that has it.</summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToList())
            {
                MethodInfo method = FindMethod(component.GetType(), methodName);
                // A method no component has is skipped silently, where Unity's default logs an
                // error.
                if (method != null)
                {
                    method.Invoke(component, null);
                }
            }
        }

        public static GameObject Find(string name)
        {
            // Compares the plain name only, so a path such as A/B is not walked as in Unity.
            return EngineLoop.ActiveObjects().FirstOrDefault(var => var.name == name);
        }

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            transform.Detach();
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.OnDestroyed();
            }
            components.ForEach(var => var.destroyed = true);
        }

        internal override Object Copy()
        {
            GameObject copy = CopyTree();
            EngineLoop.roots.Add(copy);
            return copy;
        }

        private GameObject CopyTree()
        {
            var copy = new GameObject(name, (bool?)null) { activeSelf = activeSelf };
            foreach (Component component in components)
            {
                // Fields of the copied components keep pointing at the original's objects, where
                // Unity redirects references inside the copied hierarchy.
                copy.Attach(component.CopyTo());
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CopyTree().transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            gameObject.components.Remove(this);
        }

        internal virtual Component CopyTo()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return _parent; }
        }

        public void SetParent(Transform parent)
        {
            // Local position, rotation and scale are kept, where Unity's one-argument SetParent
            // keeps the world position instead.
            Detach();
            _parent = parent;
            if (parent == null)
            {
                EngineLoop.roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
        }

        internal void Detach()
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            EngineLoop.roots.Remove(gameObject);
            _parent = null;
        }

        public void SetAsFirstSibling()
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
                _parent.children.Insert(0, this);
            }
        }

        public void SetAsLastSibling()
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
                _parent.children.Add(this);
            }
        }

        public Transform FindChild(string name)
        {
            return children.FirstOrDefault(var => var.gameObject.name == name);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        internal override void OnDestroyed()
        {
            // Destroying a transform destroys its whole game object here, while Unity refuses and
            // logs an error.
            gameObject.OnDestroyed();
        }

        internal override Component CopyTo()
        {
            var copy = (Transform)base.CopyTo();
            copy._parent = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Run(new Coroutine(routine, null));
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Run(new Coroutine((IEnumerator)FindMethod(GetType(), methodName).Invoke(this, null), methodName));
        }

        public void StopCoroutine(string methodName)
        {
            coroutines.FindAll(var => var.methodName == methodName).ForEach(var => var.done = true);
            coroutines.RemoveAll(var => var.done);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
            coroutines.Remove(routine);
        }

        private Coroutine Run(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal override Component CopyTo()
        {
            var copy = (MonoBehaviour)base.CopyTo();
            copy.started = false;
            copy.coroutines = new List<Coroutine>();
            return copy;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A running coroutine: a stack of enumerators, resumed by the frame loop once what it last
    /// yielded is over (null or WWW: the next frame; WaitForEndOfFrame: the end of a frame;
    /// WaitForSeconds: once the time has passed); a yielded enumerator runs nested.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly string methodName;
        internal bool done;
        private object _waitFor;
        private int _tick;
        private float _resumeTime;

        internal Coroutine(IEnumerator routine, string methodName)
        {
            _stack.Push(routine);
            this.methodName = methodName;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (_waitFor is WaitForEndOfFrame)
            {
                return endOfFrame && _tick < EngineLoop.tick;
            }
            if (_waitFor is WaitForSeconds)
            {
                return !endOfFrame && Time.time >= _resumeTime;
            }
            return !endOfFrame && _tick < EngineLoop.tick;
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        _stack.Pop();
                        done = _stack.Count == 0;
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    done = true;
                    return;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                // A yielded Coroutine resumes on the next frame here, not when that coroutine ends
                // as in Unity.
                _waitFor = top.Current;
                _tick = EngineLoop.tick;
                if (_waitFor is WaitForSeconds wait)
                {
                    _resumeTime = Time.time + wait.seconds;
                }
                return;
            }
        }
    }
}

/*
 * Stand-in for the Unity engine (not the engine itself): the frame loop, time, the application and
 * screen settings, logging, and Resources.Load from the project's resource files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene: RunFrame is one frame (Start, Update, coroutines, end of frame).
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static int tick = 1;

        public static int frameCount { get; private set; }

        public static void RunFrame()
        {
            frameCount++;
            // Fixed at one target frame's length here, where Unity measures the real time between
            // frames.
            Time.deltaTime = 1f / Application.targetFrameRate;
            Time.time += Time.deltaTime;
            tick = 2 * frameCount;
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour behaviour in behaviours.Where(var => !var.started))
            {
                behaviour.started = true;
                // Only Start and Update are called, and Awake, OnEnable, LateUpdate and OnDestroy
                // are not, unlike Unity.
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                Call(behaviour, "Update");
            }
            Resume(false);
            tick++;
            Resume(true);
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (!go.activeSelf)
                {
                    continue;
                }
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(go.transform.children[i].gameObject);
                }
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return ActiveObjects().ToList().SelectMany(var => var.components.OfType<MonoBehaviour>().ToList()).ToList();
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToList())
                {
                    if (!coroutine.done && !behaviour.destroyed && coroutine.Ready(endOfFrame))
                    {
                        coroutine.Step();
                    }
                }
                behaviour.coroutines.RemoveAll(var => var.done);
            }
        }

        // An exception is logged and the frame goes on, as in the engine.
        private static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = Object.FindMethod(behaviour.GetType(), methodName);
            if (method == null || behaviour.destroyed)
            {
                return;
            }
            try
            {
                // A Start that returns IEnumerator is called and its enumerator dropped, where
                // Unity runs it as a coroutine.
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// Starts at 30 here, while Unity's default is -1. RunFrame and the host's sleep divide by
        /// it.
        /// </summary>
        public static int targetFrameRate = 30;

        public static string dataPath
        {
            // The program's own folder, where Unity gives the project's or player's data folder.
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 750 by 1334, where Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 750; } }
        public static int height { get { return 1334; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute
    {
    }

    /// <summary>
    /// Empty here, while Unity's Random has members such as Range and value.
    /// </summary>
    public static class Random
    {
    }

    /// <summary>
    /// Reads Resources/&lt;path&gt;.xml beside the program: the root element names the object's
    /// type; a GameObject element holds its components (attributes set their fields) and its child
    /// GameObjects.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".xml");
            if (!File.Exists(file))
            {
                return null;
            }
            var document = new XmlDocument();
            document.Load(file);
            XmlElement root = document.DocumentElement;
            if (root.Name == "GameObject")
            {
                return Build(root);
            }
            var placeholder = (Object)Activator.CreateInstance(FindType(root.Name), true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static void UnloadUnusedAssets()
        {
        }

        private static GameObject Build(XmlElement element)
        {
            var go = new GameObject(element.GetAttribute("name"), element["RectTransform"] != null);
            foreach (XmlElement child in element.SelectNodes("*"))
            {
                if (child.Name == "GameObject")
                {
                    Build(child).transform.SetParent(go.transform);
                }
                else if (child.Name != "RectTransform")
                {
                    Component component = go.AddComponent(FindType(child.Name));
                    foreach (XmlAttribute attribute in child.Attributes)
                    {
                        FieldInfo field = component.GetType().GetField(attribute.Name);
                        field.SetValue(component, Convert.ChangeType(attribute.Value, field.FieldType));
                    }
                }
            }
            return go;
        }

        private static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(var => { try { return var.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
                .First(var => var.Name == name && typeof(Object).IsAssignableFrom(var));
        }
    }
}

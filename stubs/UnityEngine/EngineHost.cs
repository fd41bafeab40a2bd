// Stand-in for the Unity engine's player loop: the scene's objects, script messages, frames,
// coroutines, Invoke, Instantiate and Destroy. Not the engine itself; nothing is drawn.
// Its public members are the host's controls (frames, input, screen, assets, a clean world).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a scene's scripts frame by frame from shared static lists. Attach registers each
    /// component, and Refresh sends Awake, OnEnable or OnDisable as activity changes. Frame drives
    /// the per-frame messages, coroutines and Invoke, then removes anything QueueDestroy collected.
    /// Clone copies a hierarchy and points references inside it at the copies. Reset drops what is
    /// not kept.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>
        /// Real time of one frame.
        /// </summary>
        private const float FrameTime = 0.02f;

        internal static readonly List<Component> Components = new List<Component>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float due)> invokes =
            new List<(MonoBehaviour, string, float)>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messages =
            new Dictionary<(Type, string, int), MethodInfo>();
        private static int orderCounter;
        private static bool inEndOfFrame;

        internal static bool InFixedStep { get; private set; }
        internal static int FrameCount { get; private set; }
        internal static event Action TweenUpdate;
        internal static event Action WorldReset;

        /// <summary>
        /// Runs one frame: Start, a physics step while time runs, Update, coroutines and Invoke,
        /// tweens, LateUpdate, then the objects destroyed in it go.
        /// </summary>
        public static void Frame()
        {
            FrameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.frameDelta = FrameTime * Time.timeScale;
            Time.time += Time.frameDelta;

            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.started && b.enableSent && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }

            if (Time.timeScale > 0f)
            {
                InFixedStep = true;
                // Exactly one FixedUpdate and one physics step run per frame while timeScale is
                // above zero, whatever fixedDeltaTime holds. Unity instead runs as many fixed
                // steps as the elapsed time calls for, which may be none or several in one frame.
                CallAll("FixedUpdate");
                Physics2D.Step();
                InFixedStep = false;
            }

            CallAll("Update");
            ResumeCoroutines();
            RunInvokes();
            TweenUpdate?.Invoke();
            CallAll("LateUpdate");
            inEndOfFrame = true;
            ResumeCoroutines();
            inEndOfFrame = false;
            FlushDestroyed();
        }

        /// <summary>
        /// The frame's input: the touches, whether the mouse button (the first touch) went up, the
        /// pointer position and the keys held.
        /// </summary>
        public static void SetInput(Touch[] touches, bool mouseButtonUp, Vector2 mousePosition, params KeyCode[] keys)
        {
            Input.currentTouches = touches ?? new Touch[0];
            Input.mouseButtonUp = mouseButtonUp;
            Input.pointer = mousePosition;
            Input.keysHeld = new HashSet<KeyCode>(keys);
        }

        public static void SetScreen(int width, int height, Rect safeArea)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.safeArea = safeArea;
        }

        /// <summary>
        /// Every object of the scene, in the order they were made.
        /// </summary>
        public static IEnumerable<GameObject> Objects =>
            Components.OfType<Transform>().Where(t => !t.destroyed).Select(t => t.gameObject).ToList();

        /// <summary>
        /// Makes an asset, lets the host fill its fields, then runs its OnEnable.
        /// </summary>
        public static T CreateAsset<T>(Action<T> setup) where T : ScriptableObject
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = typeof(T).Name;
            setup?.Invoke(asset);
            Send(asset, "OnEnable");
            return asset;
        }

        /// <summary>
        /// Unloads the scene, as loading it anew would: every enabled script of it gets OnDisable and
        /// its objects go; objects kept with DontDestroyOnLoad stay. Time and input start over.
        /// </summary>
        public static void Reset()
        {
            bool Kept(Component c) => c.transform.SelfAndAncestors().Any(t => t.gameObject.persistent);
            var unloaded = Components.Where(c => !Kept(c)).ToList();
            foreach (var b in unloaded.OfType<Behaviour>())
            {
                Disable(b);
            }

            foreach (var c in unloaded)
            {
                // Unloaded scripts get OnDisable here but never OnDestroy. When Unity unloads a
                // scene, it also sends OnDestroy to scripts that had awoken.
                c.destroyed = true;
                c.gameObject.destroyed = true;
            }

            Components.RemoveAll(c => c.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Physics2D.Clear();
            WorldReset?.Invoke();
            FrameCount = 0;
            Time.time = 0f;
            Time.unscaledTime = 0f;
            Time.frameDelta = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            SetInput(null, false, Vector2.zero);
        }

        internal static int NextOrder() => orderCounter++;

        internal static Component Attach(GameObject gameObject, Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = gameObject;
            gameObject.components.Add(component);
            Components.Add(component);
            if (component is Behaviour b)
            {
                behaviours.Add(b);
            }

            return component;
        }

        internal static void Activate(Component component)
        {
            if (component is Behaviour b)
            {
                Refresh(b);
            }
        }

        /// <summary>
        /// Sends Awake, OnEnable or OnDisable as the script's active and enabled state now asks.
        /// </summary>
        internal static void Refresh(Behaviour b)
        {
            bool active = !b.destroyed && b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                active = !b.destroyed && b.gameObject.activeInHierarchy;
            }

            bool shouldBeEnabled = active && b.enabled;
            if (shouldBeEnabled && !b.enableSent)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
            else if (!shouldBeEnabled)
            {
                Disable(b);
            }

            if (!active)
            {
                StopCoroutines(b);
            }
        }

        private static void Disable(Behaviour b)
        {
            if (b.enableSent)
            {
                b.enableSent = false;
                Send(b, "OnDisable");
            }
        }

        internal static void OnHierarchyActivityChanged(GameObject gameObject, bool wasActive)
        {
            if (gameObject.activeInHierarchy == wasActive)
            {
                return;
            }

            foreach (var t in gameObject.transform.SelfAndDescendants().ToList())
            {
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList())
                {
                    Refresh(b);
                }
            }
        }

        /// <summary>
        /// Calls a script message: the method of that name on the most derived class that declares
        /// it, private ones included.
        /// </summary>
        internal static void Send(Object target, string message, params object[] args)
        {
            var method = FindMethod(target.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }

            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine($"Exception in {target.GetType().Name}.{message}: {e.InnerException}");
            }
        }

        internal static void SendToObject(GameObject gameObject, string message, object arg)
        {
            foreach (var script in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (gameObject.activeInHierarchy && !script.destroyed)
                {
                    Send(script, message, arg);
                }
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int argumentCount)
        {
            if (messages.TryGetValue((type, name, argumentCount), out var found))
            {
                return found;
            }

            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public |
                                       BindingFlags.NonPublic;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argumentCount);
                if (found != null)
                {
                    break;
                }
            }

            messages[(type, name, argumentCount)] = found;
            return found;
        }

        private static void CallAll(string message)
        {
            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                var b = behaviours[i];
                if (b.started && b.enableSent && !b.destroyed && b is MonoBehaviour)
                {
                    Send(b, message);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"Exception in a coroutine of {coroutine.owner.GetType().Name}: {e}");
                more = false;
            }

            if (!more)
            {
                coroutine.done = true;
                return;
            }

            var current = coroutine.routine.Current;
            coroutine.yieldFrame = FrameCount;
            coroutine.yieldedAtEnd = inEndOfFrame;
            coroutine.atEndOfFrame = current is WaitForEndOfFrame;
            coroutine.resumeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        /// <summary>
        /// Null and WaitForSeconds resume from the next frame on, after Update; WaitForEndOfFrame at
        /// the end of the frame it was yielded in.
        /// </summary>
        private static void ResumeCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.done || coroutine.atEndOfFrame != inEndOfFrame)
                {
                    continue;
                }

                bool ready = inEndOfFrame
                    ? coroutine.yieldFrame < FrameCount || !coroutine.yieldedAtEnd
                    : coroutine.yieldFrame < FrameCount && Time.time >= coroutine.resumeTime;
                if (ready)
                {
                    Step(coroutine);
                }
            }

            coroutines.RemoveAll(c => c.done);
        }

        private static void StopCoroutines(Behaviour owner)
        {
            foreach (var coroutine in coroutines)
            {
                if (coroutine.owner == (object)owner)
                {
                    coroutine.done = true;
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) =>
            invokes.Add((owner, method, Time.time + time));

        private static void RunInvokes()
        {
            var due = invokes.Where(i => Time.time >= i.due).OrderBy(i => i.due).ToList();
            foreach (var entry in due)
            {
                invokes.Remove(entry);
                if (!entry.owner.destroyed)
                {
                    Send(entry.owner, entry.method);
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is GameObject || obj is Component)
            {
                destroyQueue.Add(obj);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void FlushDestroyed()
        {
            if (destroyQueue.Count == 0)
            {
                return;
            }

            foreach (var obj in destroyQueue.ToList())
            {
                if (obj.destroyed)
                {
                    continue;
                }

                if (obj is GameObject gameObject)
                {
                    var all = gameObject.transform.SelfAndDescendants().ToList();
                    gameObject.transform.SetParent(null, false);
                    foreach (var t in all)
                    {
                        t.gameObject.components.ForEach(DestroyComponent);
                        t.gameObject.destroyed = true;
                    }
                }
                else
                {
                    var component = (Component)obj;
                    DestroyComponent(component);
                    component.gameObject.components.Remove(component);
                }
            }

            destroyQueue.Clear();
            Components.RemoveAll(c => c.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        private static void DestroyComponent(Component component)
        {
            if (component is Behaviour b)
            {
                Disable(b);
                StopCoroutines(b);
            }

            // Only OnDisable reaches a destroyed script here. Unity also sends OnDestroy to a
            // script whose object had been active.
            component.destroyed = true;
        }

        /// <summary>
        /// Clones the object's whole hierarchy: serialized fields are copied, and references into the
        /// cloned hierarchy point at the clones. The clone wakes once it is in place.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, (Vector3 position, Quaternion rotation)? pose)
        {
            var sourceRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(sourceRoot, null, map);
            root.name = sourceRoot.name + "(Clone)";

            foreach (var pair in map)
            {
                if (pair.Key is Component source)
                {
                    CopyFields(source, (Component)pair.Value, map);
                }
            }

            root.transform.SetParent(parent, false);
            if (pose.HasValue)
            {
                root.transform.position = pose.Value.position;
                root.transform.rotation = pose.Value.rotation;
            }

            root.SetActive(sourceRoot.activeSelf);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform.GetType()) { tag = source.tag };
            if (parent is null)
            {
                clone.SetActive(false);
            }
            else
            {
                clone.transform.SetParent(parent, false);
                clone.SetActive(source.activeSelf);
            }

            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var copy = Attach(clone, component.GetType());
                if (copy is Behaviour b)
                {
                    b.SetEnabledQuietly(((Behaviour)component).enabled);
                }

                map[component] = copy;
            }

            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, clone.transform, map);
            }

            return clone;
        }

        /// <summary>
        /// Scripts keep their public and [SerializeField] fields; the engine's own components keep
        /// all their state.
        /// </summary>
        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            if (source is Transform from)
            {
                var to = (Transform)target;
                to.localPosition = from.localPosition;
                to.localRotation = from.localRotation;
                to.localScale = from.localScale;
                if (from is RectTransform rectFrom)
                {
                    ((RectTransform)to).sizeDelta = rectFrom.sizeDelta;
                }

                return;
            }

            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public |
                                       BindingFlags.NonPublic;
            bool script = source is MonoBehaviour;
            for (var t = source.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var field in t.GetFields(flags))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) ||
                        field.IsDefined(typeof(NonSerializedAttribute)) ||
                        (script && (!serialized || field.IsInitOnly)))
                    {
                        continue;
                    }

                    field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.TryGetValue(obj, out var clone) ? clone : obj;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Remap(array.GetValue(i), map), i);
                    }

                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(Remap(item, map));
                    }

                    return newList;
                default:
                    // Any other reference-type value, such as an instance of a serializable class
                    // or a dictionary, is shared between the original and the clone. Unity's
                    // Instantiate gives the clone its own copy of a serializable class field, and
                    // it does not copy dictionaries at all.
                    return value;
            }
        }
    }
}

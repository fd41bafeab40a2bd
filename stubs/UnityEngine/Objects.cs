// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, coroutines and the script attributes. Not the engine itself:
// it keeps Unity's life cycle and null semantics so the game's scripts run as they would there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;

        /// <summary>
        /// A destroyed object equals null, as in Unity.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }

            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives the bare name, where Unity's ToString adds the type in brackets, such as "Player
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object =>
            (T)EngineHost.Clone(original, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)EngineHost.Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent)
            where T : Object =>
            (T)EngineHost.Clone(original, parent, (position, rotation));

        /// <summary>
        /// The object goes at the end of the frame; null is ignored.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                EngineHost.QueueDestroy(obj);
            }
        }

        /// <summary>
        /// The object's root outlives the scene when the host starts a new one.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var gameObject = target as GameObject ?? ((Component)target).gameObject;
            // The flag is set on this GameObject even when it has a parent; Unity applies
            // DontDestroyOnLoad only to root objects and warns otherwise.
            gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object =>
            EngineHost.Components.OfType<T>().FirstOrDefault(c => c && ((Component)(object)c).gameObject.activeInHierarchy);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        private bool activeSelfFlag = true;
        internal bool persistent;

        /// <summary>
        /// Any string is accepted here, unlike Unity, where setting a tag not defined in the
        /// project throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, typeof(Transform))
        {
        }

        /// <summary>
        /// Passing typeof(RectTransform) gives the object a RectTransform, as UI objects have.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transformComponent = (Transform)EngineHost.Attach(this, transformType);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public Transform transform => transformComponent;

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy =>
            activeSelfFlag && !destroyed && (transformComponent.parent is null || transformComponent.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            EngineHost.OnHierarchyActivityChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = EngineHost.Attach(this, type);
            if (activeInHierarchy)
            {
                EngineHost.Activate(component);
            }

            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string value) => tag == value;
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        internal override string GetName() => owner.name;
        internal override void SetName(string value) => owner.name = value;

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() =>
            transform.SelfAndDescendants()
                     .Where(t => t.gameObject.activeInHierarchy)
                     .SelectMany(t => t.gameObject.components.OfType<T>())
                     .ToArray();

        public bool CompareTag(string value) => owner.tag == value;
    }

    public class Behaviour : Component
    {
        private bool enabledFlag = true;
        internal bool awoken;
        internal bool enableSent;
        internal bool started;
        internal readonly int order = EngineHost.NextOrder();

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }

                enabledFlag = value;
                EngineHost.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && owner.activeInHierarchy;

        internal void SetEnabledQuietly(bool value) => enabledFlag = value;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        /// <summary>
        /// Calls the named method of this script after time seconds of game time.
        /// </summary>
        public void Invoke(string methodName, float time) => EngineHost.Invoke(this, methodName, time);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Makes the asset and runs its OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => EngineHost.CreateAsset<T>(null);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int yieldFrame;
        internal float resumeTime;
        internal bool atEndOfFrame;
        internal bool yieldedAtEnd;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are dropped here, unlike Unity's RangeAttribute, which keeps them in public
        /// min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        /// <summary>
        /// minLines and maxLines are dropped here; Unity's TextAreaAttribute keeps them in public
        /// fields.
        /// </summary>
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}

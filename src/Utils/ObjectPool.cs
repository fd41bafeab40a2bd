/*
 * Hands out reusable clones of MonoBehaviour prefabs, keeping one stack of idle clones per prefab
 * under a "Pool" object that survives scene loads and is created on first use. Clones are returned
 * by deactivating them: a Poolable component added at creation pushes the clone back onto its
 * prefab's stack when it is disabled. GetInstance pops an idle clone or instantiates a new one,
 * then reactivates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger.Utils
{
    public class ObjectPool : MonoBehaviour
    {
        private static ObjectPool instance;
        private Transform poolTransform;
        public static bool Initialized { get; private set; }
        private readonly Dictionary<UnityEngine.Object, Stack<UnityEngine.Object>> library =
            new Dictionary<UnityEngine.Object, Stack<UnityEngine.Object>>();

        /// <summary>
        /// The first access builds the pool; CreatePool sets Initialized, so later accesses reuse
        /// the stored instance.
        /// </summary>
        private static ObjectPool Ref => Initialized ? instance : instance = CreatePool();
        
        public static T GetInstance<T>(T prefab) where T : MonoBehaviour
        {
            var obj = Ref.GetOrCreate(prefab);
            obj.gameObject.SetActive(true);
            // Only direct children are reactivated, not deeper descendants.
            for (int i = 0; i < obj.transform.childCount; i++)
                obj.transform.GetChild(i).gameObject.SetActive(true);
            return obj;
        }
        
        public static void TurnOffAll()
        {
            // Deactivating each active clone fires its Poolable event, so this returns every such
            // clone to its stack.
            foreach (Transform child in Ref.poolTransform)
                child.gameObject.SetActive(false);
        }

        private static ObjectPool CreatePool()
        {
            var gameObj = new GameObject("Pool");
            var pool = gameObj.AddComponent<ObjectPool>();
            DontDestroyOnLoad(gameObj);
            Initialized = true;
            return pool;
        }

        /// <summary>
        /// Awake runs inside AddComponent in CreatePool, so poolTransform is set before Ref hands
        /// the pool out.
        /// </summary>
        private void Awake()
        {
            poolTransform = transform;
        }

        private T GetOrCreate<T>(T key) where T : MonoBehaviour
        {
            var stack = GetOrCreateStack(key);

            return stack.Count > 0
                ? stack.Pop() as T
                : Create(key);
        }

        private Stack<UnityEngine.Object> GetOrCreateStack(UnityEngine.Object key)
        {
            if (!library.TryGetValue(key, out var stack))
                library.Add(key, stack = new Stack<UnityEngine.Object>());
            return stack;
        }

        private T Create<T>(T key) where T : MonoBehaviour
        {
            var obj = Instantiate(key, poolTransform);

            var gameObj = obj.gameObject;
            // The captured prefab key routes this clone back to the same stack it was created for.
            gameObj.AddComponent<Poolable>().OnDisabled += () => GetOrCreateStack(key).Push(obj);
            return obj;
        }
    }
}

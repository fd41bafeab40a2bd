// Stand-in for the maker's HFramework helpers: HSingleton, MinMaxFloat, IsNotEmpty and
// AbstractConfig. Not the framework itself; only what the game calls.
using System;
using UnityEngine;

namespace HFramework.Utils
{
    /// <summary>
    /// Instance is the scene's one, found when first asked for.
    /// </summary>
    public class HSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance => instance ? instance : instance = FindObjectOfType<T>();
    }
}

namespace HFramework.Utils.MinMaxRange
{
    [Serializable]
    public struct MinMaxFloat
    {
        public float min;
        public float max;

        public MinMaxFloat(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public float GetRandomValue() => UnityEngine.Random.Range(min, max);
    }
}

namespace HFramework.Utils.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNotEmpty(this string value) => !string.IsNullOrEmpty(value);
    }
}

namespace HFramework.Config
{
    public abstract class AbstractConfig : ScriptableObject
    {
    }
}

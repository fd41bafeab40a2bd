// Stand-in for the Unity engine's Time, Input, Screen, Camera and Debug. Not the engine itself:
// the host sets each frame's input and the screen through EngineHost; Debug prints to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta;

        /// <summary>
        /// Game time at the start of this frame.
        /// </summary>
        public static float time { get; internal set; }

        /// <summary>
        /// Inside FixedUpdate this is the physics step, as in Unity.
        /// </summary>
        public static float deltaTime => EngineHost.InFixedStep ? fixedDeltaTime : frameDelta;

        public static float unscaledDeltaTime { get; internal set; }
        internal static float unscaledTime { get; set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public enum TouchPhase
    {
        Began,
        Stationary = 2
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        A = 97,
        C = 99,
        H = 104
    }

    public static class Input
    {
        internal static Touch[] currentTouches = new Touch[0];
        internal static bool mouseButtonUp;
        internal static Vector2 pointer;
        internal static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        public static Touch[] touches => (Touch[])currentTouches.Clone();
        public static int touchCount => currentTouches.Length;
        public static Vector3 mousePosition => pointer;

        public static bool GetMouseButtonUp(int button) => button == 0 && mouseButtonUp;

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static Rect safeArea { get; internal set; } = new Rect(0, 0, 1080, 1920);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// The enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main =>
            EngineHost.Components.OfType<Camera>().FirstOrDefault(c => c && c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        /// <summary>
        /// Orthographic: the viewport's corners lie orthographicSize above and below the camera.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
                               p.y + (position.y - 0.5f) * 2f * orthographicSize, p.z + position.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }
}

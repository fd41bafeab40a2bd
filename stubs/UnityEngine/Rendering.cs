// Stand-in for the Unity engine's renderers, particles, animation and audio. Not the engine itself:
// nothing is drawn and no sound is made; each holds the values the game gives it, particles and
// animations play over time, and AudioSource.PlayOneShot prints the clip's name.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    /// <summary>
    /// Placeholder art: the host gives each sprite a name, a texture and its size in world units.
    /// </summary>
    public class Sprite : Object
    {
        public Texture texture { get; set; }
        public Bounds bounds { get; set; }
    }

    public enum SpriteDrawMode
    {
        Simple,
        Sliced
    }

    public class Renderer : Component
    {
        private Material ownMaterial;

        public Material material
        {
            get => ownMaterial ?? (ownMaterial = new Material());
            set => ownMaterial = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteDrawMode drawMode { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public float startWidth { get; set; }
        public float endWidth { get; set; }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; private set; } = new GradientColorKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            // Only the colour keys are kept and the alpha keys are dropped, whereas Unity's
            // Gradient stores both and reports the alpha keys through alphaKeys.
            this.colorKeys = colorKeys.ToArray();
        }
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private MinMaxGradient startColor = new MinMaxGradient(Color.white, Color.white);
        private bool colorOverLifetimeEnabled;
        private MinMaxGradient lifetimeColor;

        public bool isPlaying => playing;

        /// <summary>
        /// Only sets the flag and makes no particles, whereas Unity's Play starts emitting.
        /// </summary>
        public void Play() => playing = true;

        public void Stop() => playing = false;

        /// <summary>
        /// A handle: setting its values changes this system.
        /// </summary>
        public MainModule main => new MainModule(this);

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system) => this.system = system;

            public bool enabled
            {
                get => system.colorOverLifetimeEnabled;
                set => system.colorOverLifetimeEnabled = value;
            }

            public MinMaxGradient color
            {
                get => system.lifetimeColor;
                set => system.lifetimeColor = value;
            }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
                gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                colorMin = colorMax = Color.white;
                this.gradient = gradient;
            }

            public Color colorMin { get; }
            public Color colorMax { get; }
            public Gradient gradient { get; }

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }

    public enum WrapMode
    {
        Default = 0,
        Loop = 2
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        public float normalizedTime { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>
    /// Plays its clip over the clip's length in game time; a looping clip plays until stopped.
    /// </summary>
    public class Animation : Behaviour
    {
        private readonly AnimationState state = new AnimationState();
        private bool playing;
        private float playStart;

        public AnimationClip clip { get; set; }

        public AnimationState this[string clipName] => clip != null && clip.name == clipName ? state : null;

        public bool isPlaying =>
            playing && (state.wrapMode == WrapMode.Loop || Time.time - playStart < clip.length);

        public void Play()
        {
            state.wrapMode = clip.wrapMode;
            // normalizedTime is set to 0 here and never moves on while playing, whereas Unity
            // advances it as the clip plays.
            state.normalizedTime = 0f;
            playStart = Time.time;
            playing = true;
        }

        public void Stop() => playing = false;
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>
    /// Evaluates straight between its keys, holding the end values outside them.
    /// </summary>
    public class AnimationCurve
    {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys.OrderBy(k => k.time).ToArray();

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }

            if (time <= keys[0].time)
            {
                return keys[0].value;
            }

            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    // A straight-line blend, e.g. keys (0, 0) and (2, 10) give 2.5 at time 0.5;
                    // Unity's curves blend with each key's tangents instead, so values between
                    // keys can differ.
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }

            return keys[keys.Length - 1].value;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("Sound " + clip.name);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

// Stand-in for DOTween (DG.Tweening): tweens and sequences that move their target's value over game
// time, or unscaled time after SetUpdate(true), with the standard easing formulas. Not DOTween
// itself: only the calls the game makes are here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        InQuart,
        OutQuart,
        OutElastic
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool completed;
        internal bool started;
        internal float elapsed;
        internal bool nested;

        /// <summary>
        /// Puts the tween at this time from its start; it takes its start value the first time.
        /// </summary>
        internal abstract void Goto(float time);

        internal void Complete()
        {
            if (completed)
            {
                return;
            }

            Goto(float.MaxValue);
            completed = true;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Action onStart;
        internal Action<float> onUpdate;
        internal Action onFrom;

        internal override void Goto(float time)
        {
            if (!started)
            {
                started = true;
                onStart();
            }

            float progress = duration <= 0f || time >= duration ? 1f : time / duration;
            onUpdate(Easing.Evaluate(ease, progress));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float position, Tween tween)> children = new List<(float, Tween)>();
        private float lastPosition;

        internal Sequence() => ease = Ease.Linear;

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Join(Tween t) => Insert(lastPosition, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            t.nested = true;
            lastPosition = atPosition;
            children.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        /// <summary>
        /// The sequence's own ease is never applied here, so SetEase on a Sequence has no effect in
        /// this stub. In DOTween it eases the whole sequence timeline.
        /// </summary>
        internal override void Goto(float time)
        {
            started = true;
            foreach (var (position, tween) in children.ToList())
            {
                if (tween.completed || time < position)
                {
                    continue;
                }

                if (time - position >= tween.duration)
                {
                    tween.Complete();
                }
                else
                {
                    tween.Goto(time - position);
                }
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineHost.TweenUpdate += Update;
            EngineHost.WorldReset += tweens.Clear;
        }

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration,
                                      Func<T, T, float, T> lerp)
        {
            T start = default;
            var tweener = new Tweener { target = target, duration = duration };
            tweener.onStart = () => start = get();
            tweener.onUpdate = p => set(lerp(start, end, p));
            tweener.onFrom = () =>
            {
                start = end;
                end = get();
                set(start);
                tweener.onStart = () => { };
            };
            return Add(tweener);
        }

        internal static int Kill(object target)
        {
            var found = tweens.Where(t => t.target == target && !t.killed).ToList();
            found.ForEach(t => t.killed = true);
            return found.Count;
        }

        private static void Update()
        {
            foreach (var tween in tweens.ToList())
            {
                if (tween.nested || tween.killed || tween.completed)
                {
                    continue;
                }

                tween.elapsed += tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                if (tween.elapsed >= tween.duration)
                {
                    tween.Complete();
                }
                else
                {
                    tween.Goto(tween.elapsed);
                }
            }

            tweens.RemoveAll(t => t.nested || t.killed || t.completed);
        }
    }

    internal static class Easing
    {
        public static float Evaluate(Ease ease, float t)
        {
            if (t >= 1f)
            {
                return 1f;
            }

            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.OutQuart:
                    return 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
                case Ease.OutElastic:
                    const float period = 0.3f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4f) * (2 * Math.PI) / period) + 1);
                default:
                    return -t * (t - 2f);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>
        /// Runs on unscaled time when true, so the tween goes on while the game is paused.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        /// <summary>
        /// The given end value becomes the start and the target's value the end; the target takes
        /// the start value at once.
        /// </summary>
        public static Tweener From(this Tweener t)
        {
            t.onFrom();
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Stops the tween, completing it first when asked; a null tween is ignored.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
            {
                return;
            }

            if (complete)
            {
                t.Complete();
            }

            t.killed = true;
        }

        /// <summary>
        /// Returns the tween unchanged. In DOTween, Play resumes a paused tween, and this stub has
        /// no pausing.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween => t;

        public static bool IsPlaying(this Tween t) => !t.killed && !t.completed;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerp);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.To(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerp);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration, Lerp);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.To(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.localScale, s => target.localScale = s, endValue, duration, Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To<Vector3>(target, () => target.anchoredPosition, p => target.anchoredPosition = p, endValue,
                       duration, Lerp);

        /// <summary>
        /// Adds byValue to the scale over the duration, alongside other changes to it.
        /// </summary>
        public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration)
        {
            float done = 0f;
            return DOTween.To(target, () => 0f, p =>
            {
                target.localScale += byValue * (p - done);
                done = p;
            }, 1f, duration, Lerp);
        }

        /// <summary>
        /// Moves the target randomly around where it began, less and less, and ends there.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato,
                                              float randomness)
        {
            // The vibrato and randomness arguments are ignored. Each frame instead picks a fresh
            // random x and y offset within a range that shrinks linearly to zero. In DOTween both
            // arguments shape the shake.
            var origin = Vector3.zero;
            var shake = DOTween.To(target, () => 0f, p =>
            {
                float reach = strength * (1f - p);
                var offset = p >= 1f ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-reach, reach), UnityEngine.Random.Range(-reach, reach), 0f);
                target.localPosition = origin + offset;
            }, 1f, duration, Lerp).SetEase(Ease.Linear);
            shake.onStart = () => origin = target.localPosition;
            return shake;
        }

        /// <summary>
        /// Stops every tween of this target without completing it.
        /// </summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);

        private static Color WithAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        private static float Lerp(float a, float b, float t) => a + (b - a) * t;

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// Only here so that the namespace a script names exists.
    /// </summary>
    public struct FloatOptions
    {
    }
}

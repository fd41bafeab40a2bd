/*
 * Shared signal hub used by the game's components. Each UnityEvent subclass gives one payload
 * signature a named type, and GameEvents holds one static readonly instance per signal. Producers
 * call Invoke and consumers AddListener and RemoveListener. Because the instances are static, a
 * listener stays attached until it is removed, which is why components add listeners on enable or
 * start and remove them on disable.
 */
using RopeSwinger.Configs.Templates;
using RopeSwinger.Audio;
using UnityEngine;
using UnityEngine.Events;

namespace RopeSwinger
{
    public class RopeReachedPoint : UnityEvent<Vector2> { }
    public class NewContactPoint : UnityEvent<Vector2> { }
    public class NewScoreReached : UnityEvent<int> { }
    public class LevelThemeChanged : UnityEvent<LevelThemeData> { }

    /// <summary>
    /// Carries a Color, a Vector3 and a Vector2; NearMissTrigger uses this type.
    /// </summary>
    public class ColorEffectTrigger : UnityEvent<Color, Vector3, Vector2> { }
    /// <summary>
    /// The bool sets the tutorial hand's visibility; the string is new text, and null keeps the old
    /// text.
    /// </summary>
    public class TutorialSignal : UnityEvent<bool, string> { }
    /// <summary>
    /// Carries the player's body position at the moment of the obstacle collision.
    /// </summary>
    public class GameOverSignal : UnityEvent<Vector2> { }

    /// <summary>
    /// Carries the player's position after the next level has been launched.
    /// </summary>
    public class NewLevelStartSignal : UnityEvent<Vector2> { }
    public class CounterEffectSignal : UnityEvent<int> { }
    public class LevelModelChangeSignal : UnityEvent<string> { }

    /// <summary>
    /// Bonus amount computed by GameController from the stage difficulty and the streak.
    /// </summary>
    public class LevelFinishedBonus : UnityEvent<int> { }

    public class LevelBonusEffect : UnityEvent<int> { }
    /// <summary>
    /// Carries the streak value from before the finished level was counted.
    /// </summary>
    public class LevelFinishedStreak : UnityEvent<int> { }

    public static class GameEvents
    {
        public static readonly UnityEvent TouchDown = new UnityEvent();
        public static readonly UnityEvent TouchUp = new UnityEvent();

        /// <summary>
        /// GameController handles this as a game over.
        /// </summary>
        public static readonly UnityEvent ObstacleCollision = new UnityEvent();
        public static readonly UnityEvent CoinCollision = new UnityEvent();
        public static readonly UnityEvent SuperCoinCollision = new UnityEvent();
        public static readonly UnityEvent FinishLineCrossed = new UnityEvent();
        public static readonly UnityEvent SummaryWindowClosed = new UnityEvent();

        public static readonly UnityEvent Initialized = new UnityEvent();
        public static readonly UnityEvent RopeReleased = new UnityEvent();
        public static readonly UnityEvent LetterQuestCollected = new UnityEvent();
        public static readonly LevelFinishedBonus LevelFinishedBonus = new LevelFinishedBonus();
        public static readonly LevelFinishedStreak LevelFinishedStreak = new LevelFinishedStreak();
        public static readonly LevelThemeChanged LevelThemeChanged = new LevelThemeChanged();
        /// <summary>
        /// The field name differs from its type name, RopeReachedPoint.
        /// </summary>
        public static readonly RopeReachedPoint RopeGunReachedPoint = new RopeReachedPoint();
        public static readonly NewContactPoint NewContactPoint = new NewContactPoint();
        public static readonly NewScoreReached NewScoreReached = new NewScoreReached();
        public static readonly LevelBonusEffect LevelBonusEffect = new LevelBonusEffect();
        public static readonly UnityEvent GameplayStarted = new UnityEvent();
        public static readonly UnityEvent SkipLevelButton = new UnityEvent();
        public static readonly UnityEvent HighlightEffectSignal = new UnityEvent();
        /// <summary>
        /// Raised after the player respawns in GameController.OnGameContinue.
        /// </summary>
        public static readonly UnityEvent ContinueForAd = new UnityEvent();
        public static readonly CounterEffectSignal CounterEffectSignal = new CounterEffectSignal();
        public static readonly ColorEffectTrigger NearMissTrigger = new ColorEffectTrigger();
        public static readonly TutorialSignal TutorialSignal = new TutorialSignal();
        public static readonly GameOverSignal GameOverSignal = new GameOverSignal();
        public static readonly NewLevelStartSignal NewLevelStartSignal = new NewLevelStartSignal();
        /// <summary>
        /// The field name differs from its type name, LevelModelChangeSignal.
        /// </summary>
        public static readonly LevelModelChangeSignal LevelModelChanged = new LevelModelChangeSignal();
        public static readonly UnityEvent TutorialScreenCloseSignal = new UnityEvent();
    }
}

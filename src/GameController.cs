/*
 * Runs the level loop of a rope-swinging game. Each frame it reads touch input and moves the
 * static GameState through MenuIdle, Gameplay, GameOver, FinishAnimation, LevelSummary and Pause,
 * and it reacts to GameEvents raised by other components. Start resets the time scale, sets up the
 * player, skin and UI, launches the level one past the saved level number, and only then
 * subscribes the handlers; OnDisable removes them. A run ends on an obstacle collision or at the
 * finish line. Game over resets the saved streak and reports a loss after a delay. Finishing pays
 * a bonus, shows a summary and moves the save on; closing the summary launches the next level.
 */
using H.Games.Template.Tutorial;
using HFramework;
using HFramework.API;
using RopeSwinger.Audio;
using RopeSwinger.Scripts.Entities;
using RopeSwinger.Scripts.Misc;
using RopeSwinger.Stage;
using RopeSwinger.UI;
using RopeSwinger.Utils;
using System;
using UnityEngine;
using Action = RopeSwinger.Utils.Action;
using Random = UnityEngine.Random;

namespace RopeSwinger
{
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Static so other scripts can read the current state without a reference; only this class
        /// assigns it.
        /// </summary>
        public static GameState GameState { get; private set; }

        [SerializeField] private PlayerBehaviour player;
        [SerializeField] private StageCreator stage;
        [SerializeField] private CameraController gameplayCamera;
        [SerializeField] private UiContext uiContext;
        [SerializeField] private SkinConfig skinConfig;
        [SerializeField] private TutorialBehaviour tutorialBehaviour;

        /// <summary>
        /// Seconds between the obstacle collision and the delayed GameOver call that reports the
        /// loss.
        /// </summary>
        [SerializeField] private float gameOverIdleTime;
        /// <summary>
        /// Seconds the player's finish animation runs, and also the delay before FinishLevel shows
        /// the summary window.
        /// </summary>
        [SerializeField] private float finishAnimTime;

        /// <summary>
        /// Prefab instantiated once for each saved death position when the scene starts.
        /// </summary>
        [SerializeField] private PlayerDeathStain playerDeathStain;
        [SerializeField] private PlayerDeathStrains playerDeathStrainsEntity;
        /// <summary>
        /// The skip-level button is shown at launch when the saved death count for the current
        /// level is at least this value.
        /// </summary>
        [SerializeField] private int minDeathsToDisplaySkipButton;

        [SerializeField] private float baseLevelBonusMultiplier;
        /// <summary>
        /// Together with baseLevelBonusMultiplier this sets the finish bonus. For example,
        /// difficulty sum 10, base 5, streak 2 and streak multiplier 0.1 give (int)(10 * 5 * 1.2) =
        /// 60.
        /// </summary>
        [SerializeField] private float levelStreakMultiplier;

        /// <summary>
        /// Consecutive finished levels, loaded from the save in Initialize. OnGameOver saves zero
        /// but leaves this field unchanged, so OnGameContinue can write the old streak back.
        /// </summary>
        private int levelStreak;
        /// <summary>
        /// Keeps GameOver from reporting the loss more than once until OnGameContinue clears it.
        /// </summary>
        private bool gameOverSignalFired;
        /// <summary>
        /// Time.time when gameplay started; the summary shows the whole seconds elapsed since then.
        /// </summary>
        private float startTimestamp;
        /// <summary>
        /// State held while paused, so that unpausing can put it back.
        /// </summary>
        private GameState previousState;

        // ############################################################################
        // ############################ HAPI STUFF ####################################

        public static void IncreaseSoftCurrency(int amount = 1)
        {
            Action.Try(() =>
                        {
                            HApi.Economy.AddSoftCurrency(amount);
                        });
        }

        // ###########################################################################

        public void ToggleNextLevel()
        {
            // Raises the same event as crossing the finish line, so OnFinishLineCrossed runs the
            // normal finish sequence.
            GameEvents.FinishLineCrossed.Invoke();
        }

        private void OnTouchDown()
        {
            // Presses are dropped during the finish animation and the pause. OnTouchUp does not
            // check Pause, so a release during a pause still reaches TouchUp listeners.
            if (GameState == GameState.FinishAnimation || GameState == GameState.Pause)
            {
                return;
            }

            if (GameState == GameState.MenuIdle)
            {
                // The first press in the menu starts gameplay and then falls through, so the same
                // press is also forwarded as the first TouchDown.
                StartGame();
            }

            GameEvents.TouchDown.Invoke();
        }

        private void OnTouchUp()
        {
            if (GameState == GameState.FinishAnimation)
            {
                return;
            }

            GameEvents.TouchUp.Invoke();
        }

        public void LoadLevel(int levelNumber)
        {
            playerDeathStrainsEntity.RemoveAllStrainsFromMap();
            // The saved number is one below the requested level, because LaunchNextLevel launches
            // the saved number plus one. LoadLevel(4) saves 3 and launches 4.
            ResetSaveState(levelNumber - 1);
            LaunchNextLevel();
        }

        private void Start()
        {
            // Restores normal speed, since pausing sets timeScale to 0. The fixed step then
            // becomes 0.02 * 1 = 0.02 seconds.
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;

            // Initialize launches the first level before SubscribeEvents, so no handler of this
            // class is attached during that first launch.
            Initialize();
            SubscribeEvents();
            PlaceOldPlayerDeathStrains();
        }

        private void PlaceOldPlayerDeathStrains()
        {
            // Death positions saved from earlier attempts at this level; each gets a stain
            // parented under the strains entity.
            var deathStrainsPos = SaveController.GetPlayerDeathStrains();
            deathStrainsPos.ForEach(strainPos =>
            {
                Instantiate(playerDeathStain, strainPos, Quaternion.identity,
                    playerDeathStrainsEntity.transform);
            });
        }

        private void Update()
        {
            if (InputController.IsTouchDown)
            {
                OnTouchDown();
            }
            else if (InputController.IsTouchUp)
            {
                OnTouchUp();
            }

            // Runs in every state, turning the player's body x position into the level progress
            // fill.
            uiContext.SetLevelProgressFill(stage.GetProgress(player.GetBodyPosition().x));
        }

        private void StartGame()
        {
            GameState = GameState.Gameplay;
            player.StartGameplay();

            Action.Try(() =>
                        {
                            HApi.Gameplay.StartGame();
                        });

            startTimestamp = Time.time;
            // Hiding the skip button here means it is only offered before the first press of a
            // run.
            uiContext.SetSkipLevelButtonActive(false);
            tutorialBehaviour.SetHandActive(false);
            GameEvents.GameplayStarted.Invoke();
        }

        private void OnGameOver()
        {
            GameState = GameState.GameOver;
            player.GameOver();
            SaveController.SetLevelStreak(0); // saves levelStreak = 0
            GameEvents.GameOverSignal.Invoke(player.GetBodyPosition());
            // The loss is reported after gameOverIdleTime seconds rather than at the moment of the
            // collision.
            Invoke(nameof(GameOver), gameOverIdleTime);
        }

        private void GameOver()
        {
            // Several collisions inside the idle delay each schedule GameOver, but only the first
            // call reports the loss.
            if (!gameOverSignalFired)
            {
                gameOverSignalFired = true;
                Action.Try(() =>
                            {
                                HApi.Gameplay.LoseGame(null);
                            });
            }
        }

        private void OnDisable()
        {
            UnsubscribeEvents();
        }

        private void OnNewScoreReached(int score)
        {
            Action.Try(() =>
                        {
                            HApi.Gameplay.SetCurrentScore(score);
                        });
        }

        // #############################################################################
        // ############################ INITIALIZATION #################################

        private void Initialize()
        {
            // The active skin ID arrives from HApi as a string. It is parsed to an int and used as
            // an index into skinConfig.Skins, so it must be within that list.
            var currentSkin = HApi.Economy.GetActiveCustomizationItemID("Skins");
            var skinID = StringParser.StringToInt(currentSkin);

            player.Initialize();
            player.ChangeSkin(skinConfig.Skins[skinID]);
            uiContext.Initialize();

            levelStreak = SaveController.GetLevelStreak();

            LaunchNextLevel();
        }

        /// <summary>
        /// A negative level, the default, means the saved level number plus one. No call shown here
        /// passes a level.
        /// </summary>
        private void LaunchNextLevel(int level = -1)
        {
            GameState = GameState.MenuIdle;
            int currentLevel = level < 0 ? SaveController.GetLevelNumber() + 1 : level;

            Action.Try(() =>
                        {
                            HApi.Gameplay.SetCurrentLevel(currentLevel);
                        });

            // On level 6 the tutorial window appears at most three times in total, because the
            // count is saved. A saved count of 2 shows it and stores 3; the next launch skips it.
            if (currentLevel == 6)
            {
                var tutorialWindowOpenCount = SaveController.GetTutorialWindowDisplayCount();

                if (tutorialWindowOpenCount < 3)
                {
                    uiContext.DisplayTutorialWindow();
                    SaveController.SetTutorialWindowDisplayCount(tutorialWindowOpenCount + 1);
                }
            }

            player.PrepareForNextLevel();
            player.ResetCollectedCoins();

            uiContext.HideWindow(instantly: true);
            uiContext.SetLevelText(currentLevel);
            uiContext.SetLevelProgressFill(0);
            uiContext.SetLevelProgressGroupAlpha(1, 0);

            if (SaveController.GetPlayerDeathsAtCurrentLevel() >= minDeathsToDisplaySkipButton)
            {
                uiContext.SetSkipLevelButtonActive(true);
            }
            else
            {
                uiContext.SetSkipLevelButtonActive(false, false);
            }

            // The stage is built for the level before its initial position is read.
            stage.Initialize(currentLevel);

            var initialPos = stage.GetInitialPosition();
            SetupPlayerIdleSwing(initialPos);

            // Snaps the camera to the newly placed player.
            gameplayCamera.UpdatePosition(player.GetBodyPosition());

            GameEvents.Initialized.Invoke();
        }

        private void SetupPlayerIdleSwing(Vector2 pos)
        {
            player.SetPosition(pos);
            player.SetupIdleSwing();
        }

        private void SubscribeEvents()
        {
            GameEvents.ObstacleCollision.AddListener(OnGameOver);
            GameEvents.NewScoreReached.AddListener(OnNewScoreReached);
            GameEvents.FinishLineCrossed.AddListener(OnFinishLineCrossed);
            GameEvents.LetterQuestCollected.AddListener(OnLetterQuestCollected);
            GameEvents.SkipLevelButton.AddListener(OnSkipLevelButton);
            GameEvents.TutorialSignal.AddListener(OnTutorialSignal);
            GameEvents.SummaryWindowClosed.AddListener(OnSummaryWindowClose);

            // HApi notifications use C# events. UnsubscribeEvents removes them, along with the
            // GameEvents listeners, in reverse order.
            HApi.Gameplay.OnGamePause += OnGamePause;
            HApi.Gameplay.OnGameContinue += OnGameContinue;
            HApi.Economy.OnCustomizationItemActivated += OnCustomSkinActivated;
        }

        private void UnsubscribeEvents()
        {
            HApi.Economy.OnCustomizationItemActivated -= OnCustomSkinActivated;
            HApi.Gameplay.OnGameContinue -= OnGameContinue;
            HApi.Gameplay.OnGamePause -= OnGamePause;

            GameEvents.SummaryWindowClosed.RemoveListener(OnSummaryWindowClose);
            GameEvents.TutorialSignal.RemoveListener(OnTutorialSignal);
            GameEvents.SkipLevelButton.RemoveListener(OnSkipLevelButton);
            GameEvents.LetterQuestCollected.RemoveListener(OnLetterQuestCollected);
            GameEvents.FinishLineCrossed.RemoveListener(OnFinishLineCrossed);
            GameEvents.NewScoreReached.RemoveListener(OnNewScoreReached);
            GameEvents.ObstacleCollision.RemoveListener(OnGameOver);
        }

        private void OnTutorialSignal(bool active, string message)
        {
            tutorialBehaviour.SetHandActive(active);
            // A null message changes only the hand's visibility and keeps the current text.
            if (message != null)
            {
                tutorialBehaviour.SetText(message);
            }
        }

        private void OnGamePause(bool active)
        {
            // A repeated pause request is ignored so that previousState is not overwritten with
            // Pause. Any unpause restores whatever previousState holds and sets timeScale back to
            // 1.
            if (active && GameState != GameState.Pause)
            {
                previousState = GameState;
                GameState = GameState.Pause;
                Time.timeScale = 0;
            }
            else if (!active)
            {
                GameState = previousState;
                Time.timeScale = 1;
            }
        }

        private void OnCustomSkinActivated(CustomizationID id)
        {
            // Same string-to-index lookup into skinConfig.Skins as in Initialize.
            var skinID = StringParser.StringToInt(id.itemID);
            player.ChangeSkin(skinConfig.Skins[skinID]);
        }

        /// <summary>
        /// Resumes after game over without reloading the level. The player respawns at the respawn
        /// point closest to where it died, and the state returns to MenuIdle so the next press runs
        /// StartGame again.
        /// </summary>
        private void OnGameContinue()
        {
            player.PrepareForNextLevel();
            gameOverSignalFired = false;

            GameState = GameState.MenuIdle;

            Vector2 initialPos = stage.GetClosestRespawnPoint(player.GetBodyPosition());
            SetupPlayerIdleSwing(initialPos);
            // Writes back the streak that OnGameOver saved as zero.
            SaveController.SetLevelStreak(levelStreak);

            GameEvents.ContinueForAd.Invoke();
            uiContext.SetLevelProgressGroupAlpha(1, 0);
            gameplayCamera.UpdatePosition(initialPos);
        }

        private void OnSkipLevelButton()
        {
            // With a saved level of 4 (so level 5 is being played), nextLevel is 5. ResetSaveState
            // saves 5, and LaunchNextLevel then opens level 6.
            var nextLevel = SaveController.GetLevelNumber() + 1;
            playerDeathStrainsEntity.RemoveAllStrainsFromMap();
            ResetSaveState(nextLevel);
            LaunchNextLevel();
        }

        private void OnFinishLineCrossed()
        {
            // FinishAnimation blocks both touch handlers until FinishLevel changes the state.
            GameState = GameState.FinishAnimation;

            player.FinishLevel(stage.GetFinishVortexPoint(), finishAnimTime);

            AudioController.Instance.PlaySfx(AudioClipEvent.LevelFinish);
            // Computed before FinishLevel increments levelStreak, so a first finish uses streak 0
            // and a multiplier of 1.
            GameEvents.LevelFinishedBonus.Invoke((int)(stage.GetDifficultySum() * baseLevelBonusMultiplier *
                                                         (1 + levelStreak * levelStreakMultiplier)));
            GameEvents.LevelFinishedStreak.Invoke(levelStreak);

            // The summary appears once the finish animation time has passed.
            Invoke(nameof(FinishLevel), finishAnimTime);
        }

        private void FinishLevel()
        {
            GameState = GameState.LevelSummary;
            // The player object stays inactive through the summary.
            player.gameObject.SetActive(false);

            HApi.Gameplay.EndLevel();

            levelStreak++;
            SaveController.SetLevelStreak(levelStreak);

            // The saved number is the level being played minus one, so this equals the current
            // level. Saving it makes the launch after the summary open the level after this one.
            int nextLevel = SaveController.GetLevelNumber() + 1;
            // The death count is read before ResetSaveState below clears it, so it still holds this
            // level's deaths.
            uiContext.DisplayWindow(player.GetCollectedCoins(), 
                                    stage.GetTotalCoins(), 
                                    SaveController.GetPlayerDeathsAtCurrentLevel(),                 
                                    (int)(Time.time - startTimestamp));

            playerDeathStrainsEntity.RemoveAllStrainsFromMap();
            ResetSaveState(nextLevel);
        }

        /// <summary>
        /// Stores level as the saved level number and clears the level model, the letter quest
        /// flag, the death stain positions and the death count for the new level.
        /// </summary>
        private void ResetSaveState(int level)
        {
            SaveController.SetLevelNumber(level);
            SaveController.SetLevelModel(null);
            SaveController.SetLetterQuestCollected(false);
            SaveController.ClearPlayerDeathStrains();
            SaveController.ResetPlayerDeathsAtCurrentLevel();
        }

        private void OnSummaryWindowClose()
        {
            uiContext.HideWindow();
            // Pooled objects are turned off before the next level is built.
            ObjectPool.TurnOffAll();
            LaunchNextLevel();
            // Sent after the launch, so it carries the player's start position in the new level.
            GameEvents.NewLevelStartSignal.Invoke(player.GetBodyPosition());
        }

        private void OnLetterQuestCollected()
        {
            SaveController.SetLetterQuestCollected(true);

            AudioController.Instance.PlaySfx(AudioClipEvent.LetterQuestCollected);
        }
    }
}

/*
 * Builds a level as a horizontal chain of pooled preset instances: an initial preset, the level's
 * presets, then a final preset, each aligned so that its entrance row meets the previous exit row.
 * Initialize rebuilds everything. It clears the old state, then restores the saved preset list,
 * takes a handcrafted level or generates one from a difficulty recipe, and finally broadcasts the
 * theme. Placement fills the respawn points, coin total and progress range that the getters
 * expose. It also saves the level, so a restart rebuilds the same layout.
 */
using System.Collections.Generic;
using System.Linq;
using HFramework.API;
using HFramework.Utils.Extensions;
using RopeSwinger.Configs.Templates;
using RopeSwinger.Models;
using RopeSwinger.Scripts.Misc;
using RopeSwinger.Utils;
using UnityEngine;

namespace RopeSwinger.Stage
{
    public class StageCreator : MonoBehaviour
    {
        [SerializeField] private string initialPresetName;
        [SerializeField] private string finalPresetName;
        [SerializeField] private LevelRepository levelRepository;
        [SerializeField] private PresetRepository presetRepository;
        [SerializeField] private int initialHorizontalOffset;
        [SerializeField] private FinishLine finishLine;
        [SerializeField] private FinishVortex finishVortex;
        [SerializeField] private SpriteRenderer wallPrefab;
        [SerializeField] private float finishVortexOffset;
        [SerializeField] private List<LevelThemeData> levelThemes;
        [SerializeField] private CustomLetterQuest letterQuestConfig;
        [SerializeField] private RandomLevelSetup randomLevelSetup;
        [SerializeField] private int themeChangeFrequency;

        private PresetView initialPreset;
        private PresetView finalPreset;
        private Vector2 wallSize;
        private List<PresetView> currentPresets;
        private GameObject letter;
        /// <summary>
        /// Tallest preset height in rows, set in Start and used to size the finish line.
        /// </summary>
        private int highestPresetHeight;

        /// <summary>
        /// World x of the initial preset's exit and of the last level preset's exit, which
        /// GetProgress maps to 0 and 1.
        /// </summary>
        private float startingPoint;
        private float endPoint;
        private int totalCoins;
        private int totalDifficultySum;

        private LevelThemeType currentLevelTheme;

        /// <summary>
        /// Grid cell where the last placed preset exits. Rows grow downward and are negated when
        /// turned into world positions, and each PlacePreset reads this cell and then advances it.
        /// </summary>
        private Vector2Int previousPresetExitPosition = Vector2Int.zero;
        /// <summary>
        /// One entrance point per placed preset, in placement order from left to right;
        /// PlaceNewLevel drops the initial preset's point.
        /// </summary>
        private List<Vector2> respawnPoints;

        public void Initialize(int currentLevelNumber)
        {
            // Order matters: Reset zeroes the exit cursor before SetupVariables shifts it by
            // initialHorizontalOffset, and the initial and final presets must be found before any
            // placement.
            Reset();
            SetupVariables();
            SetupExtremePresets();

            LevelModel latestLevelModel = SaveController.GetLevelModel();
            // Saved preset names mean this level was already built, so its layout is rebuilt
            // instead of a new one being made.
            if (latestLevelModel != null && latestLevelModel.PresetNames.IsNotEmpty())
            {
                RestoreLevel(latestLevelModel);
            }
            else
            {
                LevelView currentLevel = GetLevelModel(currentLevelNumber);
                PlaceNewLevel(currentLevel);
            }

            ChangeTheme(currentLevelNumber);
        }

        public Vector2 GetInitialPosition()
        {
            // Half the initial preset's width and the middle of its entrance opening, in tiles; y
            // is negated because rows count downward, and the result is scaled to world units by
            // wallSize.
            var initialX = initialPreset.Size.x / 2f;
            var initialY = initialPreset.EntrancePosition.y + initialPreset.EntranceHeight / 2f;
            return new Vector2(initialX, -initialY) * wallSize;
        }

        public float GetProgress(float position)
        {
            // Example: start 10, end 110 and position 60 give 0.5. The result is not clamped, so a
            // position behind the start is negative and one past the end exceeds 1.
            float value = position - startingPoint;
            float max = endPoint - startingPoint;
            return value / max;
        }

        public Vector2 GetClosestRespawnPoint(Vector2 bodyPosition)
        {
            // Takes the last respawn point left of the body; LastOrDefault yields Vector2.zero
            // when there is none, and then the first point is used.
            var respawnPoint = respawnPoints.LastOrDefault(point => point.x < bodyPosition.x);
            if (respawnPoint == Vector2.zero) respawnPoint = respawnPoints.First();
            return respawnPoint;
        }

        public Vector2 GetFinishVortexPoint()
        {
            return finishVortex.GetPos();
        }

        public int GetTotalCoins()
        {
            return totalCoins;
        }

        public int GetDifficultySum()
        {
            return totalDifficultySum;
        }

        private void Start()
        {
            // Set in Start, so an Initialize that runs before Start sizes the finish line with a
            // height of 0.
            highestPresetHeight = presetRepository.PresetViews.Max(preset => preset.Size.y);
        }

        private void ChangeTheme(int levelNumber)
        {
            // Example: frequency 5 with three theme names. Level 12 gives 12 / 5 = 2, theme index
            // 2, and level 17 gives 3 % 3 = 0, wrapping to the first theme.
            int numberOfThemes = levelNumber / themeChangeFrequency;
            var themes = System.Enum.GetNames(typeof(LevelThemeType));
            currentLevelTheme = (LevelThemeType) (numberOfThemes % themes.Length);

            // Find returns the first asset with that theme type, or null if levelThemes has none.
            var currentTheme = levelThemes.Find(data => data.ThemeType == currentLevelTheme);
            GameEvents.LevelThemeChanged.Invoke(currentTheme);
        }

        private LevelView GetLevelModel(int currentLevelNumber)
        {
            // A handcrafted level with that number wins, and a level is generated only when none
            // exists.
            LevelView levelView = levelRepository.LevelViews.FirstOrDefault(level => level.LevelNumber == currentLevelNumber);
            if (levelView == null) levelView = GenerateNewLevel(currentLevelNumber);
            return levelView;
        }

        private LevelView GenerateNewLevel(int currentLevelNumber)
        {
            // The difficulty comes from the saved last-level difficulty, not from the level
            // number.
            DifficultyLevel difficultyLevel = (DifficultyLevel) SaveController.GetLastLevelDifficulty();
            RandomLevelsPresetData levelSetup = randomLevelSetup.GetProperPresetSetup(difficultyLevel);
            
            LevelView level = ScriptableObject.CreateInstance<LevelView>();
            level.Presets = new List<PresetView>();
            level.LevelNumber = currentLevelNumber;
            level.DifficultyLevel = (int) difficultyLevel;
            
            // Walks every difficulty below Undefined. Example: the recipe [Easy, Easy, Hard] adds
            // two random Easy presets and one random Hard preset, and Shuffle then mixes their
            // order.
            for (DifficultyLevel difficulty = DifficultyLevel.SuperEasy; difficulty < DifficultyLevel.Undefined; difficulty++)
            {
                // how many of presets with certain d level are we placing
                int presetCount = levelSetup.PresetsDifficulty.Count(d => d == difficulty);
                PresetGroup presetGroup = presetRepository.GetGroup(difficulty);
                for (int i = 0; i < presetCount; i++)
                {
                    level.Presets.Add(presetGroup.GetRandom());
                }
            }
            level.Presets.Shuffle();

            string presetNames = string.Empty;
            // Each name is followed by ';', so "A;B;" ends with a separator that RestoreLevel's
            // split turns into an empty entry.
            level.Presets.ForEach(preset => presetNames += preset.name + ";");
            LevelModel model = new LevelModel()
            {
                LevelNumber = currentLevelNumber,
                PresetNames = presetNames,
                DifficultyLevel = (int) difficultyLevel
            };
            // Saved before placement, so a restart restores this exact random layout instead of
            // rolling a new one.
            SaveController.SetLevelModel(model);
            return level;
        }

        private void SetupExtremePresets()
        {
            initialPreset = presetRepository.PresetViews.First(preset => preset.name == initialPresetName);
            finalPreset = presetRepository.PresetViews.First(preset => preset.name == finalPresetName);
        }

        private void SetupVariables()
        {
            wallSize = wallPrefab.size;
            // Runs after Reset zeroed the cursor, so the first preset starts at column
            // initialHorizontalOffset + 1.
            previousPresetExitPosition.x += initialHorizontalOffset;
        }

        private void PlaceNewLevel(LevelView levelView)
        {
            if (currentPresets == null) currentPresets = new List<PresetView>();
            currentPresets.Clear();
            // totalCoins includes the coins of the initial and final presets, while the difficulty
            // sum below covers only the level presets.
            totalCoins = 0;
            
            PlacePreset(initialPreset);
            // Progress runs from the initial preset's exit to the last level preset's exit,
            // measured before the final preset is added.
            startingPoint = previousPresetExitPosition.x * wallSize.x;
            levelView.Presets.ForEach(PlacePreset);
            endPoint = previousPresetExitPosition.x * wallSize.x;

            // The finish sits at the last level exit column, with y at the middle of the final
            // preset's exit opening.
            Vector2 position = new Vector2(previousPresetExitPosition.x, -previousPresetExitPosition.y - finalPreset.ExitHeight / 2f) * wallSize;
            finishLine.SetPos(position);
            // One unit wide and as tall as the tallest preset, so the finish line covers any exit
            // height.
            finishLine.SetSize(new Vector2(1, highestPresetHeight * wallSize.y));
            position.x += finishVortexOffset;
            finishVortex.SetPos(position);
            
            // GenerateNewLevel and RestoreLevel read this difficulty back from the save.
            SaveController.SetLastLevelDifficulty(levelView.DifficultyLevel);

            PlacePreset(finalPreset);
            // Runs after the final preset is placed, so the initial and final presets are also
            // candidates for the letter.
            PlaceLetterQuest(levelView);
            
            string presets = string.Empty;
            totalDifficultySum = 0;
            levelView.Presets.ForEach(preset =>
            {
                presets += preset.name + ";";
                totalDifficultySum += preset.Difficulty;
            });
            GameEvents.LevelModelChanged.Invoke(presets);
            
            // Drops the initial preset's point, so the first respawn is the entrance of the first
            // level preset.
            respawnPoints.RemoveAt(0);
        }

        private void PlaceLetterQuest(LevelView levelView)
        {
            // A letter is placed only on levels the config selects and only while it has not yet
            // been collected.
            var shouldPlace = letterQuestConfig.ShouldAskForLetter(levelView.LevelNumber);
            var letterCollected = SaveController.GetLetterQuestCollected();
            if (!shouldPlace || letterCollected) return;

            // Without a preset that has coins there is no coin for the letter to take.
            if (currentPresets.All(preset => preset.Coins == 0)) return;

            bool hasCoins = false;
            PresetView presetToPlace = null;
            // Picks random presets until one has coins.
            while (!hasCoins)
            {
                presetToPlace = currentPresets.GetRandom();
                hasCoins = presetToPlace.Coins > 0;
            }

            if (presetToPlace == null) return;
            TryToPlaceLetter(presetToPlace);
        }

        private void PlacePreset(PresetView preset)
        {
            // The pooled instance goes into currentPresets, while coins are counted from the
            // source preset.
            PresetView newPreset = ObjectPool.GetInstance(preset);
            currentPresets.Add(newPreset);
            totalCoins += preset.Coins;

            // Example: previous exit (10, 4), entrance y 2 and exit (7, 5). The preset starts at
            // column 11 with top row 2, at world (11, -2) times wallSize, and the next exit
            // becomes (18, 7).
            var horizontalOffset = previousPresetExitPosition.x + 1;
            // The top row is chosen so that the top row plus the entrance row equals the previous
            // exit row.
            var verticalOffset = previousPresetExitPosition.y - preset.EntrancePosition.y;
            var offset = new Vector2(horizontalOffset, -verticalOffset);

            var position = offset * wallSize;
            newPreset.transform.position = position;

            // Respawn point at the preset's left edge, mid-entrance.
            var respawnPoint = new Vector2(horizontalOffset, -previousPresetExitPosition.y - preset.EntranceHeight / 2f) * wallSize;
            respawnPoints.Add(respawnPoint);

            // The exit is advanced past this preset's exit column, plus one for the next preset's
            // first column.
            previousPresetExitPosition.x += preset.ExitPosition.x + 1;
            previousPresetExitPosition.y = verticalOffset + preset.ExitPosition.y;
        }

        private void TryToPlaceLetter(PresetView preset)
        {
            List<Transform> coins = new List<Transform>();
            // Only direct children tagged Coin are collected, so coins nested deeper are not
            // found.
            for (int i = 0; i < preset.transform.childCount; i++)
            {
                if (!preset.transform.GetChild(i).CompareTag("Coin")) continue;
                coins.Add(preset.transform.GetChild(i));
            }

            // The letter object comes from HApi.Gameplay and is kept in letter so that Reset can
            // destroy it on the next rebuild.
            HApi.Gameplay.TryGetLetter(out letter);
            if (letter != null)
            {
                // The letter takes a random coin's position and that coin is hidden, so the letter
                // stands in its place.
                Transform coinToDispose = coins.GetRandom();
                letter.transform.position = coinToDispose.position;
                coinToDispose.gameObject.SetActive(false);
            }
        }
        private void RestoreLevel(LevelModel level)
        {
            // Names not found among PresetViews are dropped by the null filter, including the
            // empty entry after the trailing ';'.
            string[] presetNames = level.PresetNames.Split(';');
            List<PresetView> presets = presetNames.Select(presetName => presetRepository.PresetViews.Find(view => view.name == presetName))
                                                .Where(presetView => presetView != null)
                                                .ToList();
            LevelView levelView = ScriptableObject.CreateInstance<LevelView>();
            levelView.LevelNumber = level.LevelNumber;
            levelView.Presets = presets;
            // The difficulty comes from the save, not from the model's own DifficultyLevel.
            levelView.DifficultyLevel = SaveController.GetLastLevelDifficulty();
            PlaceNewLevel(levelView);
        }

        private void Reset()
        {
            // Clears what the last build left through ObjectPool.TurnOffAll, then removes the
            // letter, zeroes the exit cursor and empties the respawn list.
            ObjectPool.TurnOffAll();
            Destroy(letter);
            previousPresetExitPosition = Vector2Int.zero;
            if (respawnPoints == null) respawnPoints = new List<Vector2>();
            else respawnPoints.Clear();
        }
    }
}

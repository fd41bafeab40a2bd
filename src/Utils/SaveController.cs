/*
 * Static accessors over a single custom save object kept by the HApi gameplay layer. Each setter
 * reads the whole save, changes one field and writes the whole object back through Save. Each
 * getter reads one field from a fresh GetSave call. No state is held in this class itself, so the
 * save is reread on every call.
 */
using System.Collections.Generic;
using HFramework.API;
using RopeSwinger.Models;
using RopeSwinger.Scripts.Misc;
using UnityEngine;

namespace RopeSwinger.Utils
{
    public static class SaveController
    {
        /// <summary>
        /// Writing any one field still writes back the whole save, so fields set by other setters
        /// are kept as read.
        /// </summary>
        public static void SetLevelNumber(int level)
        {
            GameSave save = GetSave();
            save.CurrentLevel = level;
            Save(save);
        }

        public static int GetLevelNumber()
        {
            return GetSave().CurrentLevel;
        }

        public static LevelModel GetLevelModel()
        {
            return GetSave().LastLevelModel;
        }

        public static void SetLevelModel(LevelModel model)
        {
            GameSave save = GetSave();
            save.LastLevelModel = model;
            Save(save);
        }

        public static int GetTutorialWindowDisplayCount()
        {
            return GetSave().TutorialWindowDisplayCount;
        }

        public static void SetTutorialWindowDisplayCount(int count)
        {
            GameSave save = GetSave();
            save.TutorialWindowDisplayCount = count;
            Save(save);
        }

        public static int GetLastPlayerScore()
        {
            return GetSave().LastScore;
        }

        public static void SetLastPlayerScore(int score)
        {
            GameSave save = GetSave();
            save.LastScore = score;
            Save(save);
        }

        public static int GetLevelStreak()
        {
            return GetSave().LevelStreak;
        }

        public static void SetLevelStreak(int levelStreak)
        {
            GameSave save = GetSave();
            save.LevelStreak = levelStreak;
            Save(save);
        }
        
        public static void SetLetterQuestCollected(bool collected)
        {
            GameSave save = GetSave();
            save.LetterCollected = collected;
            Save(save);
        }

        public static bool GetLetterQuestCollected()
        {
            return GetSave().LetterCollected;
        }

        /// <summary>
        /// The list is created on first use, so the first death position starts a list of one entry
        /// before saving.
        /// </summary>
        public static void AddPlayerDeathStrain(Vector2 position)
        {
            GameSave save = GetSave();
            if (save.DeathStrainPositions == null)
            {
                save.DeathStrainPositions = new List<Vector2>();
            }
            save.DeathStrainPositions.Add(position);
            Save(save);
        }

        public static void ClearPlayerDeathStrains()
        {
            GameSave save = GetSave();
            save.DeathStrainPositions.Clear();
            Save(save);
        }

        public static int GetPlayerDeathsAtCurrentLevel()
        {
            return GetSave().CurrentLevelDeaths;
        }

        /// <summary>
        /// Read, increment and write back, so a stored count of 3 is saved as 4.
        /// </summary>
        public static void IncreasePlayerDeathsAtCurrentLevel()
        {
            GameSave save = GetSave();
            save.CurrentLevelDeaths++;
            Save(save);
        }

        /// <summary>
        /// Sets the count back to 0 and saves it, for example when a level starts again.
        /// </summary>
        public static void ResetPlayerDeathsAtCurrentLevel()
        {
            GameSave save = GetSave();
            save.CurrentLevelDeaths = 0;
            Save(save);
        }

        /// <summary>
        /// Returns the stored list, or a new empty list assigned to the save object it read when
        /// none exists yet.
        /// </summary>
        public static List<Vector2> GetPlayerDeathStrains()
        {
            GameSave save = GetSave();
            return save.DeathStrainPositions ?? (save.DeathStrainPositions = new List<Vector2>());
        }

        public static void SetTutorialPassed(bool passed)
        {
            GameSave save = GetSave();
            save.TutorialPassed = passed;
            Save(save);
        }

        public static bool IsTutorialPassed()
        {
            return GetSave().TutorialPassed;
        }
        
        public static int GetLastLevelDifficulty()
        {
            return GetSave().LastLevelDifficulty;
        }

        public static void SetLastLevelDifficulty(int difficultyLevel)
        {
            GameSave save = GetSave();
            save.LastLevelDifficulty = difficultyLevel;
            Save(save);
        }

        /// <summary>
        /// Every setter funnels through here, so it is the only write path to the stored save.
        /// </summary>
        private static void Save(GameSave save)
        {
            HApi.Gameplay.SetCustomSave(save);
        }

        /// <summary>
        /// Every getter and setter starts here, so it is the only read path.
        /// </summary>
        private static GameSave GetSave()
        {
            return HApi.Gameplay.GetCustomSave<GameSave>();
        }
    }
}

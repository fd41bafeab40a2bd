/*
 * Builds scenes through Play and reads the placed objects back from EngineHost to check how a
 * level is laid out and resumed. This covers where the player idles, which presets are placed and
 * where, what a save carries into the next build, which theme sprites and colours a level number
 * picks, and where the letter goes. The helpers turn live objects into comparable values. Objects
 * filters the objects by a predicate, or by being active, and keeps those with the component.
 * Presets lists the placed presets from left to right as name and x. TutorialWindowOnLevelSix
 * loads level 6 and closes the tutorial window if one appears. Tests that need state across builds
 * share a temporary save file and delete it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using HFramework;
using RopeSwinger.Models;
using RopeSwinger.Scripts.Misc;
using RopeSwinger.Stage;
using RopeSwinger.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RopeSwinger.Tests
{
    /// <summary>
    /// Level start, stage building, saved progress, level themes and the letter quest.
    /// </summary>
    public class StageTests
    {
        // ############################ JOBS #########################################

        [Fact]
        public void LevelStartsIdleUnderTheInitialCeilingWithTheCameraOnThePlayer()
        {
            var play = new Play();
            // show prints the current screen block, in which the state appears between bars.
            var screen = play.Do("show");
            Assert.Contains("| MenuIdle |", screen);
            Assert.Contains("LevelText: level 1", screen);
            Assert.Contains("NextLevelText: 2", screen);
            // The platform is told the current level as the scene starts.
            Assert.Contains("HApi SetCurrentLevel 1", PlatformHost.Log);
            // The idle rope hangs from (8, -0.5), compared as a rounded string.
            Assert.Equal("(8.00, -0.50, 0.00)", Play.Active("IdleRope").transform.position.ToString());
            // The progress bar starts with zero width.
            Assert.Equal(0f, Play.Active("ProgressIndicator").GetComponent<Image>().rectTransform.sizeDelta.x);
            Assert.False(play.Scene.SkipButton.gameObject.activeInHierarchy);

            var first = play.PlayerPosition;
            play.Do("wait 25");
            var second = play.PlayerPosition;
            Assert.Contains("| MenuIdle |", play.Do("wait 25"));
            // The player moves between the readings, because it swings on the idle rope while the
            // menu waits.
            Assert.NotEqual(first, second);
            Assert.NotEqual(second, play.PlayerPosition);
            // It stays 5.5 units from the rope's anchor, the idle rope's length.
            Assert.Equal(5.5f, Vector2.Distance(play.PlayerPosition, Play.Active("IdleRope").transform.position), 2);
            // The camera is compared as a Vector2 string, dropping z and rounding, so it sits on
            // the player.
            Assert.Equal(play.PlayerPosition.ToString(), ((Vector2)Play.Active("Main Camera").transform.position).ToString());
        }

        [Fact]
        public void StageIsTheDesignedLevelOneThenAGeneratedLevelFromTheSavedDifficulty()
        {
            var play = new Play();
            // Level 1 is the fixed layout, one preset every 16 units, and no level model is saved
            // for it.
            Assert.Equal(new[] { "Start 0", "Meadow 16", "Hollow 32", "Finish 48" }, Presets());
            Assert.Null(SaveController.GetLevelModel());

            SaveController.SetLastLevelDifficulty((int)DifficultyLevel.Medium);
            play.Do("load 2");
            // The saved names end with ';', so the split leaves an empty last entry that SkipLast
            // drops.
            var names = SaveController.GetLevelModel().PresetNames.Split(';').SkipLast(1).ToArray();
            Assert.Equal(new[] { "Gate", "Gate" }, names.Where(name => name == "Gate"));
            // Medium gives three generated presets, two Gates and one Ledge or Pillar, at x 16, 32
            // and 48, so Finish lands at 64.
            Assert.Single(names, name => name == "Ledge" || name == "Pillar");
            var placed = names.Select((name, i) => $"{name} {16 * (i + 1)}");
            Assert.Equal(placed.Prepend("Start 0").Append("Finish 64"), Presets());
            // Each entrance row lies on the previous exit row; after a Gate the level climbs a row.
            var views = Objects<PresetView>().OrderBy(preset => preset.transform.position.x).ToArray();
            for (int i = 1; i < views.Length; i++)
            {
                // Compares the offsets from each preset's origin, so the entrance row of each
                // preset matches the exit row of the one before.
                Assert.Equal(views[i - 1].ExitPosition.y - views[i - 1].transform.position.y,
                             views[i].EntrancePosition.y - views[i].transform.position.y);
            }

            // Second from the end is the last generated preset; Finish is the last.
            var last = views[views.Length - 2];
            float exitY = last.transform.position.y - last.ExitPosition.y;
            // The finish line sits one unit before the Finish preset at x 63 and is 1 by 13 units;
            // the vortex sits four units past it.
            Assert.Equal(new Vector3(63, exitY - 4), Play.Active("FinishLine").transform.position);
            Assert.Equal(new Vector2(1, 13), Play.Active("FinishLine").GetComponent<BoxCollider2D>().size);
            Assert.Equal(new Vector3(67, exitY - 4), Play.Active("Vortex").transform.position);
        }

        [Fact]
        public void SavedProgressResumesTheLevelWithItsPresetsStainsAndAtMostThreeTutorialWindows()
        {
            var file = Play.SaveFile();
            try
            {
                var play = new Play(file);
                Assert.Contains("LevelText: level 1", play.Do("show"));
                // Two level-6 windows are seen in the first run.
                TutorialWindowOnLevelSix(play, true);
                TutorialWindowOnLevelSix(play, true);
                // A short hold on level 2 followed by 300 frames ends in game over and leaves a
                // stain.
                Assert.Contains("| GameOver |", play.Do("load 2", "hold 5", "wait 300"));
                var presets = Presets();
                var stain = Play.Active("DeathStain(Clone)").transform.position.ToString();

                play = new Play(file);
                // The new build resumes level 2 with the same presets and the stain where it was.
                Assert.Contains("LevelText: level 2", play.Do("show"));
                Assert.Equal(presets, Presets());
                Assert.Equal(stain, Play.Active("DeathStain(Clone)").transform.position.ToString());
                // The third window still shows and the fourth does not.
                TutorialWindowOnLevelSix(play, true);
                TutorialWindowOnLevelSix(play, false);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ThemeMovesOnEveryFiveLevelsAndCyclesThroughTheThemes()
        {
            var play = new Play();
            Assert.Equal("background-1", Sprite("Background").sprite.name);
            // Level 5 switches every themed sprite to the second set, along with the wave, lava
            // and vortex colours.
            play.Do("load 5");
            Assert.Equal(new[] { "background-2", "foreground-2", "tile-2", "water-2" },
                         new[] { "Background", "Foreground", "Wall", "Water" }.Select(name => Sprite(name).sprite.name));
            Assert.Equal("RGBA(0.100, 0.400, 1.000, 0.600)", Sprite("Wave").color.ToString());
            var lava = Play.Active("LavaParticles").GetComponent<ParticleSystem>().colorOverLifetime.color.gradient.colorKeys;
            Assert.Equal(new[] { "RGBA(1.000, 0.300, 0.000, 1.000)", "RGBA(0.500, 0.000, 0.200, 1.000)" },
                         lava.Select(key => key.color.ToString()));
            foreach (var name in new[] { "VortexInner", "VortexOuter" })
            {
                var start = Play.Active(name).GetComponent<ParticleSystem>().main.startColor;
                Assert.Equal("RGBA(0.500, 0.000, 0.700, 0.800)", start.colorMin.ToString());
                Assert.Equal("RGBA(0.200, 1.000, 1.000, 0.800)", start.colorMax.ToString());
            }

            play.Do("load 15");
            // Level 15 comes back round to the first theme's background.
            Assert.Equal("background-1", Sprite("Background").sprite.name);
        }

        [Fact]
        public void LetterTakesACoinsPlaceIsCollectedInFlightAndIsNotPlacedAgainOnRestart()
        {
            var file = Play.SaveFile();
            try
            {
                // Seed 34 fixes the random draws, so level 3's letter lands at (20, -5).
                var play = new Play(file, seed: 34);
                play.Do("load 3");
                var letter = Play.Active("Letter(Clone)");
                Assert.Equal("(20.00, -5.00, 0.00)", letter.transform.position.ToString());
                // The coin of an active preset that shares the letter's position is switched off,
                // so the letter takes its place.
                var coin = EngineHost.Objects.Single(o => o.name == "Coin" && o.transform.parent.gameObject.activeInHierarchy
                                                          && o.transform.position == letter.transform.position);
                Assert.False(coin.activeSelf);

                // Flying through the letter plays its sound, hides it and saves it as collected.
                Assert.Contains("Sound LetterQuestCollected", play.Printed("wait 25", "hold 60", "release 45"));
                Assert.False(letter.activeSelf);
                Assert.True(SaveController.GetLetterQuestCollected());

                // The rebuild on the same save starts level 3 again but neither asks for the
                // letter nor places one.
                new Play(file, seed: 34);
                Assert.Contains("HApi SetCurrentLevel 3", PlatformHost.Log);
                Assert.DoesNotContain("HApi TryGetLetter given", PlatformHost.Log);
                Assert.Null(Play.Active("Letter(Clone)"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        // ############################ RULES ########################################

        [Fact]
        public void ProgressAndRespawnPointsFollowTheLevelPlacedLast()
        {
            var play = new Play();
            play.Do("load 2");
            var stage = play.Scene.Stage;
            // Progress runs from x 15 (0) to the finish line at 63 (1), so 39, halfway between,
            // gives 0.5.
            Assert.Equal(new[] { 0f, 0.5f, 1f }, new[] { 15f, 39f, 63f }.Select(stage.GetProgress));
            // None left of the body (the initial preset's point is dropped): the first one.
            Assert.Equal("(16.00, -6.00)", stage.GetClosestRespawnPoint(new Vector2(5, -6)).ToString());
            // At 40 the point at 32 is chosen though 48 is as near; past the end the last point at
            // 64 is used.
            Assert.Equal("(32.00, -6.00)", stage.GetClosestRespawnPoint(new Vector2(40, -6)).ToString());
            Assert.Equal("(64.00, -6.00)", stage.GetClosestRespawnPoint(new Vector2(100, -6)).ToString());

            // With walls two units wide every point of the level lies twice as far out.
            Objects<SpriteRenderer>(o => o.name == "Wall" && o.transform.parent.name == "Prefabs").Single().size = new Vector2(2, 2);
            play.Do("load 2");
            // The positions double: 15, 39 and 63 become 30, 78 and 126, the points at 16 and 64
            // become 32 and 128, and the row at -6 drops to -12.
            Assert.Equal(new[] { 0f, 0.5f, 1f }, new[] { 30f, 78f, 126f }.Select(stage.GetProgress));
            Assert.Equal("(32.00, -12.00)", stage.GetClosestRespawnPoint(new Vector2(10, -12)).ToString());
            Assert.Equal("(128.00, -12.00)", stage.GetClosestRespawnPoint(new Vector2(200, -12)).ToString());
            Assert.Equal("(126.00, -12.00, 0.00)", Play.Active("FinishLine").transform.position.ToString());
            Assert.Equal("(130.00, -12.00, 0.00)", Play.Active("Vortex").transform.position.ToString());
        }

        [Fact]
        public void LetterIsAskedForFromTheMinimumLevelEveryStepLevels()
        {
            var play = new Play();
            // Levels 3 and 7 ask for the letter while 2 and 5 do not, whether or not one is given.
            foreach (var (level, asked) in new[] { (2, false), (3, true), (5, false), (7, true) })
            {
                Assert.Equal(asked, play.Printed($"load {level}").Contains("HApi TryGetLetter"));
            }
        }

        [Fact]
        public void PresetGroupHandsOutEachPresetOncePerRound()
        {
            // The build is only needed for EngineHost to hold the prefabs.
            new Play();
            var group = ScriptableObject.CreateInstance<PresetGroup>();
            group.PresetViews = Objects<PresetView>(o => o.transform.parent?.name == "Prefabs").ToList();
            var all = group.PresetViews.OrderBy(view => view.name).ToList();
            // Draws twice the number of presets, two full rounds.
            var draws = all.Concat(all).Select(_ => group.GetRandom()).ToList();
            // Sorted by name, each round must equal the whole set, so no preset repeats within a
            // round.
            Assert.Equal(all, draws.Take(all.Count).OrderBy(view => view.name));
            Assert.Equal(all, draws.Skip(all.Count).OrderBy(view => view.name));
        }

        [Fact]
        public void RestoredLevelSkipsAnUnknownPresetNameAndAsksForTheLetterOfItsOwnNumber()
        {
            var file = Play.SaveFile();
            try
            {
                new Play(file);
                SaveController.SetLevelNumber(2);
                // The saved level number is 2 while the model is for level 3, and its middle name
                // matches no preset.
                SaveController.SetLevelModel(new LevelModel { LevelNumber = 3, PresetNames = "Meadow;Lost;Hollow;" });
                Assert.Contains("LevelText: level 3", new Play(file).Do("show"));
                Assert.Contains("HApi TryGetLetter given", PlatformHost.Log);
                // Lost is skipped without a gap: Hollow moves up to 32 and Finish to 48, putting
                // the line at 47.
                Assert.Equal(new[] { "Start 0", "Meadow 16", "Hollow 32", "Finish 48" }, Presets());
                Assert.Equal("(47.00, -6.00, 0.00)", Play.Active("FinishLine").transform.position.ToString());

                // No preset with coins left to hold the letter: the level starts without one.
                SaveController.SetLevelModel(new LevelModel { LevelNumber = 3, PresetNames = "Lost;" });
                // The build runs on another thread and must finish within 10 seconds even with no
                // coin to swap for the letter.
                Assert.True(Task.Run(() => new Play(file)).Wait(TimeSpan.FromSeconds(10)));
                Assert.DoesNotContain(PlatformHost.Log, line => line.StartsWith("HApi TryGetLetter"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        // ############################ HELPERS ######################################

        private static SpriteRenderer Sprite(string name) => Play.Active(name).GetComponent<SpriteRenderer>();

        /// <summary>
        /// Without a predicate only active objects count; a given predicate replaces that rule, so
        /// inactive prefabs can be included.
        /// </summary>
        private static T[] Objects<T>(Func<GameObject, bool> where = null) where T : Component =>
            EngineHost.Objects.Where(where ?? (o => o.activeInHierarchy)).Select(o => o.GetComponent<T>())
                      .Where(component => component != null).ToArray();

        /// <summary>
        /// The placed presets left to right, as "name x".
        /// </summary>
        private static string[] Presets() =>
            Objects<PresetView>().OrderBy(preset => preset.transform.position.x)
                                 .Select(preset => $"{preset.name.Replace("(Clone)", "")} {preset.transform.position.x}").ToArray();

        /// <summary>
        /// Loads level 6, checks whether the tutorial window shows, and closes it if so.
        /// </summary>
        private static void TutorialWindowOnLevelSix(Play play, bool shows)
        {
            play.Do("load 6");
            // Whether or not the window showed, the waits and ok that follow must leave none
            // active.
            Assert.Equal(shows, Play.Active("TutorialWindow") != null);
            play.Do("wait 110", "ok", "wait 30");
            Assert.Null(Play.Active("TutorialWindow"));
        }
    }
}

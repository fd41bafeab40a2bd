/*
 * Drives the game through the Play harness to check death and what follows it: the sound,
 * particles and stain at the spot, the counts written to the save, when the platform hears of the
 * loss, the continue that hangs the player at a respawn point, the skip button and the rewarded-ad
 * level skip. xUnit builds a new instance for every test, so each instance calls Play.SaveFile for
 * its path and Dispose deletes that file after the test. Runs built with new Play(saveFile) start
 * from what earlier runs on that path saved. Resume seeds a save first, and the helpers read state
 * back through EngineHost and the stored GameSave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HFramework;
using HFramework.API;
using RopeSwinger.Models;
using RopeSwinger.Stage.Particles;
using UnityEngine;
using Xunit;

namespace RopeSwinger.Tests
{
    /// <summary>
    /// Death, the platform's continue, the skip button and skipping a level through a rewarded ad.
    /// </summary>
    public sealed class DeathTests : IDisposable
    {
        private readonly string saveFile = Play.SaveFile();

        public void Dispose() => File.Delete(saveFile);

        // ############################################################################
        // ############################ JOBS ##########################################

        [Fact]
        public void TouchingAWallKillsThePlayerAndReportsTheLossOnceAfterTheIdleTime()
        {
            var play = Resume(new GameSave { LevelStreak = 3, LastScore = 5 });
            // Death particles set to turn off show for their lifetime of 1 s from the death.
            var prefab = EngineHost.Objects.Single(o => o.name == "DeathParticles").GetComponent<PlayerDeathParticles>();
            Example.SceneKit.Set(prefab, "disable", true);
            // Printed returns what the action wrote to the console, which is where the stub
            // AudioSource names each sound it plays.
            var sounds = Play.Printed(() => FallToDeath(play));
            var position = play.PlayerPosition;

            Assert.Contains("Sound PlayerDeath", sounds);
            // Exactly one active particle burst and one stain are expected, both where the player
            // died; positions are compared as Vector2, so z is dropped.
            Assert.Equal(new[] { position }, Active("DeathParticles(Clone)"));
            Assert.Equal(new[] { position }, Active("DeathStain(Clone)"));
            var save = Saved();
            Assert.Equal(new[] { position }, save.DeathStrainPositions);
            // The seeded save held streak 3 and last score 5; after one death the level counts one
            // death and both of those are expected back at 0.
            Assert.Equal((1, 0, 0), (save.CurrentLevelDeaths, save.LevelStreak, save.LastScore));
            Assert.DoesNotContain("HApi LoseGame", PlatformHost.Log);

            // A touch while dead starts nothing; the loss is reported once the idle time is over.
            play.Do("hold 2", "release 1", "wait 30");
            Assert.Single(Active("DeathParticles(Clone)"));
            play.Do("wait 220");
            Assert.Empty(Active("DeathParticles(Clone)"));
            Assert.Equal(GameState.GameOver, GameController.GameState);
            Assert.False(play.Scene.Player.gameObject.activeSelf);
            // The first log line is skipped and save writes are filtered out, so only the start of
            // play and a single loss may remain, in that order.
            Assert.Equal(new[] { "HApi StartGame", "HApi LoseGame" },
                         PlatformHost.Log.Skip(1).Where(line => line != "HApi SetCustomSave"));
        }

        [Fact]
        public void ContinueHangsThePlayerAtTheLastRespawnPointLeftOfItsDeathAndPlaysOn()
        {
            var play = Resume(new GameSave { LevelStreak = 3, LastScore = 5 });
            // Swings into the Hollow, past the respawn point (32, -6), and falls to the floor.
            var dead = play.Do("hold 60", "release 45", "hold 45", "release 300");
            Assert.Equal(GameState.GameOver, GameController.GameState);
            // Anywhere from 33 to 47 puts the death right of the respawn point at x 32, so that
            // point is the one the continue should pick.
            Assert.InRange(play.PlayerPosition.x, 33f, 47f);

            var screen = play.Do("continue");
            Assert.Equal(GameState.MenuIdle, GameController.GameState);
            Assert.True(play.Scene.Player.gameObject.activeSelf);
            // The player's parent goes to the point's x of 32, but at y -1.5 rather than the
            // point's -6.
            Assert.Equal(new Vector2(32f, -1.5f), (Vector2)play.Scene.Player.transform.parent.position);
            Assert.InRange(play.PlayerPosition.x, 31f, 33f);
            Assert.Equal(play.PlayerPosition.x, Camera.main.transform.position.x, 3);
            // The first test sees a death write streak 0; here the save is expected to hold the
            // seeded 3 again after the continue.
            Assert.Equal(3, Saved().LevelStreak);
            // The score line from the death screen must appear unchanged on the screen after the
            // continue.
            Assert.Contains(dead.Split('\n').Single(line => line.Contains("ScoreText")), screen);
            Assert.Contains("LevelText: level 1", screen);

            play.Do("hold 5");
            Assert.Equal(GameState.Gameplay, GameController.GameState);
            Assert.Equal(2, PlatformHost.Log.Count(line => line == "HApi StartGame"));
        }

        [Fact]
        public void SkipButtonShowsOnceTheLevelsDeathsReachTheMinimumAndHidesWhenPlayStarts()
        {
            // Two runs on the same save each die once; each new run reloads the save, and while
            // fewer than two deaths are stored the skip button stays hidden.
            for (int death = 0; death < 2; death++)
            {
                var run = new Play(saveFile);
                Assert.False(run.Scene.SkipButton.gameObject.activeSelf);
                FallToDeath(run);
            }

            var play = new Play(saveFile);
            // With two deaths saved, the third run shows the button at once and sends the
            // analytics event.
            Assert.True(play.Scene.SkipButton.gameObject.activeSelf);
            Assert.Contains("HApi SendAnalyticsEvent skip_enabled st1=bonus", PlatformHost.Log);

            play.Do("hold 2", "wait 30");
            Assert.False(play.Scene.SkipButton.gameObject.activeSelf);
        }

        [Fact]
        public void WatchingTheSkipAdLaunchesTheNextLevelAndClosingItEarlyKeepsThisOne()
        {
            var play = Resume(new GameSave
            {
                CurrentLevelDeaths = 2,
                DeathStrainPositions = { new Vector2(10f, -10f), new Vector2(20f, -10f) }
            });
            // ad-closed comes before the skip, and that skip's ad is expected to close early and
            // change nothing: both stains, level 0 and two deaths stay.
            play.Do("ad-closed", "skip");
            Assert.Equal("HApi ShowCustomRewardAd closed early", PlatformHost.Log.Last());
            Assert.Equal(2, Strains().Count);
            Assert.Equal((0, 2), (Saved().CurrentLevel, Saved().CurrentLevelDeaths));

            // Counting the log first lets the check below look only at what the second skip adds.
            int before = PlatformHost.Log.Count;
            var screen = play.Do("skip");
            Assert.Equal(new[]
                         {
                             "HApi SendAnalyticsEvent skip_clicked st1=bonus st3=menu skip_video_available=True",
                             "HApi ShowCustomRewardAd watched",
                             "HApi SendAnalyticsEvent skip_finished st1=bonus",
                             "HApi SetCurrentLevel 2"
                         }, PlatformHost.Log.Skip(before).Where(line => line != "HApi SetCustomSave"));
            Assert.Contains("LevelText: level 2", screen);
            Assert.Equal(GameState.MenuIdle, GameController.GameState);
            Assert.Empty(Strains());
            var save = Saved();
            // The saved level is 1 while the platform and the label get 2, so the save counts
            // levels from 0 and the display from 1; deaths and stains are cleared for the new
            // level.
            Assert.Equal((1, 0), (save.CurrentLevel, save.CurrentLevelDeaths));
            Assert.Empty(save.DeathStrainPositions);
        }

        // ############################################################################
        // ############################ RULES #########################################

        [Fact]
        public void ASecondCollisionInTheSameStepDiesAndReportsOnlyOnce()
        {
            var play = new Play();
            play.Do("hold 3");
            var sounds = Play.Printed(() =>
            {
                // Both collisions fire before any frame runs, so they land in the same step.
                GameEvents.ObstacleCollision.Invoke();
                GameEvents.ObstacleCollision.Invoke();
                // The 250-frame wait runs past the idle time, so a second loss report would show
                // up here if one were sent.
                play.Do("release 1", "wait 250");
            });

            Assert.Single(sounds.Split('\n'), line => line.Trim() == "Sound PlayerDeath");
            Assert.Single(Active("DeathParticles(Clone)"));
            Assert.Single(Active("DeathStain(Clone)"));
            Assert.Single(Saved().DeathStrainPositions);
            Assert.Equal(1, Saved().CurrentLevelDeaths);
            Assert.Single(PlatformHost.Log, line => line == "HApi LoseGame");
        }

        [Fact]
        public void DeathsAroundAContinueAreSavedInOrderCountedAndPlacedAgainAfterARestart()
        {
            var play = new Play(saveFile);
            FallToDeath(play);
            var first = play.PlayerPosition;
            // No respawn point lies left of this death, so the continue takes the first, (16, -6).
            Assert.True(first.x < 16f);
            play.Do("continue");
            // As after the Hollow death, the parent takes the point's x, here 16, at y -1.5.
            Assert.Equal(new Vector2(16f, -1.5f), (Vector2)play.Scene.Player.transform.parent.position);
            FallToDeath(play);
            var second = play.PlayerPosition;

            Assert.Equal(new[] { first, second }, Saved().DeathStrainPositions);
            Assert.Equal(2, Saved().CurrentLevelDeaths);
            // A fresh run places the stains again from the save, as children of DeathStrains in
            // the saved order.
            new Play(saveFile);
            Assert.Equal(new[] { first, second }, Strains());
        }

        // ############################################################################
        // ############################ HELPERS #######################################

        /// <summary>
        /// A run of the app whose platform holds the given save, as a run before it left it.
        /// </summary>
        private Play Resume(GameSave save)
        {
            // A first run is started and dropped before the save is stored, so the second run
            // starts with it, as a returning player would.
            new Play(saveFile);
            HApi.Gameplay.SetCustomSave(save);
            return new Play(saveFile);
        }

        /// <summary>
        /// Starts play (or plays on) with a short touch, then lets the player fall until it dies.
        /// </summary>
        private static void FallToDeath(Play play)
        {
            play.Do("hold 3", "release 1");
            // Steps one frame at a time and stops as soon as play ends; a player still alive after
            // 500 frames fails the assertion below.
            for (int frame = 0; frame < 500 && GameController.GameState == GameState.Gameplay; frame++)
            {
                play.Do("wait 1");
            }

            Assert.Equal(GameState.GameOver, GameController.GameState);
        }

        private static GameSave Saved() => HApi.Gameplay.GetCustomSave<GameSave>();

        /// <summary>
        /// Only objects active in the hierarchy count, so inactive copies with the same name are
        /// ignored.
        /// </summary>
        private static List<Vector2> Active(string name) =>
            EngineHost.Objects.Where(o => o.name == name && o.activeInHierarchy)
                      .Select(o => (Vector2)o.transform.position).ToList();

        private static List<Vector2> Strains()
        {
            // Single fails unless exactly one DeathStrains object exists; children are read by
            // index, which in the stub Transform is the order they were added.
            var strains = EngineHost.Objects.Single(o => o.name == "DeathStrains").transform;
            return Enumerable.Range(0, strains.childCount).Select(i => (Vector2)strains.GetChild(i).position).ToList();
        }
    }
}

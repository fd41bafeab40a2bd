/*
 * Drives the example scene through scripted touch commands to check what happens from the finish
 * line onwards: the finish animation and its bonus, the level summary, moving on to the next
 * level, loading a level, skins, the level streak and the shop icon cycle. Each test builds a
 * fresh Play and feeds it commands through Run. Run returns the console lines printed while the
 * commands ran, followed by the runner's last screen block, so sounds, HApi calls and UI text can
 * all be searched in one string. Until steps the frames until GameController reaches a state.
 * Tests that carry progress across builds share one temporary save path and delete it in finally.
 */
using System.IO;
using System.Linq;
using RopeSwinger.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RopeSwinger.Tests
{
    public class FinishTests
    {
        /// <summary>
        /// From the start of level 1 through three coins, the last swing held across the finish line.
        /// </summary>
        private static readonly string[] ToTheLine = { "hold 60", "release 20", "hold 40", "release 45", "hold 45", "release 40", "hold 60" };

        /// <summary>
        /// One swing, a release and 300 idle frames, so the run ends in a death; later tests check
        /// the stains, the streak and the attempts that this death leaves in the save.
        /// </summary>
        private static readonly string[] ToADeath = { "hold 60", "release 45", "wait 300" };

        [Fact]
        public void CrossingTheLineDriftsThePlayerIntoTheVortexWithTheBonus()
        {
            var play = new Play();
            var player = play.Scene.Player;
            var screen = Run(play, ToTheLine);
            // The last held frame carries the player over the line, so the game is already in the
            // finish animation when the commands return.
            Assert.Equal(GameState.FinishAnimation, GameController.GameState);
            Assert.Contains("Sound LevelFinish", screen);
            Assert.Contains("ScoreText: 4", screen);
            // With no earlier streak the bonus is 2 x 2 x (1 + 0 x 0.1) = 4, and the streak shown
            // becomes 1.
            Assert.Contains("CounterText: +4 bonus", screen);
            Assert.Contains("LevelStreakText: [level streak 1]", screen);
            // Fewer than two rope points means the rope is no longer drawn once the line is
            // crossed.
            Assert.True(player.GetComponent<LineRenderer>().positionCount < 2);
            // Only the z part is kept, to show later that the player turned while drifting.
            var rotation = player.transform.rotation.z;

            screen = Until(play, GameState.LevelSummary);
            // The +4 bonus is added during the animation: the score of 4 at the line ends at 4 + 4
            // = 8 by the summary.
            Assert.Contains("ScoreText: 8", screen);
            // Within 0.05 of (51, -6): the player ends at the vortex, four units past level 1's
            // finish line at 47, while it spins, shrinks and fades out.
            Assert.True(Vector2.Distance(new Vector2(51, -6), play.PlayerPosition) < 0.05f);
            Assert.NotEqual(rotation, player.transform.rotation.z);
            Assert.True(player.transform.localScale.x < 0.05f);
            Assert.True(player.GetComponent<SpriteRenderer>().color.a < 0.05f);
            // The trail fades and narrows along with the player.
            var trail = Example.Runner.Find("Trail").GetComponent<TrailRenderer>();
            Assert.True(trail.startColor.a < 0.05f && trail.startWidth < 0.05f);
        }

        [Fact]
        public void TheSummaryFollowsTheAnimationAndTheSaveMovesOn()
        {
            var play = new Play();
            Run(play, ToTheLine);
            var screen = Until(play, GameState.LevelSummary);
            // The player object is switched off once the summary is up.
            Assert.False(play.Scene.Player.gameObject.activeSelf);
            Assert.Contains("HApi EndLevel", screen);
            // The time row is matched only up to its label because the elapsed time varies.
            foreach (var text in new[] { "SummaryTitle: level summary", "CoinsRowText: Coins: 4",
                                         "AttemptsRowText: Total attempts: 1", "TimeRowText: Level time: ", "NextButtonText: next" })
            {
                Assert.Contains(text, screen);
            }

            // The rows pop in after the window shows.
            Assert.Equal(0f, Example.Runner.Find("TimeRow").transform.localScale.x);
            Run(play, "wait 300");
            Assert.Equal(1f, Example.Runner.Find("TimeRow").transform.localScale.x, 2);
            // After finishing level 1, the saved level number is 1, the last level completed, and
            // the saved streak counts this one finish.
            Assert.Equal(1, SaveController.GetLevelNumber());
            Assert.Equal(1, SaveController.GetLevelStreak());
        }

        [Fact]
        public void NextBuildsLevelTwoAndTheScoreCarriesOn()
        {
            var play = new Play();
            Run(play, ToTheLine);
            Until(play, GameState.LevelSummary);
            // The parallax's middle tile and the foreground moved with the camera; a new level sets
            // them back.
            var background = Example.Runner.Find("Background").transform;
            // The camera drift during the finish leaves the background more than one unit to the
            // left, so the reset can be seen below.
            Assert.True(background.localPosition.x < -1f);

            var screen = Run(play, "next");
            // Next goes back to the idle menu state rather than straight into play.
            Assert.Equal(GameState.MenuIdle, GameController.GameState);
            Assert.Contains("LevelText: level 2", screen);
            // The score of 8 from level 1 is kept.
            Assert.Contains("ScoreText: 8", screen);
            Assert.DoesNotContain("SummaryTitle", screen);
            Assert.True(play.Scene.Player.gameObject.activeSelf);
            // The player is back near the stage's initial position, within 1.5 units because it
            // swings while idle.
            Assert.True(Vector2.Distance(play.Scene.Stage.GetInitialPosition(), play.PlayerPosition) < 1.5f);
            Assert.True(System.Math.Abs(background.localPosition.x) < 0.1f);
            Assert.Equal(0f, Example.Runner.Find("Foreground").transform.localPosition.y, 2);
            // Counts active objects tagged Coin or SuperCoin; all coins the new stage holds must
            // be out.
            var coins = EngineHost.Objects.Count(o => o.activeInHierarchy && (o.CompareTag("Coin") || o.CompareTag("SuperCoin")));
            Assert.Equal(play.Scene.Stage.GetTotalCoins(), coins);
        }

        [Fact]
        public void FinishEndsTheLevelAndLoadClearsTheStainsAndStartsTheLevelAsked()
        {
            var save = Play.SaveFile();
            try
            {
                // A run on the same save that ends in a death leaves a stain to be restored by the
                // next build.
                Run(new Play(save), ToADeath);
                var play = new Play(save);
                Assert.NotEmpty(Example.Runner.Find("DeathStrains").transform.Cast<Transform>());
                // Loading level 5 sets the saved level number to 4, one below the level asked for,
                // while the level model holds 5; it also clears the stains and the death count.
                var screen = Run(play, "load 5");
                Assert.Contains("LevelText: level 5", screen);
                Assert.Equal(4, SaveController.GetLevelNumber());
                Assert.Equal(5, SaveController.GetLevelModel().LevelNumber);
                Assert.Empty(SaveController.GetPlayerDeathStrains());
                Assert.Equal(0, SaveController.GetPlayerDeathsAtCurrentLevel());
                Assert.Empty(Example.Runner.Find("DeathStrains").transform.Cast<Transform>());

                // The finish command reaches the finish without flying the level; it must still
                // play the sound and give a bonus.
                screen = Run(play, "hold 20", "finish");
                Assert.Equal(GameState.FinishAnimation, GameController.GameState);
                Assert.Contains("Sound LevelFinish", screen);
                Assert.Contains("bonus", screen);
                Until(play, GameState.LevelSummary);
                // Finishing level 5 moves the saved level number from 4 to 5.
                Assert.Equal(5, SaveController.GetLevelNumber());
            }
            finally
            {
                File.Delete(save);
            }
        }

        [Fact]
        public void SkinOneDressesThePlayerItsRopeAndItsDeathAndStaysForTheNextRun()
        {
            var save = Play.SaveFile();
            try
            {
                var play = new Play(save);
                var skin = play.Scene.Skins.Skins[1];
                // Skin 1 sets the player's sprite, the rope material's texture and both rope
                // widths.
                Run(play, "skin 1");
                var player = play.Scene.Player;
                Assert.Same(skin.Character, player.GetComponent<SpriteRenderer>().sprite);
                var rope = player.GetComponent<LineRenderer>();
                Assert.Same(skin.Rope.texture, rope.material.mainTexture);
                Assert.Equal(skin.RopeWidth, rope.startWidth);
                Assert.Equal(skin.RopeWidth, rope.endWidth);
                Run(play, ToADeath);
                // The death burst that is active after the run takes its texture from the skin's
                // character.
                var burst = EngineHost.Objects.First(o => o.name == "Burst" && o.activeInHierarchy);
                Assert.Same(skin.Character.texture, burst.GetComponent<ParticleSystemRenderer>().material.mainTexture);

                // A new build on the same save comes up with skin 1 already on.
                play = new Play(save);
                Assert.Same(play.Scene.Skins.Skins[1].Character, play.Scene.Player.GetComponent<SpriteRenderer>().sprite);
            }
            finally
            {
                File.Delete(save);
            }
        }

        [Fact]
        public void TheBonusGrowsWithTheStreakThatADeathKeepsOnlyThroughAContinue()
        {
            var save = Play.SaveFile();
            try
            {
                new Play(save);
                // The streak of 4 is written between two builds on the same save, so the second
                // run starts with it.
                SaveController.SetLevelStreak(4);
                var play = new Play(save);
                // A death drops the saved streak; the continue writes it back.
                Run(play, ToADeath);
                Assert.Equal(0, SaveController.GetLevelStreak());
                Run(play, "continue");
                Assert.Equal(4, SaveController.GetLevelStreak());
                // 2 (level 1's difficulty) x 2 x (1 + 4 x 0.1) = 5.6, cut to 5.
                var screen = Run(play, "hold 20", "finish");
                Assert.Contains("CounterText: +5 bonus", screen);
                // The continue keeps the old streak of 4, so this finish makes it 5.
                Assert.Contains("LevelStreakText: [level streak 5]", screen);

                // A death with no continue: the next run has no streak.
                Run(new Play(save), ToADeath);
                // Each call builds a new scene on the save: the first ends in a death with no
                // continue, so the second finishes with the streak back at zero and the base bonus
                // of 4.
                screen = Run(new Play(save), "hold 20", "finish");
                Assert.Contains("CounterText: +4 bonus", screen);
                Assert.Contains("LevelStreakText: [level streak 1]", screen);
            }
            finally
            {
                File.Delete(save);
            }
        }

        [Fact]
        public void TheSummaryCountsThisLevelsCoinsAndEveryAttemptSinceItBegan()
        {
            var save = Play.SaveFile();
            try
            {
                // A death in an earlier run and one in this run, two coins before it.
                Run(new Play(save), ToADeath);
                var play = new Play(save);
                Run(play, ToADeath);
                // Attempts: the earlier run's death, this run's death and the continued run make
                // 3.
                Run(play, "continue", "hold 20", "finish");
                var screen = Until(play, GameState.LevelSummary);
                Assert.Contains("CoinsRowText: Coins: 2", screen);
                Assert.Contains("AttemptsRowText: Total attempts: 3", screen);
                Assert.Contains("TimeRowText: Level time: 2s", screen);

                // On level 2 the coin and attempt counts start again at 0 and 1.
                Run(play, "next", "hold 20", "finish");
                screen = Until(play, GameState.LevelSummary);
                Assert.Contains("CoinsRowText: Coins: 0", screen);
                Assert.Contains("AttemptsRowText: Total attempts: 1", screen);
            }
            finally
            {
                File.Delete(save);
            }
        }

        [Fact]
        public void TheShopIconSlidesThroughTheUnlockedSkinsAndWrapsAround()
        {
            var play = new Play();
            var icon = Example.Runner.Find("ShopIconImage").GetComponent<Image>();
            // Skin 2 joins skin 0 in the cycle; the icon slides out right and in from the left.
            Run(play, "skin 2", "wait 72");
            Assert.Equal("skin-0", icon.sprite.name);
            Assert.True(icon.rectTransform.anchoredPosition.x > 100f);
            var cycle = "";
            // After each wait the icon is coming in from past x -100 on the left with the next
            // unlocked skin, so two unlocked skins give skin-2, skin-0, skin-2.
            foreach (var wait in new[] { "wait 3", "wait 125", "wait 125" })
            {
                Run(play, wait);
                Assert.True(icon.rectTransform.anchoredPosition.x < -100f);
                cycle += icon.sprite.name + " ";
            }

            Assert.Equal("skin-2 skin-0 skin-2 ", cycle);
        }

        /// <summary>
        /// Runs the commands and returns what they printed (sounds, HApi lines) with the last block.
        /// </summary>
        private static string Run(Play play, params string[] commands)
        {
            // block is set inside the lambda; with no commands it stays null and the result is
            // only the printed text.
            string block = null;
            // Play.Printed swaps Console.Out while the commands run, so frame-time prints land in
            // printed, not on the console.
            var printed = Play.Printed(() => block = play.Do(commands));
            return printed + block;
        }

        /// <summary>
        /// Waits until the game is in the state; the tutorial's slow motion may stretch the time.
        /// </summary>
        private static string Until(Play play, GameState state)
        {
            // Only the output of the last five-frame step is returned; it is empty if the state
            // already holds.
            var printed = "";
            // Gives up after 2000 frames without failing, so the assertion that follows reports a
            // state that is never reached.
            for (int frames = 0; frames < 2000 && GameController.GameState != state; frames += 5)
            {
                printed = Run(play, "wait 5");
            }

            return printed;
        }
    }
}

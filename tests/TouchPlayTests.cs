/*
 * Drives touches through Play's hold and release commands and reads the player's Rigidbody2D, its
 * LineRenderer rope and UI objects to check swinging play. It covers a first touch that starts the
 * game, the rope attaching, wrapping round a corner and letting go, pause and resume, tutorial
 * hints that slow time, and touches the game ignores. Line returns the rope's points as 2D
 * positions, from the player end first. Direction gives a vector's angle in degrees, between -180
 * and 180, which the swing tests compare with the player's rotation.
 */
using System.IO;
using System.Linq;
using HFramework;
using RopeSwinger.Scripts.Misc;
using RopeSwinger.Utils;
using TMPro;
using UnityEngine;
using Xunit;

namespace RopeSwinger.Tests
{
    public class TouchPlayTests
    {
        // ############################ JOBS ##########################################

        [Fact]
        public void TouchStartsTheGameAndTheRopeSwingsWrapsRoundAWallAndLetsGo()
        {
            var play = new Play();
            play.Do("hold 1");
            var start = play.PlayerPosition;
            Assert.Contains("HApi StartGame", PlatformHost.Log);
            // Launched right at launchStrength 6 on a body of mass 1.
            Assert.Equal(new Vector2(6f, 0f), Velocity(play));

            var printed = play.Printed("hold 14");
            var line = Line(play);
            Assert.Contains("Sound RopeAttached", printed);
            // The rope's first point is the player, already below where it started.
            Assert.True(line[0].y < start.y);
            Assert.Equal(2, line.Length);
            // The rope runs from the player up and to the right, at 60 degrees, to its pivot.
            Assert.Equal(60f, Direction(line[1] - line[0]), 2);

            var screen = play.Do("hold 40");
            Assert.Contains("| Gameplay |", screen);
            Assert.Contains("ScoreText: 0", screen);
            Assert.Equal(0f, Find<TextMeshProUGUI>("BestScoreText").color.a);
            Assert.False(Find<Transform>("TutorialHand").gameObject.activeSelf);
            // The rope keeps its length: the player stays as far from the pivot as when it
            // attached.
            Assert.Equal(Vector2.Distance(line[0], line[1]), Vector2.Distance(play.PlayerPosition, line[1]), 3);

            // Round the start room's top right corner; the release hint slows time on the way.
            play.Do("hold 35");
            var wrapped = Line(play);
            // Three points after wrapping: the player, the corner it wraps round and the first
            // pivot.
            Assert.Equal(new[] { play.PlayerPosition, wrapped[1], line[1] }, wrapped);
            var progress = Find<RectTransform>("ProgressIndicator").sizeDelta.x;

            play.Do("release 1");
            var velocity = Velocity(play);
            // Only ranges are checked: the release sends the player right at 3 to 10.
            Assert.InRange(velocity.x, 3f, 10f);
            Assert.InRange(velocity.y, -10f, 10f);
            Assert.True(Find<RectTransform>("ProgressIndicator").sizeDelta.x > progress);
        }

        [Fact]
        public void PauseStopsTimeAndTouchesAndResumeReturnsToTheStateBeforeIt()
        {
            var play = new Play();
            var idle = play.PlayerPosition;
            // Pausing from the idle menu freezes the idle swing and ignores touches, so the game
            // does not start.
            Assert.Contains("| Pause |", play.Do("pause", "wait 20", "hold 5", "release 5"));
            Assert.Equal(idle, play.PlayerPosition);
            Assert.Equal(2, Line(play).Length);
            Assert.DoesNotContain("HApi StartGame", PlatformHost.Log);
            Assert.Contains("| MenuIdle |", play.Do("resume"));

            // The second pause does not undo the first; the flight stays frozen through 20 frames.
            play.Do("hold 10", "pause", "pause");
            var flying = play.PlayerPosition;
            play.Do("wait 20");
            Assert.Equal(flying, play.PlayerPosition);
            Assert.Contains("| Gameplay |", play.Do("resume", "wait 5"));
            Assert.NotEqual(flying, play.PlayerPosition);
        }

        [Fact]
        public void TutorialHintsSlowTimeUntilTheTouchChangesAndStopOncePassed()
        {
            var save = Play.SaveFile();
            try
            {
                // Four steps: the release hint, the swing hint, the release hint, the swing hint.
                var play = new Play(save);
                Assert.Contains("TutorialText: let go to fly", play.Do("hold 80"));
                // Shown again once hidden, the hand waits for its fade-in to end before it plays.
                Assert.False(Find<Animation>("TutorialHand").isPlaying);
                // The release hint holds time at quarter speed until the touch changes.
                Assert.Equal(0.25f, Time.timeScale);
                play.Do("release 1");
                Assert.Equal(1f, Time.timeScale);
                play.Do("wait 63", "hold 70", "release 63");
                // After three of the four steps the tutorial is not yet saved as passed; the next
                // touch finishes it.
                Assert.False(SaveController.IsTutorialPassed());
                play.Do("hold 2");
                Assert.True(SaveController.IsTutorialPassed());

                // A later run: the hand still fades in and plays on unscaled time, but no hint comes.
                play = new Play(save);
                // While paused, the hand's text fades in fully and its tap animation advances.
                Assert.Contains("| Pause |", play.Do("pause", "wait 40"));
                Assert.True(Find<TextMeshProUGUI>("TutorialText").color.a >= 1f);
                Assert.True(Find<Animation>("TutorialHand")["tap"].normalizedTime > 0f);
                Assert.DoesNotContain("TutorialText", play.Do("resume", "hold 80"));
                Assert.Equal(1f, Time.timeScale);

                Assert.Contains("TutorialWindowText", play.Do("load 6", "wait 100"));
                Assert.DoesNotContain("TutorialWindowText", play.Do("ok", "wait 30"));

                // A hint that comes while the hand still fades out after the start shows in full.
                Assert.Contains("TutorialText: hold to swing", new Play().Do("hold 1", "release 0", "wait 45"));
                Assert.True(Find<TextMeshProUGUI>("TutorialText").color.a >= 1f);
                Assert.True(Find<Animation>("TutorialHand").isPlaying);
            }
            finally
            {
                File.Delete(save);
            }
        }

        // ############################ RULES #########################################

        [Fact]
        public void SwingAngleIsMirroredWhileItFallsSoReleaseAndTurnFollowTheSwing()
        {
            // 20 frames: still falling towards the lowest point; 40: rising past it.
            foreach (var frames in new[] { 20, 40 })
            {
                var play = new Play();
                play.Do($"hold {frames}");
                var pivot = Line(play)[1];
                var before = play.PlayerPosition - pivot;
                play.Do("release 0");
                var after = play.PlayerPosition - pivot;
                // The angle swept between the two readings, taken as one 0.02 s step, in radians a
                // second.
                var radiansPerSecond = (Direction(after) - Direction(before)) * Mathf.Deg2Rad / 0.02f;
                // Turning the offset a quarter turn and scaling it by the angular speed gives the
                // tangential velocity.
                var swing = new Vector2(-after.y, after.x) * radiansPerSecond;
                var expected = swing * play.Scene.Player.GetComponent<PlayerBody>().ReleaseVelocityAdjustment;
                var velocity = Velocity(play);
                Assert.Equal(expected.x, velocity.x, 2);
                Assert.Equal(expected.y, velocity.y, 2);
                // Adding 360 and taking the remainder maps Direction's -180 to 180 onto the 0 to
                // 360 of eulerAngles.
                Assert.Equal((Direction(swing) + 360f) % 360f, play.Scene.Player.transform.rotation.eulerAngles.z, 1);
            }
        }

        [Fact]
        public void TouchesOutsideTheSafeAreaOrOnTheUiStartNothing()
        {
            var play = new Play();
            // The first two touches fall outside the safe area and the third is over the UI; none
            // of them starts the game.
            var screen = play.Do("hold 2 540 40", "release 2", "hold 2 540 1900", "release 2", "hold 2 980 200", "release 2");
            Assert.Contains("| MenuIdle |", screen);
            Assert.DoesNotContain("HApi StartGame", PlatformHost.Log);

            // Without an event system nothing counts as over the UI.
            Find<Transform>("EventSystem").gameObject.SetActive(false);
            // The same touch over the UI starts the game once the event system is off.
            Assert.Contains("| Gameplay |", play.Do("hold 2 980 200"));
        }

        [Fact]
        public void PlayerIsUpdatedInEveryStateButPauseGameOverAndTheSummary()
        {
            // The player is updated in these three states and not in the other three.
            Assert.All(new[] { GameState.MenuIdle, GameState.Gameplay, GameState.FinishAnimation },
                       state => Assert.True(GlobalState.IsPlayerUpdateable(state)));
            Assert.All(new[] { GameState.Pause, GameState.GameOver, GameState.LevelSummary },
                       state => Assert.False(GlobalState.IsPlayerUpdateable(state)));
        }

        // ############################ HELPERS #######################################

        private static T Find<T>(string name) where T : Component =>
            Example.Runner.Find(name).GetComponent<T>();

        private static Vector2[] Line(Play play)
        {
            var line = play.Scene.Player.GetComponent<LineRenderer>();
            // Points are read up to positionCount, so a rope that is let go gives an empty array.
            return Enumerable.Range(0, line.positionCount).Select(i => (Vector2)line.GetPosition(i)).ToArray();
        }

        private static Vector2 Velocity(Play play) => play.Scene.Player.GetComponent<Rigidbody2D>().velocity;

        private static float Direction(Vector2 vector) => Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
    }
}

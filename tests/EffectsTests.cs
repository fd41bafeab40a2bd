/*
 * Checks the game's visual and sound feedback by running it through the Play harness: coin pickups
 * and payouts, the best score, the coin streak's highlight and counter, near-miss texts, stars,
 * parallax layers, the death stain, the trail, debug keys, and the random-pick and shuffle
 * helpers. Frames are driven with commands such as wait, hold, release and key, and state is read
 * back from active objects found by name through Play.Active, mostly from their text labels and
 * sprite colours. Some tests subscribe to GameEvents signals or invoke collision events directly,
 * so the streak rules can be tested without real flight.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HFramework.API;
using RopeSwinger.Example;
using RopeSwinger.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace RopeSwinger.Tests
{
    public class EffectsTests
    {
        /// <summary>
        /// Orange's green of 0.5 sits between Yellow's 1 and Red's 0, which the ordering by green
        /// further down relies on.
        /// </summary>
        private static readonly Color Yellow = new Color(1, 1, 0), Orange = new Color(1, 0.5f, 0), Red = new Color(1, 0, 0);

        private static TextMeshProUGUI Label(string name) => Play.Active(name).GetComponent<TextMeshProUGUI>();

        /// <summary>
        /// Rebuilds the colour with alpha 1, the default of the three-argument constructor, so
        /// colour comparisons ignore fading.
        /// </summary>
        private static Color Rgb(Color color) => new Color(color.r, color.g, color.b);

        private static float Alpha(string name) => Play.Active(name).GetComponent<SpriteRenderer>().color.a;

        [Fact]
        public void CoinsPayAndReachTheSummary()
        {
            var play = new Play();
            play.Do("wait 8");
            // The first renderer found is skipped; the rest are the four arrows that the % 4 below
            // cycles through.
            var arrows = Play.Active("SuperCoin").transform.GetComponentsInChildren<SpriteRenderer>().Skip(1).ToList();
            var lit = arrows.IndexOf(arrows.Single(a => a.color.a > 0f));
            play.Do("wait 10");
            // Ten frames later the light has moved to the next arrow, wrapping from index 3 back
            // to 0.
            Assert.Equal(arrows[(lit + 1) % 4], arrows.Single(a => a.color.a > 0f));

            var printed = play.Printed("wait 7", "hold 60", "release 45");
            // The currency call and the coin's sound must be printed on consecutive lines.
            Assert.Contains("HApi AddSoftCurrency 1 (balance 1)\nSound CoinCollected", printed);
            Assert.DoesNotContain(EngineHost.Objects, o => o.name == "Coin" && o.activeInHierarchy && o.transform.position.x == 20);
            Assert.Equal(new Vector3(20, -5), Play.Active("CoinParticle(Clone)").transform.position);
            Assert.Equal("1", Label("ScoreText").text);

            play.Do("wait 310", "continue", "hold 40", "release 45", "hold 45");
            printed = play.Printed("release 3");
            Assert.Null(Play.Active("SuperCoin"));
            // The super coin adds 5 to a balance of 6, giving 11, which the score label shows.
            Assert.Equal(("11", "+5"), (Label("ScoreText").text, Label("CounterText").text));
            Assert.Contains("HApi AddSoftCurrency 5 (balance 11)\nSound SuperCoinCollected", printed);

            play.Do("wait 152");
            Assert.Equal("Coins: 9", Label("CoinsRowText").text);
        }

        [Fact]
        public void BestScoreShowsOnTheNextRun()
        {
            var save = Play.SaveFile();
            var play = new Play(save);
            // With no best score saved yet the label is empty.
            Assert.Equal("", Label("BestScoreText").text);
            play.Do("wait 25", "hold 60", "release 45", "finish", "wait 110");

            play = new Play(save);
            Assert.Contains("BestScoreText: Best " + HApi.Gameplay.GetBestScore(), play.Do("show"));
            play.Do("hold 10", "release 100");
            // The class has no Dispose, so this test removes its own save file.
            File.Delete(save);
            // Once play starts again the best score label is faded out to alpha 0.
            Assert.Equal(0f, Label("BestScoreText").color.a);
        }

        [Fact]
        public void CoinStreakFlashesAWordThenCounts()
        {
            // After the release the dive runs down Meadow's falling line of coins.
            var play = new Play();
            play.Do("hold 69", "release 15", "hold 50", "release 1");
            var coins = new List<(string, bool, bool)>();
            // The labels are checked every frame and a row is recorded only when the score
            // changes, so each row stands for one coin.
            for (int frame = 0; frame < 48; frame++)
            {
                var score = Label("ScoreText").text;
                play.Do("wait 1");
                if (Label("ScoreText").text != score)
                {
                    coins.Add((Label("ScoreText").text, Alpha("Highlight") > 0f, Label("CounterText").color.a > 0f));
                }
            }

            // The first two coins show nothing, the third brings the highlight, and from the
            // fourth on the counter shows too, reading +4.
            Assert.Equal(new[] { ("1", false, false), ("2", false, false), ("3", true, false), ("4", true, true) }, coins);
            var words = new[] { "awesome!", "rampage!", "unstoppable!" };
            Assert.Contains(Label("HighlightText").text, words);
            Assert.Contains(Label("HighlightShadow").text, words);
            Assert.Equal("+4", Label("CounterText").text);
        }

        [Fact]
        public void NearMissShowsAtTheNearestWall()
        {
            var play = new Play();
            play.Do("wait 25", "hold 60", "release 20");
            var first = Label("NearMissText0");
            Assert.Contains(first.text, new[] { "close one!", "near miss!", "phew!" });
            Assert.Equal(0f, first.transform.position.y, 2);
            Assert.Equal(Yellow, Rgb(first.color));

            play.Do("wait 310", "continue");
            var views = Enumerable.Range(0, 3).Select(i => Label("NearMissText" + i)).ToList();
            // Sorting by descending green yields Yellow, Orange, Red whatever order the pool holds
            // the texts in.
            Assert.Equal(new[] { Yellow, Orange, Red }, views.Select(v => Rgb(v.color)).OrderBy(c => -c.g));
            Assert.All(views, v => Assert.Equal(-11f, v.transform.position.y, 2));

            // The A key right after the near misses moves no text to the origin; 170 frames later
            // it does, in line with the once-per-cooldown rule tested below.
            play.Do("key A 1");
            Assert.DoesNotContain(views, v => v.transform.position == Vector3.zero);
            play.Do("wait 170", "key A 1");
            Assert.Contains(views, v => v.transform.position == Vector3.zero);
        }

        [Fact]
        public void AmbientEffectsFollowThePlay()
        {
            var play = new Play();
            Vector2 Anchored(string name) => Play.Active(name).GetComponent<RectTransform>().anchoredPosition;
            // TopBar, for example, is expected at (540, 1760); switching it off and on again must
            // not move it.
            Assert.Equal((new Vector2(540, 1840 - 80), new Vector2(540, 1100 + 80), new Vector2(0, 80)),
                         (Anchored("TopBar"), Anchored("Counter"), Anchored("NearMissPool")));
            var topBar = Play.Active("TopBar");
            topBar.SetActive(false);
            topBar.SetActive(true);
            Assert.Equal(new Vector2(540, 1840 - 80), Anchored("TopBar"));
            // The foreground moves only by the camera's travel from where the scene put it, y 0.
            Assert.Equal(-0.1f * Camera.main.transform.position.y, Play.Active("Foreground").transform.localPosition.y, 1);

            var born = new Dictionary<GameObject, float>();
            var spawns = new List<float>();
            // Every new star must appear within 4.5 units sideways of the camera and 7.9 to 8
            // units above or below it, and is expected to go inactive about 3 seconds after it
            // appeared.
            for (int frame = 0; frame < 219; frame++)
            {
                play.Do("wait 1");
                var camera = Camera.main.transform.position;
                foreach (var star in EngineHost.Objects.Where(o => o.name == "Star(Clone)" && o.activeInHierarchy && !born.ContainsKey(o)))
                {
                    Assert.InRange(star.transform.position.x - camera.x, -4.5f, 4.5f);
                    Assert.InRange(System.Math.Abs(star.transform.position.y - camera.y), 7.9f, 8f);
                    spawns.Add(born[star] = Time.time);
                }

                foreach (var gone in born.Keys.Where(o => !o.activeInHierarchy).ToList())
                {
                    Assert.InRange(Time.time - born[gone], 2.98f, 3.04f);
                    born.Remove(gone);
                }
            }

            // Consecutive spawn times must lie 0.48 to 1.54 seconds apart.
            Assert.All(spawns.Skip(1).Zip(spawns, (next, last) => next - last), gap => Assert.InRange(gap, 0.48f, 1.54f));
            // Takes a star still alive after the loop and expects it to move 2 units per second.
            var drifting = born.Keys.First().transform;
            var from = drifting.position;
            play.Do("wait 1");
            Assert.Equal(2f * Time.deltaTime, (drifting.position - from).magnitude, 3);
            // The wave's local x falls by half a unit per second of game time.
            Assert.Equal(-0.5f * Time.time, Play.Active("Wave").transform.localPosition.x, 2);

            play.Do("hold 60", "release 45");
            var cameraY = Camera.main.transform.position.y;
            play.Do("wait 1");
            var foregroundY = Play.Active("Foreground").transform.localPosition.y;
            play.Do("wait 64");
            Assert.InRange(Play.Active("DeathStain(Clone)").transform.localScale.x, 0.01f, 0.5f);
            play.Do("wait 250");
            Assert.Equal(1f, Play.Active("DeathStain(Clone)").transform.localScale.x, 3);
            Assert.NotNull(Play.Active("DeathParticles(Clone)"));
            // The foreground moves by -0.1 times the camera's travel since the death: a camera
            // that falls 10 units lifts it by 1.
            Assert.Equal(-0.1f * (Camera.main.transform.position.y - cameraY), Play.Active("Foreground").transform.localPosition.y - foregroundY, 3);

            play.Do("load 2", "wait 10", "hold 41");
            Assert.NotNull(Play.Active("Start(Clone)"));
            play.Do("release 42");
            // SonicAir shows on the release after the long hold and is cleared on the next hold,
            // as is the Start effect.
            Assert.True(Alpha("SonicAir") > 0f && Play.Active("SonicAir").transform.localPosition != Vector3.zero);
            play.Do("hold 37");
            Assert.Equal((0f, Vector3.zero), (Alpha("SonicAir"), Play.Active("SonicAir").transform.localPosition));
            Assert.Null(Play.Active("Start(Clone)"));

            play.Do("release 50", "hold 50", "release 46", "hold 47", "release 51");
            float X(string name) => Play.Active(name).transform.position.x;
            // Background0 sits 12 units right of Background2, which sits 12 right of Background.
            Assert.Equal(12f, X("Background0") - X("Background2"), 2);
            Assert.Equal(12f, X("Background2") - X("Background"), 2);
            play.Do("wait 50");
            Assert.InRange(Play.Active("Trail").GetComponent<TrailRenderer>().startWidth, 0.2f, 0.3f);
        }

        [Fact]
        public void DebugKeysFireEffectsOncePerCooldown()
        {
            var play = new Play();
            play.Do("wait 25", "key A 1");
            Assert.Equal(Vector3.zero, Label("NearMissText0").transform.position);
            play.Do("wait 25", "key H 1");
            Assert.True(Alpha("Highlight") > 0f);
            play.Do("wait 25", "key C 20");
            Assert.Equal("+1", Label("CounterText").text);
            // A second C press, of 10 frames, raises the counter to +2.
            play.Do("key C 10");
            Assert.Equal("+2", Label("CounterText").text);
        }

        [Fact]
        public void StreakWindowAndReset()
        {
            var play = new Play();
            var body = play.Scene.Player.GetComponent<PlayerBody>();
            var signals = new List<string>();
            UnityAction highlight = () => signals.Add("highlight");
            UnityAction<int> counter = total => signals.Add("+" + total);
            GameEvents.HighlightEffectSignal.AddListener(highlight);
            GameEvents.CounterEffectSignal.AddListener(counter);
            // Sets the body's motion as the coin is touched and then fires the coin event
            // directly, so the streak rules see exactly this velocity and rotation.
            void Coin(int frames, Vector2 velocity, float rotation)
            {
                play.Do("wait " + frames);
                body.Velocity = velocity;
                body.Rotation = rotation;
                GameEvents.CoinCollision.Invoke();
            }

            var fast = new Vector2(10, -10);
            Coin(40, fast, -45);
            for (int i = 0; i < 5; i++)
            {
                Coin(25, fast, -45);
            }

            Assert.Equal(new[] { "highlight", "+4", "+5", "+6", "highlight" }, signals);
            signals.Clear();
            // Traced from the expectations: the 35-frame gap ends the old streak; coins 1 and 2
            // count; the upward coin resets it; the fourth counts 1; the slow coin neither counts
            // nor resets; the sixth makes 2, so no signal yet. The two coins after make 3 and 4,
            // giving a highlight and +4.
            Coin(35, fast, -45);
            Coin(5, fast, -45);
            Coin(5, new Vector2(10, 10), 45);
            Coin(5, fast, -45);
            Coin(5, new Vector2(5, -5), -45);
            Coin(5, fast, -45);
            Assert.Empty(signals);
            Coin(5, fast, -45);
            Coin(5, fast, -45);
            GameEvents.HighlightEffectSignal.RemoveListener(highlight);
            GameEvents.CounterEffectSignal.RemoveListener(counter);
            Assert.Equal(new[] { "highlight", "+4" }, signals);
        }

        [Fact]
        public void NearMissColourCombo()
        {
            var play = new Play();
            var effect = SceneKit.Asset<NearMissEffect>("colors", new List<Color> { Yellow, Orange, Red }, "comboTimer", 1f);
            play.Do("wait 60");
            // Called back to back, GetColor cycles through the list and wraps to Yellow on the
            // fourth call.
            Assert.Equal(new[] { Yellow, Orange, Red, Yellow }, Enumerable.Range(0, 4).Select(_ => effect.GetColor()));
            play.Do("wait 45");
            // After 45 frames the cycle carries on to Orange; after 55 more it starts again at
            // Yellow, so the comboTimer of 1 has run out in between.
            Assert.Equal(Orange, effect.GetColor());
            play.Do("wait 55");
            Assert.Equal(Yellow, effect.GetColor());
        }

        [Fact]
        public void RandomPicksAndShuffle()
        {
            new Play();
            var items = new List<string> { "a", "b", "c" };
            // 100 picks must hit every item; the query is a lazy Where over the list and is picked
            // from in the same way.
            Assert.Equal(items, Enumerable.Range(0, 100).Select(_ => items.GetRandom()).Distinct().OrderBy(i => i));
            var query = items.Where(i => i != "b");
            Assert.Equal(new[] { "a", "c" }, Enumerable.Range(0, 100).Select(_ => query.GetRandom()).Distinct().OrderBy(i => i));

            var orders = new HashSet<string>();
            for (int i = 0; i < 300; i++)
            {
                var list = new List<int> { 0, 1, 2, 3 };
                list.Shuffle();
                orders.Add(string.Concat(list));
            }

            // 300 shuffles of four items must produce all 4! = 24 orders.
            Assert.Equal(24, orders.Count);
        }
    }
}

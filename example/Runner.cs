/*
 * Drives the built scene from typed commands. Most commands feed one or more frames of input to
 * EngineHost: touches, a mouse-button release or a held key. Others raise a platform event through
 * PlatformHost or click a scene button, then advance a frame. Runner keeps the frame counter and
 * the pointer between commands, so a hold without coordinates reuses the last point. Screen sums
 * up each step: the frame, GameController's state, the player's body position and every label that
 * Shows judges visible. Look and Find inspect a single named object instead.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using HFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RopeSwinger.Example
{
    /// <summary>
    /// Turns typed commands into the host's part: frames with touches and keys, and the platform's
    /// events; after each command it tells what the screen shows.
    /// </summary>
    public class Runner
    {
        private readonly GameScene scene;
        /// <summary>
        /// Starts at the screen centre and is passed with every frame, not only with touches.
        /// </summary>
        private Vector2 pointer = new Vector2(GameScene.Width / 2f, GameScene.Height / 2f);

        public Runner(GameScene scene) => this.scene = scene;

        /// <summary>
        /// Runs one command and returns the block it prints.
        /// </summary>
        public string Run(string command)
        {
            // Number throws when the word is missing (IndexOutOfRangeException) or is not an
            // integer (FormatException).
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int Number(int index) => int.Parse(words[index], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                // "hold N [X Y]" first moves the pointer, then touches there for N frames. For
                // example, "hold 3 100 200" gives Began, Stationary, Stationary at (100, 200).
                // With N of 0 the pointer still moves but no frame runs.
                case "hold":
                    if (words.Length >= 4)
                    {
                        pointer = new Vector2(Number(2), Number(3));
                    }

                    for (int i = 0; i < Number(1); i++)
                    {
                        var phase = i == 0 ? TouchPhase.Began : TouchPhase.Stationary;
                        Frame(false, null, new Touch { phase = phase, position = pointer });
                    }

                    break;
                // The release frame carries no touch, only the mouse-button-up flag. So "release
                // 0" still advances one frame, and "release 5" advances six.
                case "release":
                    Frame(true);
                    Frames(Number(1));
                    break;
                case "wait":
                    Frames(Number(1));
                    break;
                case "key":
                    // The key name must match a KeyCode member exactly, since Enum.Parse here is
                    // case-sensitive. The key is then reported held for N frames.
                    var key = Enum.Parse<KeyCode>(words[1]);
                    for (int i = 0; i < Number(2); i++)
                    {
                        Frame(false, key);
                    }

                    break;
                case "pause":
                case "resume":
                    // "pause" raises OnGamePause with true and "resume" with false. The following
                    // frame lets listeners' changes appear on the screen.
                    PlatformHost.Pause(words[0] == "pause");
                    Frames(1);
                    break;
                case "continue":
                    PlatformHost.Continue();
                    Frames(1);
                    break;
                case "skin":
                    PlatformHost.UnlockAndActivate("Skins", words[1]);
                    Frames(1);
                    break;
                case "ad-closed":
                    // Only arms the next ShowCustomRewardAd to report the ad closed early. No
                    // frame runs, so the screen printed is unchanged.
                    PlatformHost.CloseNextAdEarly();
                    break;
                case "skip":
                    Press(scene.SkipButton);
                    break;
                case "next":
                    Press(scene.SummaryButton);
                    break;
                case "ok":
                    Press(scene.TutorialButton);
                    break;
                case "load":
                    scene.Game.LoadLevel(Number(1));
                    Frames(1);
                    break;
                case "finish":
                    scene.Game.ToggleNextLevel();
                    Frames(1);
                    break;
                case "look":
                    // Returns Look's text instead of the screen and runs no frame. The remaining
                    // words are joined so that names containing spaces still match.
                    return Look(string.Join(" ", words.Skip(1)));
                case "show":
                    // Runs no frame; it only prints the current screen.
                    break;
                default:
                    return $"unknown command: {command}";
            }

            return Screen();
        }

        /// <summary>
        /// Frame, game state, the player's position and each UI text that shows, by object name.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder();
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "frame {0} | {1} | player {2}",
                                          frame, GameController.GameState,
                                          scene.Player.GetBodyPosition()));
            // Labels are listed in EngineHost.Objects order; a label that Shows rejects is left
            // out.
            foreach (var label in EngineHost.Objects.Select(o => o.GetComponent<TextMeshProUGUI>()).Where(Shows))
            {
                text.AppendLine($"  {label.name}: {label.text}");
            }

            return text.ToString().TrimEnd();
        }

        /// <summary>
        /// The scene ran its first frame as it was built.
        /// </summary>
        private int frame = 1;

        private void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// With no touches passed, params gives an empty array. With no key, an empty key array is
        /// sent, so no key is held that frame.
        /// </summary>
        private void Frame(bool mouseButtonUp = false, KeyCode? key = null, params Touch[] touches)
        {
            EngineHost.SetInput(touches, mouseButtonUp, pointer, key.HasValue ? new[] { key.Value } : new KeyCode[0]);
            EngineHost.Frame();
            frame++;
        }

        private void Press(Button button)
        {
            // An inactive button is not clicked, but a frame still passes, so "skip" or "ok" on a
            // hidden button just advances time.
            if (button.gameObject.activeInHierarchy)
            {
                button.onClick.Invoke();
            }

            Frames(1);
        }

        /// <summary>
        /// A label counts as shown only when it is active, enabled and not empty, and its alpha
        /// stays above 0.001. That alpha is its colour alpha multiplied by every CanvasGroup alpha
        /// up the parent chain. For example, alpha 1 under groups of 0.5 and 0 gives 0, so the
        /// label is hidden.
        /// </summary>
        private static bool Shows(TextMeshProUGUI label)
        {
            if (label == null || !label.isActiveAndEnabled || string.IsNullOrEmpty(label.text))
            {
                return false;
            }

            float alpha = label.color.a;
            for (var t = label.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                alpha *= group != null ? group.alpha : 1f;
            }

            return alpha > 0.001f;
        }

        /// <summary>
        /// The object of that name, or a clone of it; the active one first.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineHost.Objects.Where(o => o.name == name || o.name == name + "(Clone)")
                      .OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();

        /// <summary>
        /// The named object (the active one first): whether it is active, where it is, and what it
        /// shows.
        /// </summary>
        public static string Look(string name)
        {
            var found = Find(name);
            if (found == null)
            {
                return $"{name}: not found";
            }

            var text = new StringBuilder($"{found.name}: active {found.activeInHierarchy}, position {found.transform.position}");
            var sprite = found.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                text.Append($", sprite {sprite.sprite?.name ?? "none"}, colour {sprite.color}");
            }

            var graphic = found.GetComponent<Graphic>();
            if (graphic != null)
            {
                text.Append((graphic as Image)?.sprite != null ? $", sprite {((Image)graphic).sprite.name}" : "");
                text.Append($", colour {graphic.color}");
            }

            var label = found.GetComponent<TextMeshProUGUI>();
            if (label != null)
            {
                text.Append($", text \"{label.text}\"");
            }

            var box = found.GetComponent<BoxCollider2D>();
            if (box != null)
            {
                text.Append($", size {box.size}");
            }

            // Only particle systems on the object itself or its direct children are described;
            // deeper descendants are skipped.
            foreach (var particles in found.transform.GetComponentsInChildren<ParticleSystem>().Where(p => p.transform == found.transform || p.transform.parent == found.transform))
            {
                var start = particles.main.startColor;
                text.Append($", {particles.name} start colours {start.colorMin} to {start.colorMax}");
                var lifetime = particles.colorOverLifetime.color.gradient;
                // Lifetime colours are added only when a gradient is set for colour over lifetime.
                if (lifetime != null)
                {
                    text.Append($", lifetime colours {string.Join(" to ", lifetime.colorKeys.Select(k => k.color))}");
                }
            }

            return text.ToString();
        }
    }
}

/*
 * Builds the whole game scene in code: the camera, the stage with its presets and levels, the
 * player, UI, background effects, audio and game controllers. Each part is configured through name
 * and value pairs passed to the Add and Asset helpers. Build is the public entry point. It sets
 * the screen, creates everything beneath an inactive root, hands the letter template to the
 * platform, then activates the root and runs one frame. BuildAll calls the stage, player, UI and
 * effects builders in an order set by shared fields: the player builder fills Player, Skins, the
 * death stain and the near-miss effect, the UI builder fills the highlight effect and the tutorial
 * hand, and the effects builder reads the highlight effect and stores the particle spawner. Level
 * geometry comes from small character maps that Preset turns into walls, coins and entrance and
 * exit openings.
 */
using System.Collections.Generic;
using System.Linq;
using H.Games.Template.Tutorial;
using HFramework;
using HFramework.Utils.MinMaxRange;
using RopeSwinger.Audio;
using RopeSwinger.Configs.Templates;
using RopeSwinger.DebugUtils;
using RopeSwinger.Entities.IdleRope;
using RopeSwinger.HighlightEffect;
using RopeSwinger.Scripts.Entities;
using RopeSwinger.Scripts.Misc;
using RopeSwinger.Stage;
using RopeSwinger.Stage.Particles;
using RopeSwinger.UI;
using RopeSwinger.UI.HighScoreText;
using RopeSwinger.UI.LevelStreakText;
using RopeSwinger.UI.TutorialScreen;
using RopeSwinger.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static RopeSwinger.Example.SceneKit;
using PlayerTrail = RopeSwinger.PlayerTrail;

namespace RopeSwinger.Example
{
    /// <summary>
    /// The game's scene, built in code as the editor would hold it, with blank placeholder art.
    /// </summary>
    public class GameScene
    {
        /// <summary>
        /// Screen size in pixels, portrait. It is passed to EngineHost.SetScreen and reused for the
        /// full-screen canvas, the near-miss pool and the tutorial veil.
        /// </summary>
        public const int Width = 1080;
        public const int Height = 1920;
        /// <summary>
        /// A notch at the top and a home bar at the bottom.
        /// </summary>
        public static readonly Rect SafeArea = new Rect(0, 80, 1080, 1760);

        /// <summary>
        /// Handles to built objects, filled while BuildAll runs, so a caller of Build can reach the
        /// controller, player, stage and three buttons. SummaryButton and TutorialButton receive
        /// CloseWindowButton instances, so that type is a Button.
        /// </summary>
        public GameController Game;
        public PlayerBehaviour Player;
        public StageCreator Stage;
        public Button SkipButton;
        public Button SummaryButton;
        public Button TutorialButton;

        /// <summary>
        /// Disabled container for templates: wall tile, every preset, the death effects, the star,
        /// the coin particle and the letter. Because it is inactive, its children get no Unity
        /// updates of their own.
        /// </summary>
        private Transform prefabs;

        /// <summary>
        /// Builds the scene under an inactive root, starts the platform (with its save file, if
        /// any), then activates the scene.
        /// </summary>
        public static GameScene Build(string saveFile = null)
        {
            // The screen and safe area are set before any scene object is created.
            EngineHost.SetScreen(Width, Height, SafeArea);
            var scene = new GameScene();
            var root = new GameObject("Scene");
            // The root stays inactive while components are added and their fields filled. In
            // Unity, none of them receives Awake or OnEnable until the root is activated below, by
            // which time every reference is wired.
            root.SetActive(false);
            var letter = scene.BuildAll(root.transform);
            // The platform is started with the letter template returned by BuildAll, while the
            // root is still inactive.
            PlatformHost.Start(saveFile, letter);
            root.SetActive(true);
            // One frame runs after activation. Only then are the background stars started, through
            // the spawner that BuildEffects stored in particleSpawner.
            EngineHost.Frame();
            // Wired in the editor: the background stars start with the scene.
            scene.particleSpawner.StartAllParticles();
            return scene;
        }

        private GameObject BuildAll(Transform root)
        {
            // Prefabs is created and disabled first because the builders below place templates
            // under it.
            prefabs = Node("Prefabs", root).transform;
            prefabs.gameObject.SetActive(false);

            // The camera sits at z = -10, in front of the stage at z = 0. An orthographic size of
            // 8 gives a view 16 world units tall, which is 9 units wide at the 1080 by 1920
            // screen.
            var cameraObject = Node("Main Camera", root, new Vector3(0, 0, -10), "MainCamera");
            var camera = Add<Camera>(cameraObject);
            camera.orthographicSize = 8f;
            Add<World>(cameraObject, "mainCamera", camera);

            // The order matters. BuildPlayer sets Player, Skins, deathStain and nearMissEffect.
            // BuildUi reads Skins and sets highlightEffect and tutorialHand. BuildEffects reads
            // highlightEffect, so running it before BuildUi would pass a null effect to
            // HighlightView.
            var stage = BuildStage(root, cameraObject.transform);
            var player = BuildPlayer(root, cameraObject.transform);
            var ui = BuildUi(root, player);
            BuildEffects(root, cameraObject.transform, player);

            // The camera controller is added only after the player exists because it takes the
            // player's transform. GameController later fetches it back with GetComponent.
            Add<CameraController>(cameraObject, "target", player.transform);
            var audio = Node("Audio", root);
            // One blank AudioClip is made per AudioClipEvent name, named after that member. The
            // clip array therefore has as many entries as the enum has names.
            Add<AudioController>(audio, "audioSource", Add<AudioSource>(audio),
                                 "clips", System.Enum.GetNames(typeof(AudioClipEvent)).Select(n => new AudioClip { name = n }).ToArray());
            // The coin particle template lives under the disabled Prefabs node and is handed to
            // PrefabFactory.
            Add<PrefabFactory>(Node("PrefabFactory", root), "CoinParticle",
                               Add<CoinCollectedParticle>(Node("CoinParticle", prefabs)));

            // GameController is wired after all four builders because it takes Player, Stage,
            // Skins, tutorialHand and deathStain, which they fill. The death strains entity is
            // created just before it.
            var strains = Add<PlayerDeathStrains>(Node("DeathStrains", root));
            Game = Add<GameController>(Node("GameController", root),
                                       "player", Player, "stage", Stage,
                                       "gameplayCamera", cameraObject.GetComponent<CameraController>(),
                                       "uiContext", ui, "skinConfig", Skins,
                                       "tutorialBehaviour", tutorialHand,
                                       "gameOverIdleTime", 1f, "finishAnimTime", 2f,
                                       "playerDeathStain", deathStain, "playerDeathStrainsEntity", strains,
                                       "minDeathsToDisplaySkipButton", 2,
                                       "baseLevelBonusMultiplier", 2f, "levelStreakMultiplier", 0.1f);
            // Tutorial settings: a 0.25 time scale for slow motion, four steps to pass, and the
            // two hint strings.
            Add<TutorialController>(Node("TutorialController", root), "player", player.transform,
                                    "distanceToTrigger", 3f, "slowMotionTimeScale", 0.25f, "stepsToPassTutorial", 4,
                                    "swingText", "hold to swing", "releaseText", "let go to fly");
            // EffectsTest gets the same NearMissEffect asset instance as the NearMissTrigger built
            // in BuildPlayer.
            Add<EffectsTest>(Node("EffectsTest", root), "cooldown", 0.5f, "effect", nearMissEffect);

            // The letter template is tagged Letter, has a trigger collider and sits under the
            // disabled Prefabs node. It is returned so Build can pass it to PlatformHost.Start.
            var letter = Node("Letter", prefabs, default, "Letter");
            Add<SpriteRenderer>(letter).sprite = Art("letter");
            Add<BoxCollider2D>(letter).isTrigger = true;
            Add<LetterQuestAsset>(letter);
            return letter;
        }

        // ############################################################################
        // ############################ STAGE #########################################

        public SkinConfig Skins;
        /// <summary>
        /// These three fields are filled by BuildPlayer and BuildUi, then read by BuildAll when
        /// wiring GameController and EffectsTest. They stay null until those builders have run.
        /// </summary>
        private PlayerDeathStain deathStain;
        private TutorialBehaviour tutorialHand;
        private NearMissEffect nearMissEffect;

        private GameObject BuildStage(Transform root, Transform cameraTransform)
        {
            var stageObject = Node("Stage", root);
            var wallPrefab = WallTile(prefabs);

            // Start and Finish are added first, so the map presets begin at index 2. levelOne
            // below relies on this to pick Meadow (index 2) and Hollow (index 3).
            var presets = new List<PresetView>
            {
                Preset("Start", 0, StartMap, entrance: (0, 12)),
                Preset("Finish", 0, FinishMap, exit: (2, 8)),
            };
            var groups = new Dictionary<DifficultyLevel, List<PresetView>>();
            // Each map preset gets a difficulty one above its enum value, whereas Start and Finish
            // are passed 0. Presets are also bucketed by their enum difficulty for the groups
            // below.
            foreach (var (name, difficulty, map) in LevelPresets)
            {
                var view = Preset(name, (int)difficulty + 1, map);
                presets.Add(view);
                // A bucket is created the first time a difficulty appears. With the maps here,
                // every difficulty has at least one preset: SuperEasy has two (Meadow, Hollow),
                // Easy has two (Ledge, Pillar), and Medium, Hard and VeryHard have one each.
                if (!groups.ContainsKey(difficulty))
                {
                    groups[difficulty] = new List<PresetView>();
                }

                groups[difficulty].Add(view);
            }

            // Group indexes the dictionary directly, so a difficulty with no preset would throw
            // KeyNotFoundException while the repository is being built.
            PresetGroup Group(DifficultyLevel d) => Asset<PresetGroup>("DifficultyLevel", d, "PresetViews", groups[d]);
            // The repository receives every preset plus one group per difficulty. The
            // SuperHardGroup slot receives the VeryHard bucket.
            var repository = Add<PresetRepository>(stageObject, "PresetViews", presets,
                                                   "SuperEasyGroup", Group(DifficultyLevel.SuperEasy),
                                                   "EasyGroup", Group(DifficultyLevel.Easy),
                                                   "MediumGroup", Group(DifficultyLevel.Medium),
                                                   "HardGroup", Group(DifficultyLevel.Hard),
                                                   "SuperHardGroup", Group(DifficultyLevel.VeryHard));
            // The one hand-made level is number 1, SuperEasy, with its difficulty stored as an
            // int. It is built from presets[2] and presets[3], which are Meadow and Hollow.
            var levelOne = Asset<LevelView>("LevelNumber", 1, "DifficultyLevel", (int)DifficultyLevel.SuperEasy,
                                            "Presets", new List<PresetView> { presets[2], presets[3] });
            var levels = Add<LevelRepository>(stageObject, "LevelViews", new List<LevelView> { levelOne });

            // Each random-level entry pairs a level difficulty with three preset difficulties. For
            // example, medium lists Easy, Medium, Medium: one step below its own level and two at
            // it.
            RandomLevelsPresetData Setup(DifficultyLevel level, params DifficultyLevel[] presetsDifficulty) =>
                Asset<RandomLevelsPresetData>("levelDifficulty", level, "presetsDifficulty", presetsDifficulty.ToList());
            var randomSetup = Asset<RandomLevelSetup>(
                "veryEasy", Setup(DifficultyLevel.SuperEasy, DifficultyLevel.SuperEasy, DifficultyLevel.SuperEasy, DifficultyLevel.Easy),
                "easy", Setup(DifficultyLevel.Easy, DifficultyLevel.SuperEasy, DifficultyLevel.Easy, DifficultyLevel.Easy),
                "medium", Setup(DifficultyLevel.Medium, DifficultyLevel.Easy, DifficultyLevel.Medium, DifficultyLevel.Medium),
                "hard", Setup(DifficultyLevel.Hard, DifficultyLevel.Medium, DifficultyLevel.Hard, DifficultyLevel.Hard),
                "veryHard", Setup(DifficultyLevel.VeryHard, DifficultyLevel.Hard, DifficultyLevel.VeryHard, DifficultyLevel.VeryHard));

            // The finish line is tagged FinishLine and has a trigger collider that is also handed
            // to the FinishLine component.
            var finishObject = Node("FinishLine", stageObject.transform, default, "FinishLine");
            var finishCollider = Add<BoxCollider2D>(finishObject);
            finishCollider.isTrigger = true;
            var finishLine = Add<FinishLine>(finishObject, "boxCollider", finishCollider);
            // The vortex holds inner and outer particle systems as children and uses an alpha of
            // 0.8.
            var vortexObject = Node("Vortex", stageObject.transform);
            var finishVortex = Add<FinishVortex>(vortexObject);
            Add<ParticleSystem>(Node("VortexInner", vortexObject.transform));
            Add<ParticleSystem>(Node("VortexOuter", vortexObject.transform));
            Add<Vortex>(vortexObject, "alphaValue", 0.8f);

            // The StageCreator's initialPresetName and finalPresetName carry the same strings
            // given to the Start and Finish presets above. It also gets a letter quest with
            // minLevel 3 and levelStepToUnlockNext 4, and a theme change frequency of 5.
            Stage = Add<StageCreator>(stageObject, "initialPresetName", "Start", "finalPresetName", "Finish",
                                      "levelRepository", levels, "presetRepository", repository,
                                      "initialHorizontalOffset", -1, "finishLine", finishLine,
                                      "finishVortex", finishVortex, "wallPrefab", wallPrefab,
                                      "finishVortexOffset", 4f, "levelThemes", Themes(),
                                      "letterQuestConfig", Asset<CustomLetterQuest>("minLevel", 3, "levelStepToUnlockNext", 4),
                                      "randomLevelSetup", randomSetup, "themeChangeFrequency", 5);

            // The segment switcher is a child of the camera, so it moves with the view. Its
            // trigger is 1 unit wide and 40 tall, well beyond the 16-unit view height. The
            // kinematic Rigidbody2D is there because Unity 2D reports trigger contacts only when
            // at least one side has a body.
            var switcher = Node("StageSegmentSwitcher", cameraTransform);
            Add<BoxCollider2D>(switcher, "isTrigger", true).size = new Vector2(1, 40);
            Add<Rigidbody2D>(switcher).isKinematic = true;
            Add<StageSegmentSwitcher>(switcher, "presetRepository", repository);
            return stageObject;
        }

        /// <summary>
        /// Three themes are built with i from 0 to 2, and art names tile-1 to tile-3, and so on.
        /// Colours shift with i; for the third theme (i = 2), the lava start colour is (1, 0.6, 0),
        /// the lava end colour (0.5, 0, 0.4), the waves colour (0.2, 0.4, 1), vortex one (0.5, 0,
        /// 0.4) and vortex two (0.4, 1, 1).
        /// </summary>
        private static List<LevelThemeData> Themes() =>
            new[] { LevelThemeType.ThemeOne, LevelThemeType.ThemeTwo, LevelThemeType.ThemeThree }
                .Select((type, i) => Asset<LevelThemeData>(
                            "ThemeType", type, "Tile", Art($"tile-{i + 1}"),
                            "Background", Art($"background-{i + 1}", 12, 20),
                            "Foreground", Art($"foreground-{i + 1}"), "Water", Art($"water-{i + 1}"),
                            "LavaParticlesStartColor", new Color(1, 0.3f * i, 0), "LavaParticlesEndColor", new Color(0.5f, 0, 0.2f * i),
                            "WavesColor", new Color(0.1f * i, 0.4f, 1), "VortexColorOne", new Color(0.5f, 0, 1 - 0.3f * i),
                            "VortexColorTwo", new Color(0.2f * i, 1, 1)))
                .ToList();

        /// <summary>
        /// Builds one sliced one-by-one wall tile, tagged Obstacle and with a solid collider. It
        /// serves both as StageCreator's wall template under Prefabs and as each '#' cell inside a
        /// preset.
        /// </summary>
        private static SpriteRenderer WallTile(Transform parent)
        {
            var tile = Node("Wall", parent, default, "Obstacle");
            var renderer = Add<SpriteRenderer>(tile);
            renderer.sprite = Art("tile");
            renderer.drawMode = SpriteDrawMode.Sliced;
            renderer.size = Vector2.one;
            Add<BoxCollider2D>(tile);
            Add<Wall>(tile);
            return renderer;
        }

        /// <summary>
        /// A preset from its map: '#' wall, 'o' coin, 'S' super coin. Rows count downward; the
        /// entrance and exit are the open rows of the first and last columns unless given.
        /// </summary>
        private PresetView Preset(string name, int difficulty, string[] map, (int row, int height)? entrance = null,
                                  (int row, int height)? exit = null)
        {
            // The preset root is created under the disabled Prefabs node, and every wall and coin
            // of the map becomes its child.
            var presetObject = Node(name, prefabs);
            // coins counts ordinary and super coins alike. Meadow has seven 'o' and gives 7;
            // Hollow has four 'o' and one 'S' and gives 5.
            int coins = 0;
            for (int row = 0; row < map.Length; row++)
            {
                for (int col = 0; col < map[row].Length; col++)
                {
                    // Column maps to x and row to negative y, one world unit per cell, so row 5,
                    // column 4 sits at local (4, -5). Any character other than '#', 'o' and 'S'
                    // places nothing.
                    var at = new Vector3(col, -row);
                    switch (map[row][col])
                    {
                        case '#':
                            WallTile(presetObject.transform).transform.localPosition = at;
                            break;
                        case 'o':
                            var coin = Node("Coin", presetObject.transform, at, "Coin");
                            Add<SpriteRenderer>(coin).sprite = Art("coin");
                            // Ordinary coins get a 0.8 by 0.8 trigger, slightly smaller than the
                            // cell. Super coins keep the collider's default size.
                            Add<BoxCollider2D>(coin, "isTrigger", true).size = new Vector2(0.8f, 0.8f);
                            Add<Coin>(coin, "pivotOffset", Vector2.zero);
                            coins++;
                            break;
                        case 'S':
                            var superCoin = Node("SuperCoin", presetObject.transform, at, "SuperCoin");
                            Add<SpriteRenderer>(superCoin).sprite = Art("super-coin");
                            Add<BoxCollider2D>(superCoin, "isTrigger", true);
                            // Four arrows sit one unit from the super coin's centre, rotated by 0,
                            // 90, 180 and 270 degrees: right, up, left and down.
                            var arrows = Enumerable.Range(0, 4).Select(i =>
                            {
                                var arrow = Add<SpriteRenderer>(Node("Arrow", superCoin.transform, Quaternion.Euler(0, 0, 90 * i) * Vector3.right));
                                arrow.sprite = Art("arrow");
                                return arrow;
                            }).ToList();
                            Add<SuperCoin>(superCoin, "arrows", arrows, "pivotOffset", Vector2.zero,
                                           "fadeInTime", 0.1f, "fadeOutTime", 0.1f, "toggleTime", 0.2f);
                            coins++;
                            break;
                    }
                }
            }

            (int, int) Opening(int col)
            {
                // Opening collects the rows whose cell in the given column is not a wall and
                // returns the first such row with their count. First throws if the whole column is
                // wall, which is why Start (first column all '#') and Finish (last column all '#')
                // pass entrance and exit explicitly. For Meadow, rows 2 to 9 are open at both
                // ends, giving (2, 8); Gate's last column is open on rows 1 to 8, giving exit (1,
                // 8).
                var open = Enumerable.Range(0, map.Length).Where(r => map[r][col] != '#').ToList();
                return (open.First(), open.Count);
            }

            // An explicit entrance or exit replaces the computed opening for that side only.
            var (entranceRow, entranceHeight) = entrance ?? Opening(0);
            var (exitRow, exitHeight) = exit ?? Opening(map[0].Length - 1);
            // Size takes its width from the first row and its height from the row count, so (16,
            // 12), or (16, 13) for Teeth. All positions are grid cells with rows counted downward.
            // The respawn row is the middle of the entrance by integer division: entrance (2, 8)
            // gives 2 + 8 / 2 = 6.
            return Add<PresetView>(presetObject, "Size", new Vector2Int(map[0].Length, map.Length),
                                   "EntrancePosition", new Vector2Int(0, entranceRow),
                                   "ExitPosition", new Vector2Int(map[0].Length - 1, exitRow),
                                   "RespawnPosition", new Vector2Int(0, entranceRow + entranceHeight / 2),
                                   "EntranceHeight", entranceHeight, "ExitHeight", exitHeight,
                                   "Difficulty", difficulty, "Coins", coins);
        }

        // ############################################################################
        // ############################ PLAYER ########################################

        private GameObject BuildPlayer(Transform root, Transform cameraTransform)
        {
            // The idle rope swings within -12 to 12 degrees at speed 0.4, along a linear curve
            // from (0, 0) to (1, 1).
            var idleRope = Node("IdleRope", root);
            var idle = Add<IdleRopeBehaviour>(idleRope, "rotationRange", new MinMaxFloat(-12, 12), "speed", 0.4f,
                                              "animationCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));

            var playerObject = Node("Player", root, default, "Player");
            // PlayerBody tuning. The velocity limits are min and max pairs: 3 to 10 horizontally
            // and -10 to 10 vertically. Release velocity is scaled by (1, 1.1).
            var body = Add<PlayerBody>(playerObject, "gravitationStrength", 1250f, "horizontalStrength", 1f,
                                       "launchStrength", 6f, "maxAngularVelocity", 200f,
                                       "horizontalVelocityLimits", new MinMaxFloat(3, 10),
                                       "verticalVelocityLimits", new MinMaxFloat(-10, 10),
                                       "releaseVelocityAdjustment", new Vector2(1, 1.1f),
                                       "originalScale", Vector3.one, "percentOfMaxVelocity", 0.8f);
            Add<SpriteRenderer>(playerObject);
            // The player's Rigidbody2D is kinematic, so Unity physics does not move it by forces.
            // Its 0.6 box collider is smaller than a one-unit wall cell.
            Add<Rigidbody2D>(playerObject).isKinematic = true;
            Add<BoxCollider2D>(playerObject).size = new Vector2(0.6f, 0.6f);
            var line = Add<LineRenderer>(playerObject);
            Add<RopePresenter>(playerObject, "lineRenderer", line);
            var gun = Add<RopeGun>(playerObject, "shootAngle", 60f);

            // The trail and shoot particles are children of the player, so they follow it without
            // extra code.
            var trailObject = Node("Trail", playerObject.transform);
            var trailRenderer = Add<TrailRenderer>(trailObject);
            trailRenderer.startWidth = 0.5f;
            var trail = Add<PlayerTrail>(trailObject, "trailRenderer", trailRenderer);
            var shootObject = Node("ShootParticles", playerObject.transform);
            var shoot = Add<PlayerShootParticles>(shootObject, "particles", Add<ParticleSystem>(shootObject));

            // The death burst and death stain are templates under the disabled Prefabs node.
            // deathStain is kept in a field because GameController receives the same instance.
            var deathParticles = Node("DeathParticles", prefabs);
            var burst = Node("Burst", deathParticles.transform);
            Add<ParticleSystemRenderer>(burst);
            var death = Add<PlayerDeathParticles>(deathParticles, "lifeTime", 1f, "disable", false,
                                                  "playerRepresentationParticles", Add<ParticleSystem>(burst));
            var stain = Node("DeathStain", prefabs);
            Add<SpriteRenderer>(stain).sprite = Art("stain");
            deathStain = Add<PlayerDeathStain>(stain, "appearanceTime", 0.3f);

            // PlayerBehaviour ties the body, rope gun, idle rope, death effects, shoot particles
            // and trail together. It uses a 0.3 shoot cooldown, 360 rotationDelta and a
            // superCoinValue of 5.
            Player = Add<PlayerBehaviour>(playerObject, "body", body, "ropeGun", gun, "idleRope", idle,
                                          "deathParticlesEffect", death, "deathStainEffect", deathStain,
                                          "shootParticles", shoot, "trail", trail, "rotationDelta", 360f,
                                          "shootCooldown", 0.3f, "superCoinValue", 5);

            // The sonic-air sprite fades between fully transparent white and white at 0.8 alpha.
            var sonic = Node("SonicAir", playerObject.transform);
            Add<SonicAirEffect>(sonic, "spriteRenderer", Add<SpriteRenderer>(sonic), "player", Player,
                                "emptyColor", new Color(1, 1, 1, 0), "fullColor", new Color(1, 1, 1, 0.8f),
                                "fadeInDuration", 0.2f, "fadeOutDuration", 0.3f, "shakeEffectDuration", 1f);

            // A single NearMissEffect asset with three colours, yellow, orange and red, and a 1.5
            // combo timer. The trigger below and EffectsTest in BuildAll both receive this
            // instance.
            nearMissEffect = Asset<NearMissEffect>("colors", new List<Color> { new Color(1, 1, 0), new Color(1, 0.5f, 0), new Color(1, 0, 0) },
                                                   "comboTimer", 1.5f);
            // The near-miss trigger is placed under root, not the player, and is given the
            // player's transform as follow. Its 2 by 2 trigger has a kinematic body for the same
            // reason as the segment switcher.
            var nearMiss = Node("NearMissTrigger", root);
            Add<BoxCollider2D>(nearMiss, "isTrigger", true).size = new Vector2(2f, 2f);
            Add<Rigidbody2D>(nearMiss).isKinematic = true;
            Add<NearMissTrigger>(nearMiss, "follow", playerObject.transform, "nearMissEffect", nearMissEffect,
                                 "offset", 0.5f, "testAngles", new List<float> { 45, 90, 135 });
            // The coin rampage data asks for 3 coins with at most 0.6 between collections.
            Add<CoinRampageEffect>(Node("CoinRampage", root), "body", body,
                                   "data", Asset<CoinRampageData>("maxTimeBetweenCollection", 0.6f, "coinsRequiredToTrigger", 3));

            // Three skins, i from 0 to 2, with rope widths 0.1, 0.15 and 0.2. Skins must be set
            // here because BuildUi (shop icon) and BuildAll (GameController) read it after this
            // method returns.
            var skins = Enumerable.Range(0, 3).Select(i => Asset<SkinData>(
                                                          "Character", Art($"skin-{i}"), "Rope", Art($"rope-{i}"),
                                                          "RopeWidth", 0.1f + 0.05f * i)).ToArray();
            Skins = Asset<SkinConfig>("Skins", skins);
            return playerObject;
        }

        // ############################################################################
        // ############################ EFFECTS #######################################

        private void BuildEffects(Transform root, Transform cameraTransform, GameObject player)
        {
            // The parallax layer is a camera child holding three background tiles. The middle one
            // is named Background and the others Background0 and Background2.
            var parallax = Node("Parallax", cameraTransform);
            var backgrounds = Enumerable.Range(0, 3).Select(i =>
            {
                var tile = Node(i == 1 ? "Background" : $"Background{i}", parallax.transform);
                var renderer = Add<SpriteRenderer>(tile);
                renderer.sprite = Art("background", 12, 20);
                Add<Background>(tile);
                return renderer;
            }).ToList();
            Add<HorizontalParallaxEffect>(parallax, "horizontalSpeed", 0.2f, "scaleExtension", 1.1f, "backgrounds", backgrounds);

            // The foreground and water layers are camera children at 7 and 8 units below its
            // centre, so they move with the view. The foreground scrolls vertically at 0.1.
            var front = Node("ForegroundLayer", cameraTransform, new Vector3(0, -7, 0));
            var foreground = Node("Foreground", front.transform);
            Add<SpriteRenderer>(foreground).sprite = Art("foreground");
            Add<Foreground>(foreground);
            Add<VerticalParallaxEffect>(front, "verticalSpeed", 0.1f, "sprites", new List<Transform> { foreground.transform });

            var waterLayer = Node("WaterLayer", cameraTransform, new Vector3(0, -8, 0));
            var water = Node("Water", waterLayer.transform);
            Add<SpriteRenderer>(water).sprite = Art("water");
            Add<Water>(water);
            var wave = Node("Wave", waterLayer.transform);
            Add<SpriteRenderer>(wave).sprite = Art("wave");
            Add<Wave>(wave, "alphaValue", 0.6f);
            // Only the wave is scrolled, at speed 0.5 with direction -1.
            Add<HorizontalScroll>(waterLayer, "speed", 0.5f, "direction", -1, "instances", new List<Transform> { wave.transform });
            var lava = Node("LavaParticles", waterLayer.transform);
            Add<LavaParticles>(lava, "particles", Add<ParticleSystem>(lava));

            // The star template goes under Prefabs. The spawner uses the camera as its spawn
            // reference with gaps of 0.5 to 1.5. It is stored so Build can start it after the
            // first frame.
            var star = Node("Star", prefabs);
            Add<SpriteRenderer>(star).sprite = Art("star");
            var starPrefab = Add<StarParticle>(star, "lifeTime", 3f, "disable", true, "speed", 2f);
            var spawner = Add<ParticleSpawner>(Node("ParticleSpawner", root), "spawnReference", cameraTransform,
                                               "backgroundStar", starPrefab,
                                               "backgroundStarTimeSpan", new MinMaxFloat(0.5f, 1.5f), "offset", 1f);
            particleSpawner = spawner;

            // The flash sits at local z = 5 under the camera at z = -10, so at world z = -5,
            // between the camera and the stage. It starts as fully transparent white and uses the
            // highlight effect created in BuildUi.
            var highlight = Node("Highlight", cameraTransform, new Vector3(0, 0, 5));
            var flash = Add<SpriteRenderer>(highlight);
            flash.color = new Color(1, 1, 1, 0);
            Add<HighlightView>(highlight, "image", flash, "effect", highlightEffect);
        }

        /// <summary>
        /// Set by BuildEffects and BuildUi respectively, and null before those run. Build reads
        /// particleSpawner and BuildEffects reads highlightEffect.
        /// </summary>
        private ParticleSpawner particleSpawner;
        private RopeSwinger.HighlightEffect.HighlightEffect highlightEffect;

        // ############################################################################
        // ############################ UI ############################################

        private UiContext BuildUi(Transform root, GameObject player)
        {
            // The canvas is the full screen size. An EventSystem is added because Unity UI buttons
            // receive no input without one.
            var canvas = UiNode("Canvas", root, Vector2.zero, new Vector2(Width, Height)).transform;
            Add<EventSystem>(Node("EventSystem", root));
            // counterData is shared by the streak view and the counter view. highlightEffect is
            // shared by the two highlight text views here and HighlightView in BuildEffects.
            var counterData = Asset<CounterEffectData>("inTime", 0.2f, "outTime", 0.5f);
            highlightEffect = Asset<RopeSwinger.HighlightEffect.HighlightEffect>(
                "inTime", 0.2f, "outTime", 0.6f, "topValue", 0.7f, "wordBank", new List<string> { "awesome!", "rampage!", "unstoppable!" });

            var topBar = UiNode("TopBar", canvas, new Vector2(540, 1840), new Vector2(1080, 160));
            // TopBarSafeAreaView is given the top bar's own transform as its rectTransform.
            Add<TopBarSafeAreaView>(topBar, "rectTransform", topBar.transform);
            var progress = UiNode("LevelProgress", topBar.transform, Vector2.zero, new Vector2(800, 100));
            var group = Add<CanvasGroup>(progress);
            // The progress background is 600 wide. The indicator starts with zero width at x =
            // -300, half that width from the centre.
            var bar = Add<LevelProgressBar>(progress, "background", Image("ProgressBackground", progress.transform, Vector2.zero, new Vector2(600, 20)),
                                            "indicator", Image("ProgressIndicator", progress.transform, new Vector2(-300, 0), new Vector2(0, 20)));
            // The current and next level texts sit 360 to either side of the progress group's
            // centre.
            var progressText = Add<LevelProgressText>(progress, "currentLevelText", Text("LevelText", progress.transform, new Vector2(-360, 0)),
                                                      "nextLevelText", Text("NextLevelText", progress.transform, new Vector2(360, 0)));
            var progressGroup = Add<LevelProgressGroup>(progress, "group", group, "progressBar", bar, "progressText", progressText);

            var score = UiNode("Score", canvas, new Vector2(540, 1650), new Vector2(600, 120));
            Add<ScoreTextController>(score, "view", TextView<ScoreTextView>("ScoreText", score.transform),
                                     "fadeInTime", 0.3f, "gainAnimationTime", 1f);
            var best = UiNode("BestScore", canvas, new Vector2(540, 1550), new Vector2(600, 80));
            Add<HighScoreTextController>(best, "view", TextView<HighScoreTextView>("BestScoreText", best.transform), "fadeOutTime", 0.5f);
            var streak = UiNode("LevelStreak", canvas, new Vector2(540, 1200), new Vector2(600, 80));
            var streakView = TextView<LevelStreakTextView>("LevelStreakText", streak.transform);
            // TextView<T> fills only rectTransform and text, so the streak view's data is set
            // separately to the shared counter data.
            Set(streakView, "data", counterData);
            Add<LevelStreakTextController>(streak, "view", streakView);

            var counter = UiNode("Counter", canvas, new Vector2(540, 1100), new Vector2(600, 80));
            // The counter view receives its own rect, a centred text and the shared counter data.
            Add<CounterEffectView>(counter, "rectTransform", counter.transform,
                                   "text", Text("CounterText", counter.transform, Vector2.zero), "data", counterData);
            Add<HighlightTextEffectView>(UiNode("HighlightWord", canvas, new Vector2(540, 1000), new Vector2(600, 80)),
                                         "text", Text("HighlightText", canvas, new Vector2(540, 1000)), "effect", highlightEffect);
            Add<NewHighlightTextEffect>(UiNode("NewHighlightWord", canvas, new Vector2(540, 900), new Vector2(600, 80)),
                                        "standard", Text("HighlightWord", canvas, new Vector2(540, 900)),
                                        "shadow", Text("HighlightShadow", canvas, new Vector2(540, 900)), "effect", highlightEffect);

            // The near-miss pool covers the whole canvas and holds three prebuilt views. Each view
            // fades in over 0.1, out over 0.3, animates for 0.8, starts transparent and draws from
            // the same three sentences.
            var nearMissPool = UiNode("NearMissPool", canvas, Vector2.zero, new Vector2(Width, Height));
            var views = Enumerable.Range(0, 3).Select(i =>
            {
                var viewObject = UiNode($"NearMiss{i}", nearMissPool.transform, Vector2.zero, new Vector2(400, 80));
                var label = Text($"NearMissText{i}", viewObject.transform, Vector2.zero);
                return Add<NearMissView>(viewObject, "effectText", label, "rect", viewObject.transform,
                                         "sentences", new List<string> { "close one!", "near miss!", "phew!" },
                                         "fadeInTime", 0.1f, "fadeOutTime", 0.3f, "animationTime", 0.8f,
                                         "startColor", new Color(1, 1, 1, 0));
            }).ToList();
            Add<NearMissPool>(nearMissPool, "rectTransform", nearMissPool.transform, "views", views);

            var shop = UiNode("ShopIcon", canvas, new Vector2(980, 200), new Vector2(120, 120));
            var shopIcon = Image("ShopIconImage", shop.transform, Vector2.zero, new Vector2(120, 120), true);
            // The shop icon is tied to the Skins category and to the skin config built in
            // BuildPlayer.
            Add<ShopAnimatedIcon>(shop, "itemCategory", "Skins", "skinConfig", Skins, "rect", shopIcon.rectTransform, "icon", shopIcon);

            var skip = UiNode("SkipButton", canvas, new Vector2(540, 400), new Vector2(400, 150));
            Image("SkipButtonImage", skip.transform, Vector2.zero, new Vector2(400, 150), true);
            // The raw Button is exposed through SkipButton, and SkipLevelButton wraps it for
            // UiContext.
            SkipButton = Add<Button>(skip);
            var skipButton = Add<SkipLevelButton>(skip, "button", SkipButton);
            Text("SkipText", skip.transform, Vector2.zero, "skip level");

            // BuildSummary and BuildTutorialWindow also set SummaryButton and TutorialButton as
            // they run.
            var summary = BuildSummary(canvas);
            var veil = BuildTutorialWindow(canvas);

            // The tutorial hand loops a one-second clip named tap. TutorialBehaviour fades the
            // hand image and hint text over 0.5. The behaviour is stored in tutorialHand for
            // GameController.
            var handObject = UiNode("TutorialHand", canvas, new Vector2(540, 700), new Vector2(200, 200));
            var hand = Image("Hand", handObject.transform, Vector2.zero, new Vector2(150, 150));
            var hint = Text("TutorialText", handObject.transform, new Vector2(0, -150));
            Add<Animation>(handObject).clip = new AnimationClip { name = "tap", length = 1f, wrapMode = WrapMode.Loop };
            tutorialHand = Add<TutorialBehaviour>(handObject, "text", hint, "fadeTime", 0.5f,
                                                  "tutorialComponents", new List<MaskableGraphic> { hand, hint });

            // UiContext is a zero-size node that gathers the summary window, tutorial veil, level
            // progress group and skip button.
            return Add<UiContext>(UiNode("UiContext", canvas, Vector2.zero, Vector2.zero),
                                  "summaryWindow", summary, "tutorialScreenVeil", veil,
                                  "levelProgressGroup", progressGroup, "skipLevelButton", skipButton);
        }

        /// <summary>
        /// Creates a text object and adds the view component T to that same object, passing the
        /// label and its rectTransform.
        /// </summary>
        private static T TextView<T>(string name, Transform parent) where T : TextView
        {
            var label = Text(name, parent, Vector2.zero);
            return Add<T>(label.gameObject, "rectTransform", label.rectTransform, "text", label);
        }

        private SummaryWindow BuildSummary(Transform canvas)
        {
            // The summary window starts inactive.
            var window = UiNode("SummaryWindow", canvas, new Vector2(540, 960), new Vector2(900, 1000));
            window.SetActive(false);
            // Each row's node sits at (0, y), but its text and icon are parented to the window
            // directly, with the text 60 to the right and the icon 300 to the left. The rows are
            // placed at y = 150, 0 and -150.
            IconTextGroup Row(string name, float y) =>
                Add<IconTextGroup>(UiNode(name, window.transform, new Vector2(0, y), new Vector2(700, 100)),
                                   "text", Text(name + "Text", window.transform, new Vector2(60, y)),
                                   "icon", Image(name + "Icon", window.transform, new Vector2(-300, y), new Vector2(80, 80)));

            var buttonObject = UiNode("NextButton", window.transform, new Vector2(0, -350), new Vector2(400, 150));
            Image("NextButtonImage", buttonObject.transform, Vector2.zero, new Vector2(400, 150), true);
            // The next button is a CloseWindowButton, also exposed through SummaryButton.
            var okButton = Add<HFramework.Windows.CloseWindowButton>(buttonObject);
            SummaryButton = okButton;
            // Blank art for the coin, death and time icons of the summary rows.
            var data = Asset<SummaryWindowData>("coinIcon", Art("coin-icon"), "deathIcon", Art("death-icon"), "timeIcon", Art("time-icon"));
            return Add<SummaryWindow>(window, "data", data, "titleText", Text("SummaryTitle", window.transform, new Vector2(0, 350)),
                                      "collectedCoinsGroup", Row("CoinsRow", 150), "deathCountGroup", Row("AttemptsRow", 0),
                                      "levelTimeGroup", Row("TimeRow", -150),
                                      "closeButtonText", Text("NextButtonText", buttonObject.transform, Vector2.zero),
                                      "okButton", okButton, "idleAnimationTime", 0.3f, "showAnimationDuration", 0.6f);
        }

        private TutorialScreenVeil BuildTutorialWindow(Transform canvas)
        {
            // The veil covers the whole screen with a black image at alpha 0. TutorialScreenVeil
            // is given a target alpha of 0.7 and a fade time of 0.3.
            var veilObject = UiNode("TutorialVeil", canvas, new Vector2(540, 960), new Vector2(Width, Height));
            var veilImage = Image("VeilImage", veilObject.transform, Vector2.zero, new Vector2(Width, Height), true);
            veilImage.color = new Color(0, 0, 0, 0);
            var screen = UiNode("TutorialWindow", veilObject.transform, Vector2.zero, new Vector2(900, 900));
            Text("TutorialWindowText", screen.transform, new Vector2(0, 200), "hold to shoot the rope, let go to fly");
            var buttonObject = UiNode("OkButton", screen.transform, new Vector2(0, -300), new Vector2(300, 150));
            Text("OkButtonText", buttonObject.transform, Vector2.zero, "ok");
            // The ok button is a CloseWindowButton with no image, exposed through TutorialButton
            // and handed to TutorialScreenView.
            var okButton = Add<HFramework.Windows.CloseWindowButton>(buttonObject);
            TutorialButton = okButton;
            var view = Add<TutorialScreenView>(screen, "okButton", okButton);
            return Add<TutorialScreenVeil>(veilObject, "veil", veilImage, "tutorialScreen", view,
                                           "targetVeilAlpha", 0.7f, "fadeTime", 0.3f);
        }

        // ############################################################################
        // ############################ PRESETS #######################################

        private static readonly string[] StartMap =
        {
            "################",
            "#..............#",
            "#...............",
            "#...............",
            "#...............",
            "#...............",
            "#...............",
            "#...............",
            "#...............",
            "#...............",
            "#..............#",
            "################",
        };

        /// <summary>
        /// StartMap walls its whole first column and FinishMap its whole last column, so Preset
        /// cannot find an opening there and both get explicit values. Their other sides are open on
        /// rows 2 to 9, giving (2, 8), which matches the explicit values passed for those walled
        /// sides.
        /// </summary>
        private static readonly string[] FinishMap =
        {
            "################",
            "#..............#",
            "...............#",
            "...............#",
            "...............#",
            "...............#",
            "...............#",
            "...............#",
            "...............#",
            "...............#",
            "#..............#",
            "################",
        };

        /// <summary>
        /// Named maps with their difficulty, added in this order after Start and Finish. All are 16
        /// columns wide and 12 rows tall, except Teeth with 13 rows. Their first and last columns
        /// are open on rows 2 to 9, giving (2, 8), except Gate's last column, which opens on rows 1
        /// to 8.
        /// </summary>
        private static readonly (string, DifficultyLevel, string[])[] LevelPresets =
        {
            ("Meadow", DifficultyLevel.SuperEasy, new[]
            {
                "################",
                "#..............#",
                "................",
                "................",
                ".........o......",
                "....o.o.o.o.....",
                "..........o.....",
                "...........o....",
                "................",
                "................",
                "#..............#",
                "################",
            }),
            ("Hollow", DifficultyLevel.SuperEasy, new[]
            {
                "################",
                "#..............#",
                "................",
                "................",
                "..........o.o...",
                "........S.......",
                "................",
                "......o.........",
                "....o...........",
                "................",
                "#..............#",
                "################",
            }),
            ("Ledge", DifficultyLevel.Easy, new[]
            {
                "################",
                "#..............#",
                "................",
                "................",
                "................",
                "....o.o.o.......",
                "................",
                "..........S.....",
                "..........##....",
                "..........##....",
                "#.........##...#",
                "################",
            }),
            ("Pillar", DifficultyLevel.Easy, new[]
            {
                "################",
                "#.......##.....#",
                "........##......",
                "........##......",
                "................",
                "...o.o..........",
                "............S...",
                "................",
                "................",
                "................",
                "#..............#",
                "################",
            }),
            ("Gate", DifficultyLevel.Medium, new[]
            {
                "################",
                "#...............",
                "................",
                "................",
                "......o.o.......",
                "........S.......",
                "................",
                ".......####.....",
                ".......####.....",
                ".......####....#",
                "#......####....#",
                "################",
            }),
            ("Teeth", DifficultyLevel.Hard, new[]
            {
                "################",
                "#....##........#",
                ".....##.........",
                ".....##.........",
                "................",
                "...o.o....S.....",
                "................",
                "..........##....",
                "..........##....",
                "..........##....",
                "#.........##...#",
                "#.........##...#",
                "################",
            }),
            ("Needle", DifficultyLevel.VeryHard, new[]
            {
                "################",
                "#...##.....##..#",
                "....##.....##...",
                "....##.....##...",
                "....##..........",
                "..o.....o.S.....",
                "................",
                ".......##.......",
                ".......##.......",
                ".......##.......",
                "#......##......#",
                "################",
            }),
        };
    }
}

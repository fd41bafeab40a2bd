using System;
using System.IO;
using System.Linq;
using RopeSwinger.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RopeSwinger.Tests
{
    /// <summary>
    /// A fresh run of the example's scene, driven by the example's commands.
    /// </summary>
    public sealed class Play
    {
        public readonly GameScene Scene;
        public readonly Runner Runner;

        public Play(string saveFile = null, int seed = 1)
        {
            EngineHost.Reset();
            UnityEngine.Random.InitState(seed);
            Scene = GameScene.Build(saveFile);
            Runner = new Runner(Scene);
        }

        /// <summary>
        /// Runs the commands; returns the last block printed.
        /// </summary>
        public string Do(params string[] commands)
        {
            string block = null;
            foreach (var command in commands)
            {
                block = Runner.Run(command);
            }

            return block;
        }

        /// <summary>
        /// Runs the commands; returns what they printed, the lines printed while the frames run included.
        /// </summary>
        public string Printed(params string[] commands) => Printed(() => Do(commands));

        /// <summary>
        /// What was printed while the action ran.
        /// </summary>
        public static string Printed(Action action)
        {
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }

            return printed.ToString();
        }

        public Vector2 PlayerPosition => Scene.Player.GetBodyPosition();

        /// <summary>
        /// The active object of that name, or null.
        /// </summary>
        public static GameObject Active(string name) =>
            EngineHost.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// A path for the platform's save file that does not exist yet.
        /// </summary>
        public static string SaveFile() => Path.Combine(Path.GetTempPath(), $"rope-swinger-{Guid.NewGuid()}.json");
    }
}

using System;
using System.Globalization;
using System.IO;

namespace RopeSwinger.Example
{
    /// <summary>
    /// The start: builds the scene, then runs the commands from a file, or from standard input, one
    /// a line, printing what the screen shows after each.
    /// Usage: [--save FILE] [--seed N] [COMMANDS]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string saveFile = null;
            string commands = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--save":
                        saveFile = args[++i];
                        break;
                    case "--seed":
                        UnityEngine.Random.InitState(int.Parse(args[++i], CultureInfo.InvariantCulture));
                        break;
                    default:
                        commands = args[i];
                        break;
                }
            }

            var runner = new Runner(GameScene.Build(saveFile));
            Console.WriteLine(runner.Screen());
            var input = commands != null ? new StreamReader(commands) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                Console.WriteLine("> " + line);
                Console.WriteLine(runner.Run(line));
            }
        }
    }
}

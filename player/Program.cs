/*
 * Reads the command line, boots the game with a prefs file path and a random seed, then feeds
 * commands line by line from a script file or standard input. The loop stops when input ends, a
 * quit is requested, or a command returns false; Main always returns 0.
 */
using System;
using System.IO;
using UnityEngine;

namespace Player
{
    // The start: dotnet run --project player -- [script] [--prefs FILE] [--seed N] [--language NAME]
    public static class Program
    {
        public static int Main(string[] args)
        {
            string script = null;
            // The PLAYER_PREFS environment variable wins over the default file in the working
            // directory; --prefs overrides both.
            string prefs = Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? Path.Combine(Environment.CurrentDirectory, "playerprefs.txt");
            // Without --seed, the seed comes from the tick count, so runs differ.
            int seed = Environment.TickCount;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--prefs")
                {
                    // ++i consumes the option's value. An option given as the last argument throws
                    // IndexOutOfRangeException.
                    prefs = args[++i];
                }
                else if (args[i] == "--seed")
                {
                    seed = int.Parse(args[++i]);
                }
                else if (args[i] == "--language")
                {
                    // The language name is matched case-insensitively; an unknown name throws.
                    EngineHost.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[++i], true);
                }
                else
                {
                    // Any other argument is taken as the script path, and a later one replaces an
                    // earlier one.
                    script = args[i];
                }
            }
            Game.Boot(prefs, seed);
            TextReader input = script == null ? Console.In : new StreamReader(script);
            var commands = new Commands();
            string line;
            while ((line = input.ReadLine()) != null && !EngineHost.QuitRequested)
            {
                if (!commands.Run(line))
                {
                    break;
                }
            }
            return 0;
        }
    }
}

using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Boots the game as the player does, with a temporary PlayerPrefs file, a seeded Random and no console output.
    public static class Harness
    {
        public static string Boot(int seed = 1, params (string key, int value)[] prefs)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, System.Array.ConvertAll(prefs, p => "int\t" + p.key + "\t" + p.value));
            EngineHost.Output = null;
            Player.Game.Boot(file, seed);
            return file;
        }

        // A tap at the centre of the named active object, as the player's `tap NAME` does.
        public static void Tap(string name)
        {
            Player.Commands.Tap(Player.Commands.ScreenPointOf(name));
        }

        public static bool Logged(string line)
        {
            return EngineHost.Records.Contains(line);
        }
    }
}

// Replacement for I2 Localization (I2.Loc): text helpers.
using System;

namespace I2.Loc
{
    public static class I2Utils
    {
        public static string ReverseText(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            // Each line is reversed on its own; the order of the lines stays.
            string[] lines = source.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                char[] chars = lines[i].ToCharArray();
                Array.Reverse(chars);
                lines[i] = new string(chars);
            }
            return string.Join("\n", lines);
        }
    }
}

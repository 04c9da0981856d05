// Replacement for ArabicSupport for Unity: contextual shaping of Arabic letters into presentation forms, in display order.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // letter, isolated presentation form, forms count (2 = isolated/final only, 4 = isolated/final/initial/medial, 1 = never joins)
        private static readonly int[,] Table =
        {
            { 0x0621, 0xFE80, 1 }, { 0x0622, 0xFE81, 2 }, { 0x0623, 0xFE83, 2 }, { 0x0624, 0xFE85, 2 },
            { 0x0625, 0xFE87, 2 }, { 0x0626, 0xFE89, 4 }, { 0x0627, 0xFE8D, 2 }, { 0x0628, 0xFE8F, 4 },
            { 0x0629, 0xFE93, 2 }, { 0x062A, 0xFE95, 4 }, { 0x062B, 0xFE99, 4 }, { 0x062C, 0xFE9D, 4 },
            { 0x062D, 0xFEA1, 4 }, { 0x062E, 0xFEA5, 4 }, { 0x062F, 0xFEA9, 2 }, { 0x0630, 0xFEAB, 2 },
            { 0x0631, 0xFEAD, 2 }, { 0x0632, 0xFEAF, 2 }, { 0x0633, 0xFEB1, 4 }, { 0x0634, 0xFEB5, 4 },
            { 0x0635, 0xFEB9, 4 }, { 0x0636, 0xFEBD, 4 }, { 0x0637, 0xFEC1, 4 }, { 0x0638, 0xFEC5, 4 },
            { 0x0639, 0xFEC9, 4 }, { 0x063A, 0xFECD, 4 }, { 0x0641, 0xFED1, 4 }, { 0x0642, 0xFED5, 4 },
            { 0x0643, 0xFED9, 4 }, { 0x0644, 0xFEDD, 4 }, { 0x0645, 0xFEE1, 4 }, { 0x0646, 0xFEE5, 4 },
            { 0x0647, 0xFEE9, 4 }, { 0x0648, 0xFEED, 2 }, { 0x0649, 0xFEEF, 2 }, { 0x064A, 0xFEF1, 4 },
            { 0x067E, 0xFB56, 4 }, { 0x0686, 0xFB7A, 4 }, { 0x0698, 0xFB8A, 2 }, { 0x06A9, 0xFB8E, 4 },
            { 0x06AF, 0xFB92, 4 }, { 0x06CC, 0xFBFC, 4 },
        };

        // alef variant after lam -> isolated lam-alef ligature (final form is the next code point)
        private static readonly Dictionary<char, char> LamAlef = new Dictionary<char, char>
        {
            { '\u0622', '\uFEF5' }, { '\u0623', '\uFEF7' }, { '\u0625', '\uFEF9' }, { '\u0627', '\uFEFB' },
        };

        private static readonly Dictionary<char, char> Mirror = new Dictionary<char, char>
        {
            { '(', ')' }, { ')', '(' }, { '[', ']' }, { ']', '[' }, { '{', '}' }, { '}', '{' }, { '<', '>' }, { '>', '<' },
        };

        private static readonly Dictionary<char, (char iso, int forms)> Letters = BuildLetters();

        private static Dictionary<char, (char, int)> BuildLetters()
        {
            Dictionary<char, (char, int)> d = new Dictionary<char, (char, int)>();
            for (int i = 0; i < Table.GetLength(0); i++)
            {
                d[(char)Table[i, 0]] = ((char)Table[i, 1], Table[i, 2]);
            }
            return d;
        }

        private static bool IsTransparent(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
        }

        private static bool JoinsPrevious(char c)
        {
            return c == '\u0640' || (Letters.TryGetValue(c, out var l) && l.forms > 1);
        }

        private static int Neighbour(string s, int i, int step)
        {
            for (int j = i + step; j >= 0 && j < s.Length; j += step)
            {
                if (!IsTransparent(s[j]))
                {
                    return j;
                }
            }
            return -1;
        }

        public static string Fix(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            string[] lines = str.Replace("\r", string.Empty).Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = ToDisplayOrder(Shape(lines[i]));
            }
            return string.Join("\n", lines);
        }

        private static string Shape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            // joinedBefore: the last written letter connects to the one that follows it.
            bool joinedBefore = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (IsTransparent(c))
                {
                    sb.Append(c);
                    continue;
                }
                int n = Neighbour(s, i, 1);
                char next = n >= 0 ? s[n] : '\0';
                if (c == '\u0644' && LamAlef.TryGetValue(next, out char ligature))
                {
                    sb.Append((char)(ligature + (joinedBefore ? 1 : 0)));
                    sb.Append(s, i + 1, n - i - 1);
                    i = n;
                    joinedBefore = false;
                    continue;
                }
                if (!Letters.TryGetValue(c, out var letter))
                {
                    sb.Append(c);
                    joinedBefore = c == '\u0640';
                    continue;
                }
                bool prev = joinedBefore && letter.forms > 1;
                bool after = letter.forms == 4 && n >= 0 && JoinsPrevious(next);
                int form = letter.forms == 4 ? (prev ? (after ? 3 : 1) : (after ? 2 : 0)) : (prev ? 1 : 0);
                sb.Append((char)(letter.iso + form));
                joinedBefore = after;
            }
            return sb.ToString();
        }

        // Reverses the line for left-to-right display; runs of Latin letters and digits keep their order.
        private static string ToDisplayOrder(string s)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                if (IsLeftToRight(s[i]))
                {
                    int start = i;
                    int end = i + 1;
                    for (int j = i + 1; j < s.Length; j++)
                    {
                        if (IsLeftToRight(s[j]))
                        {
                            end = j + 1;
                        }
                        else if (!IsRunJoiner(s[j]))
                        {
                            break;
                        }
                    }
                    tokens.Add(s.Substring(start, end - start));
                    i = end;
                }
                else
                {
                    // A letter keeps its vowel marks after it.
                    char c = s[i];
                    int end = i + 1;
                    while (end < s.Length && IsTransparent(s[end]))
                    {
                        end++;
                    }
                    tokens.Add((Mirror.TryGetValue(c, out char m) ? m : c) + s.Substring(i + 1, end - i - 1));
                    i = end;
                }
            }
            tokens.Reverse();
            return string.Concat(tokens);
        }

        private static bool IsLeftToRight(char c)
        {
            return (c < '\u0590' && char.IsLetterOrDigit(c)) || (c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9');
        }

        // Characters that stay inside a left-to-right run when it continues after them, as in "v1.2" or "10:30" or "Happos Cinema".
        private static bool IsRunJoiner(char c)
        {
            return c == ' ' || c == '.' || c == ',' || c == ':' || c == '-' || c == '/' || c == '%' || c == '_' || c == '\'';
        }
    }
}

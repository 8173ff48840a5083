// Stand-in for Odin (Sirenix.Utilities): the string helpers the game calls.
using System.Text;

namespace Sirenix.Utilities
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhitespace(this string str) => string.IsNullOrWhiteSpace(str);

        /// <summary>Each '_'-separated word capitalised and the underscores dropped: "MY_INT_VALUE" gives "MyIntValue".</summary>
        public static string ToTitleCase(this string input)
        {
            var sb = new StringBuilder(input.Length);
            foreach (string word in input.Split('_'))
            {
                if (word.Length == 0) continue;
                sb.Append(char.ToUpperInvariant(word[0]));
                sb.Append(word.Substring(1).ToLowerInvariant());
            }
            return sb.ToString();
        }
    }
}

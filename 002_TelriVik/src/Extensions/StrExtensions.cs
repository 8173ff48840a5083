/*
 * String helpers for display and parsing: tidying identifiers for text, trimming around a found
 * substring, shortening key-binding names, case-insensitive enum parsing with a logged fallback,
 * mapping a file extension to an audio type, and wrapping text in rich-text colour tags.
 * GetAudioTypeFromURL builds on RemoveTextBeforeLastIndexOf, and the Color overload of AddColor
 * builds on ColorHexFromUnityColor.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace Extensions
{
    public static class StrExtensions
    {
        /// <summary>
        /// Example: "rune_ice_barrier" becomes "rune ice barrier".
        /// </summary>
        public static string HumanizeString(this string s)
        {
            return s.Replace("_", " ");
        }

        /// <summary>
        /// Upper-cases only the first character and copies the rest unchanged: "ice barrier"
        /// becomes "Ice barrier"; an empty string stays empty.
        /// </summary>
        public static string FirstToUpper(this string s)
        {
            var sb = new StringBuilder("");
            for (int i = 0; i < s.Length; i++)
            {
                if (i == 0)
                    sb.Append(char.ToUpper(s[i]));
                else
                    sb.Append((s[i]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Like FirstToUpper but lower-cases every later character: "ICE BARRIER" becomes "Ice
        /// barrier".
        /// </summary>
        public static string FirstToUpperRestLower(this string s)
        {
            var sb = new StringBuilder("");
            for (int i = 0; i < s.Length; i++)
            {
                if (i == 0)
                    sb.Append(char.ToUpper(s[i]));
                else
                    sb.Append(char.ToLower(s[i]));
            }

            return sb.ToString();
        }

        public static string EnumToLowerString(this Enum s)
        {
            return s.ToString().ToLower();
        }

        /// <summary>
        /// Removes only the first occurrence; without a match the input is returned unchanged.
        /// </summary>
        public static string RemoveText(this string s, string toRemove)
        {
            var indx = s.IndexOf(toRemove);
            if (indx >= 0)
            {
                return s.Remove(indx, toRemove.Length);
            }

            return s;
        }

        /// <summary>
        /// Keeps everything before the last match: "clip.final.mp3" with "." gives "clip.final".
        /// </summary>
        public static string RemoveTextAfterLastIndexOf(this string s, string toFind)
        {
            var indx = s.LastIndexOf(toFind);
            if (indx >= 0)
            {
                return s.Substring(0, indx);
            }
            else
            {
                return s;
            }
        }

        /// <summary>
        /// Keeps the text after the last match, skipping one character: "clip.final.mp3" with "."
        /// gives "mp3". With no match, or a match on the final character, the input is returned
        /// whole.
        /// </summary>
        public static string RemoveTextBeforeLastIndexOf(this string s, string toFind)
        {
            var indx = s.LastIndexOf(toFind);
            if (indx >= 0 && indx < s.Length - 1)
            {
                return s.Substring(indx + 1, s.Length - indx - 1);
            }
            else
            {
                return s;
            }
        }

        /// <summary>
        /// Each replacement works on the result of the ones before it, so order matters:
        /// "LeftBracket" becomes "[" before the general "Left" rule runs, and "LeftArrow" loses
        /// "Arrow" and then becomes "L". "Keypad5" becomes "Num 5".
        /// </summary>
        public static string SimplifyKeyBind(this string keyBind)
        {
            var binding = new StringBuilder(keyBind);
            binding.Replace("Alpha", "");
            binding.Replace("Arrow", "");
            binding.Replace("None", "");
            binding.Replace("Keypad", "Num ");
            binding.Replace("Period", ".");
            binding.Replace("Colon", ":");
            binding.Replace("Comma", ",");
            binding.Replace("Plus", "+");
            binding.Replace("Minus", "-");
            binding.Replace("Divide", "/");
            binding.Replace("Slash", "/");
            binding.Replace("Multiply", "*");
            binding.Replace("Asterisk", "*");
            binding.Replace("Less", "<");
            binding.Replace("Equals", "=");
            binding.Replace("Greater", ">");
            binding.Replace("LeftParen", "(");
            binding.Replace("RightParen", ")");
            binding.Replace("Question", "?");
            binding.Replace("At", "@");
            binding.Replace("LeftBracket", "[");
            binding.Replace("RightBracket", "]");
            binding.Replace("Backslash", "\\");
            binding.Replace("Caret", "^");
            binding.Replace("Quote", "'");
            binding.Replace("BackQuote", "`");
            binding.Replace("Left", "L");
            binding.Replace("Right", "R");

            return binding.ToString();
        }

        /// <summary>
        /// Matching ignores case. A null string returns default(T) silently, while unknown text
        /// logs a warning and also returns default(T), so a failed parse looks the same as a real
        /// default value.
        /// </summary>
        public static T ToEnum<T>(this string s)
        {
            try
            {
                if (s != null) return (T) Enum.Parse(typeof(T), s, true);
                return default;
            }
            catch (Exception)
            {
                Debug.LogWarning(typeof(T) + " has no type - " + s);
                return default;
            }
        }

        /// <summary>
        /// "song.ogg" maps to OGGVORBIS. Matching is case-sensitive, so "MP3" and unlisted
        /// extensions fall to AUDIOQUEUE.
        /// </summary>
        public static AudioType GetAudioTypeFromURL(this string url)
        {
            var type = url.RemoveTextBeforeLastIndexOf(".");
            return type switch
            {
                "mp3" => AudioType.MPEG,
                "ogg" => AudioType.OGGVORBIS,
                "wav" => AudioType.WAV,
                _ => AudioType.AUDIOQUEUE
            };
        }
        
        /// <summary>
        /// This method adds the '#', so hexColor should be digits only, e.g. "FF0000".
        /// </summary>
        public static string AddColor(this string text, string hexColor) {
            return "<color=#" + hexColor + ">" + text + "</color>";
        }

        public static string AddColor(this string text, Color col)
        {
            return "<color=" + col.ColorHexFromUnityColor() + ">" + text + "</color>";
        }

        /// <summary>
        /// Produces '#' plus eight hex digits including alpha: Color.red gives "#FF0000FF".
        /// </summary>
        public static string ColorHexFromUnityColor(this Color unityColor)
        {
            return '#' + ColorUtility.ToHtmlStringRGBA(unityColor);
        }
    }
}

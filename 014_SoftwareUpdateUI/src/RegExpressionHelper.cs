/*
 * Regular-expression helpers that each return every value found between a given pair of
 * delimiters, in order of appearance, or an empty list when none is found. Every pattern uses a
 * lazy group, so each value ends at the nearest closing delimiter, and Singleline, so a value may
 * span lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SoftwareUpdateUI
{
    public static class RegExpressionHelper
    {
        public static List<string> GetValueBetweenDoubleBrackets(string str)
        {
            // "((a))((b))" gives a and b.
            var regex = new Regex(@"\(\((?<val>.*?)\)\)", RegexOptions.Compiled | RegexOptions.Singleline);
            return regex.Matches(str).Cast<Match>().Where(m => m.Success).Select(m => m.Groups["val"].Value).ToList();
        }

        public static List<string> GetValueBetweenBrackets(string str)
        {
            // The nearest ")" closes each value, so "((x))" gives "(x" and "(a(b)c)" gives "a(b".
            var regex = new Regex(@"\((?<val>.*?)\)", RegexOptions.Compiled | RegexOptions.Singleline);
            return regex.Matches(str).Cast<Match>().Where(m => m.Success).Select(m => m.Groups["val"].Value).ToList();
        }

        public static List<string> GetValueBetweenBracketsApostrophes(string str)
        {
            var regex = new Regex(@"\(\'(?<val>.*?)\'\)", RegexOptions.Compiled | RegexOptions.Singleline);
            return regex.Matches(str).Cast<Match>().Where(m => m.Success).Select(m => m.Groups["val"].Value).ToList();
        }

        public static List<string> GetValueBetweenDoubleApostrophesAndVersion(string str)
        {
            // BtnSave_OnClick uses this to read the version from a declaration header:
            // version="1.0" gives 1.0.
            var regex = new Regex(@"version=""(?<val>.*?)""", RegexOptions.Compiled | RegexOptions.Singleline);
            return regex.Matches(str).Cast<Match>().Where(m => m.Success).Select(m => m.Groups["val"].Value).ToList();
        }

        public static List<string> GetValueBetweenDoubleApostrophesAndEncoding(string str)
        {
            var regex = new Regex(@"encoding=""(?<val>.*?)""", RegexOptions.Compiled | RegexOptions.Singleline);
            return regex.Matches(str).Cast<Match>().Where(m => m.Success).Select(m => m.Groups["val"].Value).ToList();
        }

        public static List<string> GetValueBetweenDoubleApostrophes(string str)
        {
            // Quotes are paired from the left: a="1" b="2" gives 1 and 2, and an unpaired last
            // quote is ignored.
            var regex = new Regex(@"""(?<val>.*?)""", RegexOptions.Compiled | RegexOptions.Singleline);
            return regex.Matches(str).Cast<Match>().Where(m => m.Success).Select(m => m.Groups["val"].Value).ToList();
        }
    }
}

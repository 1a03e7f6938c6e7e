/*
 * Extracts the text inside each ((...)), (...) or ('...') pair of a string. Each method builds a
 * compiled regex with a lazy group and Singleline, so a match ends at the first closing marker and
 * may span newlines; e.g. "a((x)) b((y))" gives x and y.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace SharedInterfaces.Realization
{
    public static class RegExpressionHelper
    {
        public static List<string> GetValueBetweenDoubleBrackets(string str)
        {
            Regex regex = new Regex(@"\(\((?<val>.*?)\)\)", RegexOptions.Compiled | RegexOptions.Singleline);
            return regex.Matches(str).Cast<Match>()
                        .Where(m => m.Success)
                        .Select(m => m.Groups["val"].Value).ToList();
        }

        public static List<string> GetValueBetweenBrackets(string str)
        {
            // Brackets are not balanced: "(a(b)c)" yields "a(b".
            Regex regex = new Regex(@"\((?<val>.*?)\)", RegexOptions.Compiled | RegexOptions.Singleline);
            return regex.Matches(str).Cast<Match>()
                        .Where(m => m.Success)
                        .Select(m => m.Groups["val"].Value).ToList();
        }

        public static List<string> GetValueBetweenBracketsApostrophes(string str)
        {
            Regex regex = new Regex(@"\(\'(?<val>.*?)\'\)", RegexOptions.Compiled | RegexOptions.Singleline);
            return regex.Matches(str).Cast<Match>()
                        .Where(m => m.Success)
                        .Select(m => m.Groups["val"].Value).ToList();
        }
    }
}

/*
 * Parses command-line arguments into a name-to-value table. Each argument is split on a leading
 * switch prefix and on "=" or ":". A switch either carries its value inline, takes the next bare
 * argument as its value, or becomes "true" when no value follows it. The name of a switch still
 * waiting for its value is carried from one argument to the next in a local.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;

namespace SoftwareUpdateUI
{
    public class Arguments
    {
        /// <summary>
        /// StringDictionary compares keys without regard to case. The first value given for a name
        /// is kept, and later ones for the same name are ignored.
        /// </summary>
        public StringDictionary Parameters;
        public Arguments(string[] args)
        {
            Parameters = new StringDictionary();
            // The split is capped at three parts, so colons inside a value survive: "/out=C:\x"
            // gives "", "out" and "C:\x".
            Regex splitter = new Regex(@"^-{1,2}|^/|=|:",
                            RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Strips one optional quote from each end, so "'fast'" becomes fast.
            Regex remover = new Regex(@"^['""]?(.*?)['""]?$",
                                      RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Name of a switch seen but not yet given a value. It must be settled before the next
            // switch replaces it.
            string parameter = null;
            string[] parts;

            foreach (string txt in args)
            {
                // One part means a bare value, two a switch with no inline value, three a switch
                // with an inline value. An argument like "a=b" with no prefix also gives two
                // parts, and "a" is taken as the name.
                // A drive-letter path after a pending switch is kept whole as its value.
                parts = parameter != null && Regex.IsMatch(txt, @"^['""]?[A-Za-z]:[\\/]")
                    ? new[] { txt }
                    : splitter.Split(txt, 3);

                switch (parts.Length)
                {
                    case 1:
                        // A bare value with no pending switch is dropped.
                        if (parameter != null)
                        {
                            if (!Parameters.ContainsKey(parameter))
                            {
                                parts[0] = remover.Replace(parts[0], "$1");
                                // Names are lowercased; values keep their case, as paths need it.
                                Parameters.Add(parameter, parts[0]);
                            }
                            parameter = null;
                        }
                        break;
                    // The pending switch got no value, so it is stored as "true" before the new
                    // name takes its place.
                    case 2:
                        if (parameter != null)
                        {
                            if (!Parameters.ContainsKey(parameter))
                            {
                                Parameters.Add(parameter, "true");
                            }
                        }
                        parameter = parts[1].ToLower();
                        break;
                    case 3:
                        if (parameter != null)
                        {
                            if (!Parameters.ContainsKey(parameter))
                            {
                                Parameters.Add(parameter, "true");
                            }
                        }

                        parameter = parts[1].ToLower();
                        if (!Parameters.ContainsKey(parameter))
                        {
                            parts[2] = remover.Replace(parts[2], "$1");
                            Parameters.Add(parameter, parts[2]);
                        }

                        parameter = null;
                        break;
                    default:
                        break;
                }
            }

            // A switch at the very end has nothing after it, so it becomes "true". For -v --file
            // 'C:\a b' /mode=fast the table ends as v=true, file=C:\a b, mode=fast.
            if (parameter != null)
            {
                if (!Parameters.ContainsKey(parameter))
                {
                    Parameters.Add(parameter, "true");
                }
            }
        }
        public string this[string param]
        {
            // StringDictionary returns null for a name that was never given.
            get { return (Parameters[param]); }
        }
        public int Count
        {
            get { return (Parameters.Count); }
        }
    }
}

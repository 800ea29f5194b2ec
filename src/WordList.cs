using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Gosbust
{
    /// <summary>
    /// Token list used by the parser; PopString consumes tokens from the front.
    /// </summary>
    public class WordList : List<string>
    {
        /// <summary>
        /// Splits on whitespace but keeps a double-quoted string, quotes included, as one token;
        /// e.g. PRINT "a b" gives PRINT and "a b".
        /// </summary>
        public static WordList Create(string code)
        {
            WordList l = new WordList();
            Regex rgx = new Regex("(?<match>[^\\s\"]+)|(?<match>\"[^\"]*\")");
            foreach(var t in rgx.Matches(code).Cast<Match>().Where(m => m.Groups["match"].Success).Select(m => m.Groups["match"].Value).ToList())
            {
                if (t.Trim().Length > 0)
                    l.Add(t);
            }
            return l;
        }

        /// <summary>
        /// Splits on a separator outside double quotes, trimming each part. Exception tokens are
        /// kept inside the current part, unless the separator itself is one of the exceptions.
        /// Empty input gives an empty list; input without the separator gives one item.
        /// </summary>
        public static WordList Create(string code, string separator, params string[] exceptions)
        {
            code = code.Trim();

            if (String.IsNullOrWhiteSpace(code))
            {
                return new WordList();
            }

            if (code.IndexOf(separator) > -1)
            {
                WordList l = new WordList();
                StringBuilder s = new StringBuilder();
                bool bInsideQuote = false;

                bool IsOperandCheck = exceptions.Contains(separator);

                for (int i = 0; i < code.Length; i++)
                {
                    // Each quote character toggles the state, so separators inside a quoted string
                    // never split.
                    if (code.Substring(i, 1) == "\"")
                    {
                        bInsideQuote = !bInsideQuote;
                    }

                    // An exception is kept whole wherever it starts, so "!=" is never split at
                    // its "=".
                    if (bInsideQuote == false && (code.Substring(i).StartsWith(separator)
                        || (!IsOperandCheck && exceptions.Any(e => code.Substring(i).StartsWith(e)))))
                    {
                        if (IsOperandCheck == true)
                        {
                            l.Add(s.ToString().Trim());
                            i += separator.Length;
                            s = new StringBuilder();
                        }
                        else
                        {
                            bool bSubTokenFound = false;
                            string FoundSubToken = "";

                            // With several matching exceptions, the last one in the list wins.
                            foreach (var exception in exceptions)
                            {
                                if (code.Substring(i).StartsWith(exception))
                                {
                                    bSubTokenFound = true;
                                    FoundSubToken = exception;
                                }
                            }

                            if (bSubTokenFound)
                            {
                                s.Append(FoundSubToken);
                                i += FoundSubToken.Length;
                            }
                            else
                            {
                                l.Add(s.ToString().Trim());
                                i += separator.Length;
                                s = new StringBuilder();
                            }
                        }

                        // The character after the skip is looked at from the top again, so a
                        // quote there toggles the state and a separator there splits again.
                        i--;
                        continue;
                    }

                    // Only a character that starts no separator or exception is appended here.
                    s.Append(code.Substring(i, 1));
                }

                // The text after the last separator is always added, so a trailing separator
                // yields a final empty item.
                l.Add(s.ToString().Trim());

                return l;
            }

            return new WordList { code };
        }

        /// <summary>
        /// Removes and returns the front token, or "" when empty. "&lt;&lt;" is joined to the
        /// following token, a quoted token to a following "&gt;&gt;" token, and a trailing ")" is
        /// split off and pushed back as its own token.
        /// </summary>
        public string PopString()
        {
            if (Count > 0)
            {
                string s = this[0];
                RemoveAt(0);

                if (s == "<<" && Count > 0)
                {
                    s += PopString();
                }
                else if (s.EndsWith("\"") && Count > 0 && this[0].StartsWith(">>"))
                {
                    s += PopString();
                }
                else if (s.EndsWith(")")  && s.Length > 1)
                {
                    s = s.Substring(0, s.Length - 1).Trim();
                    Insert(0, ")");
                }

                return s;
            }
            return "";
        }
    }
}

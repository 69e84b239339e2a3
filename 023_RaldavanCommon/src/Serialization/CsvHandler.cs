using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Raldavan.Common.Serialization
{
    /// <summary>
    /// Reads and writes separator-delimited rows. The separator is placed inside a regex character
    /// class, so it should be a single character that is valid there.
    /// </summary>
    public class CsvHandler
    {
        #region Properties

        public string Separator { get; set; }

        #endregion

        #region Constructor

        // Constructor

        public CsvHandler(string separator = ",")
        {
            // The default "," keeps the plain comma format. Any other value changes both writing
            // and the field pattern used for reading.
            Separator = separator;
        }

        #endregion

        #region Save

        // Save CSV

        public string CreateCsv(List<List<string>> items)
        {
            // Every field is wrapped in double quotes and fields are joined with Separator, then
            // rows are joined with newlines. Embedded quotes are doubled here, and ReadCsv
            // turns doubled quotes back into single ones.
            return items.Serialize(Environment.NewLine, row => row.Select(s => "\"{0}\"".Complete(s?.Replace("\"", "\"\""))).Serialize(Separator));
        }

        #endregion

        #region Read

        // Read CSV

        public List<List<string>> ReadCsv(string text)
        {
            // Create Regex
            Regex regex = new Regex(
                ("        # Parse CVS line. Capture next value in named group: 'val'\r\n" +
                    "        \\s*                      # Ignore leading whitespace.\r\n" +
                    "        (?:                      # Group of value alternatives.\r\n" +
                        "          \"                     # Either a double quoted string,\r\n" +
                            "          (?<text>                # Capture contents between quotes.\r\n" +
                                "            [^\"]*(\"\"[^\"]*)*  # Zero or more non-quotes, allowing \r\n" +
                                    "          )                      # doubled \" quotes within string.\r\n" +
                                    "          \"\\s*                  # Ignore whitespace following quote.\r\n" +
                                    "        |  (?<text>[^{0}]*)         # Or... zero or more non-commas.\r\n" +
                                    "        )                        # End value alternatives group.\r\n" +
                                    "        (?:{0}|$)                  # Match end is comma or EOS").Complete(Separator),
                RegexOptions.Compiled | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);

            // Prepare result
            List<List<string>> result = new List<List<string>>();

            // Get all lines
            List<string> lines = text.EnumerateLines().ToList();

            // For each line
            for (int i = 0; i < lines.Count; i++)
            {
                // Patch
                string recordText = string.Empty;
                // While odd number of quotes
                bool evenQuotes = false;
                // Joins physical lines until the double-quote count is even, so a quoted field
                // holding a line break stays one record. For example, a line with one quote plus
                // the next line with one quote make two quotes in total, and that ends the loop.
                while (!evenQuotes)
                {
                    // Add line
                    recordText += lines[i];
                    // Refresh evenQuotes
                    evenQuotes = ((recordText.ToCharArray().Count(c => c == '"')).IsEven());
                    // If still odd
                    if (!evenQuotes)
                    {
                        // Stop at the last line
                        if (i + 1 >= lines.Count)
                        {
                            // An unbalanced quote on the final line ends the loop anyway, and the
                            // partial record is still parsed.
                            break;
                        }
                        // Add next line
                        i++;
                        recordText += Environment.NewLine;
                    }
                }

                // Fill values
                List<Match> matches = regex.Matches(recordText).Cast<Match>().ToList();
                // If match and last one matches string.Empty
                if (matches.Count > 0 && matches.Last().Groups["text"].ToString() == string.Empty)
                {
                    // Remove it - BUGFIX FOR FINAL COMMA LEADS TO EMPTY LAST COLUMN  
                    matches.RemoveAt(matches.Count - 1);
                }
                // Treat matches
                List<string> values = matches.Select(m => m.Groups["text"].ToString().Replace("\"\"", "\"")).ToList();
                // Add to result
                result.Add(values);
            }
            // Return result
            return result;
        }

        #endregion
    }
}

/*
 * Static helpers: a process-wide Logs instance writing to a database file beside the executable,
 * date formatting for database text, and conversion of image bytes into a WPF ImageBrush. It also
 * holds a routine that rebuilds text by reordering, dropping and substituting characters with a
 * key read from configuration, and an HTML cleanup pass built from chained string and regex
 * replacements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Security.Cryptography;
using SolraRix.Model.Managers;
using SolraRix.Model.DTO;

namespace SolraRix
{
    public class Utils
    {
        /// <summary>
        /// Main tool to add log register, register ar start and end of each task
        /// </summary>
        public static ElriTo.Connection.Logs Logs = new ElriTo.Connection.Logs(System.IO.Path.GetDirectoryName(System.Environment.GetCommandLineArgs()[0]) + System.IO.Path.DirectorySeparatorChar + ".environment.debug.log");
        
        /// <summary>
        /// Builds year-month-day with month and day padded to two digits, so month 3 becomes 03;
        /// the year is not padded.
        /// </summary>
        public static string ConvertDateTimeToDateBD(DateTime d)
        {
            return string.Format("{0}-{1}-{2}", d.Year, d.Month < 10 ? "0" + d.Month.ToString() : d.Month.ToString(), d.Day < 10 ? "0" + d.Day.ToString() : d.Day.ToString());
        }

        /// <summary>
        /// The BitmapImage reads from a MemoryStream over source; a null source makes the
        /// MemoryStream constructor throw ArgumentNullException.
        /// </summary>
        public static ImageBrush fromBytesToImageBrush(byte[] source)
        {
            BitmapImage b = new BitmapImage();

            b.BeginInit();
            b.StreamSource = new MemoryStream(source);
            b.EndInit();

            return new ImageBrush(b);
        }

        /// <summary>
        /// Needs at least 583 characters. The Substring calls keep characters 10 to 174, 185 to
        /// 562, and 573 up to the last 10, and shorter input throws ArgumentOutOfRangeException.
        /// </summary>
        internal static string DecodeText(string s)
        {
            string body = s.Substring(10, 165) + s.Substring(185, 378) + s.Substring(573, s.Length - 583);
            int count = body.Length / 3;
            int offset = count * 2;

            char[] basic = new char[body.Length];

            // Each triple of body goes to the middle, first and last third, in that order. For
            // body abcdef (count 2, offset 4), i=0 writes basic[2]=a, basic[0]=b, basic[4]=c and
            // i=1 writes basic[3]=d, basic[1]=e, basic[5]=f, giving beadcf.
            for (int i = 0, sp = -1; i < count; i++)
            {
                basic[count + i] = body[++sp];
                basic[i] = body[++sp];
                basic[offset + i] = body[++sp];
            }

            //check de tamano
            if (body.Length % 3 == 1)
            {
                // Characters left after the last full triple keep their place at the end: one is
                // copied here, and two are copied in the branch below.
                basic[basic.Length - 1] = body[body.Length - 1];
            }
            if (body.Length % 3 == 2)
            {
                basic[basic.Length - 2] = body[body.Length - 2];
                basic[basic.Length - 1] = body[body.Length - 1];
            }

            // count becomes the length of clean; with 9 characters it is 9 - 8/7 - 1 = 7.
            count = basic.Length - (basic.Length - 1) / 7 - 1;

            // Drops positions 1, 8, 15 and so on by shifting later characters left. Position 0 is
            // kept because (0 - 1) % 7 is -1 in C#. With 9 characters, positions 1 and 8 go and 7
            // remain.
            for (int sp = 0, skipped = 0; sp < basic.Length; sp++)
            {
                if ((sp - 1) % 7 == 0)
                {
                    skipped++;
                    continue;
                }

                basic[sp - skipped] = basic[sp];
            }

            // The first half of clean takes the even positions of basic and the second half the
            // odd ones. For count 7, offset is 3: basic[0], [2], [4] fill clean[0..2], basic[1],
            // [3], [5] fill clean[3..5], and basic[6] is copied to clean[6] below because the
            // length is odd.
            offset = count / 2;
            char[] clean = new char[count];

            count = offset * 2;

            for (int i = 0; i < count; i++)
            {
                if (i % 2 == 0)
                {
                    clean[i / 2] = basic[i];
                    continue;
                }

                clean[offset + i / 2] = basic[i];
            }

            //check de tamano
            if (clean.Length % 2 == 1)
            {
                clean[clean.Length - 1] = basic[clean.Length - 1];
            }

            //Key
            Dictionary<char, char> k = new Dictionary<char, char>();
            // Xkey is read as pairs, each even-position character mapping to the one after it. A
            // trailing unpaired character is ignored, and a repeated source character makes
            // Dictionary.Add throw. The characters that map to } and ] become end markers, and
            // each stays a space when no pair maps to it.
            string key = Master_Manager.ConfiguracionManager.get_("Xkey");
            char closeBrace = ' ';
            char closeBracket = ' ';

            for (int i = 1; i < key.Length; i += 2)
            {
                k.Add(key[i - 1], key[i]);

                if (key[i] == '}')
                    closeBrace = key[i - 1];

                if (key[i] == ']')
                    closeBracket = key[i - 1];
            }

            //Throw Away excess
            int fin = clean.Length - 1;
            // Scans from the end for the last end marker, sets fin just past it and substitutes
            // through the key only the characters before it; later characters are cut off. With no
            // marker, fin ends at -1 and the string constructor below throws
            // ArgumentOutOfRangeException.
            for (; fin > -1; fin--)
            {
                if (clean[fin] == closeBracket || clean[fin] == closeBrace)
                {
                    fin++;
                    for (int i = 0; i < fin; i++)
                    {
                        if (k.ContainsKey(clean[i]))
                        {
                            clean[i] = k[clean[i]];
                        }
                    }

                    break;
                }
            }

            string final = new string(clean, 0, fin);
            return final;
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <param name="htmlstring">The string which contains HTML code</param>
        /// <returns>An empty string</returns>
        public static string MyStripHtml(string htmlstring)
        {
            return string.Empty;
        }
	 /// <summary>
        /// Removes HTML tags from string using regular expression.
        /// </summary>
        /// <param name="htmlstring">The string which contains HTML code</param>
        /// <returns>String, stripped of all HTML tags</returns>
        public static string StripHTML(string htmlstring)
        {
            // Any exception, such as the NullReferenceException from Trim on a null input, makes
            // the method return the input unchanged.
            try
            {
                //remove carriage returns
                string htmlFormattedString = htmlstring.Trim().Replace('\r', ' ');
                htmlFormattedString = htmlFormattedString.Trim().Replace("\r", "");
                htmlFormattedString = htmlFormattedString.Trim().Replace("\r\n\r\n\r\n", "");
                htmlFormattedString = htmlFormattedString.Trim().Replace("\r\n\r\n", "");
                // \r becomes a space but \n is removed outright, so lines split by a bare \n are
                // joined with nothing between them.
                htmlFormattedString = htmlFormattedString.Trim().Replace("\n", "");



                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "\r", "");



                //remove step-formatting
                htmlFormattedString = htmlFormattedString.Replace('\n', ' ');
                //remove all tags, leaving font styles
                htmlFormattedString = htmlFormattedString.Replace("&nbsp;", string.Empty);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "< */*[^p|^/p|^h|^b|^i|^a|^em][^<>]*>", "");




                // Script and style blocks and HTML comments are removed with their contents. The .
                // in these patterns does not match newlines, which were removed above.
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, @"(\<script(.+?)\</script\>)|(\<style(.+?)\</style\>)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, @"<!--.+?-->", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Any tag carrying style= is removed whole, and class attributes are stripped from
                // the tags that remain.
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "<[^>]*?style=(\")*[^>]*>", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, @"(class=\w+|class="".+?"")", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // A run of empty paragraphs becomes a single </p>.
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "(<p></p>)+", "</p>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "(<p> </p>)+", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, @"(<b>\n*\w*?\n*</b>)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "<p>(<b>)*(&#13;)*(&nbsp;)*(</b>)*</p>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "<p>(<i>)*(&#13;)*(&nbsp;)*(</i>)*</p>", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);



                //some hardcoded XHTML Strict corrections 
                //uppercase tags
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "<EM(?=[\\s/>])", "<em", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Adds </img> after the > that closes each img tag; the next line collapses a
                // doubled </img></img> so an existing closing tag is not repeated.
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "(?<=<img[^<>]*)>", "></img>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                //strips out if they already exist
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "</img></img>", "</img>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);



                // DIV tags, opening or closing, become p tags, with $1 keeping the slash.
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, @"<(/*)DIV(?=[\s/>])", "<$1p", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "<P(?=[\\s/>])", "<p", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, @"<(/*)STRONG(?=[\s/>])", StringResources.GetString(-114138995), System.Text.RegularExpressions.RegexOptions.IgnoreCase);


                //Erase -spacers-
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "<p> </p>", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);


                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "<p></p>", "</p>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, @"(<br/>)+\s*</p>", "\r</p>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "</p>(\n)+<br/>", "</p> \r", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, StringResources.GetString(-114139132), StringResources.GetString(-114139118), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, StringResources.GetString(-114139091), StringResources.GetString(-114101322), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, @"(<br>)+\s*</p>", "\r</p>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "</p>(\n)+<br>", "</p> \r", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, StringResources.GetString(-114139071), StringResources.GetString(-114139042), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, StringResources.GetString(-114139032), StringResources.GetString(-114139036), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, StringResources.GetString(-114139010), string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                // From here on, \r rather than \n separates lines in the result.
                htmlFormattedString = htmlFormattedString.Replace('\n', '\r');

                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "<br/><br/><p>", StringResources.GetString(-114138995), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, StringResources.GetString(-114137200), StringResources.GetString(-114137183), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, StringResources.GetString(-114137158), StringResources.GetString(-114137141), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // A </p> followed by one or two <br/> becomes \r</p>, here and two lines below.
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "</p><br/><br/>", "\r</p>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "<br/><p>", StringResources.GetString(-114138995), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                htmlFormattedString = System.Text.RegularExpressions.Regex.Replace(htmlFormattedString, "</p><br/>", "\r</p>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                string font = "</font>";
                string fontbeg = "<font>";


                // Runs once per character of the current text, and the bound is re-read as
                // replacements change the length. Each pass rewrites <font> and </font> with the
                // current suffixes, and font gains one &nbsp; per pass, so the work grows at least
                // with the square of the text length.
                for (int i = 0; i < htmlFormattedString.Length; i++)
                {
                    htmlFormattedString = htmlFormattedString.Replace(fontbeg, "<font/>");
                    htmlFormattedString = htmlFormattedString.Replace(font, "</font/>");
                    fontbeg = fontbeg + StringResources.GetString(-114138789);
                    font = font + "&nbsp;";
                }


                return htmlFormattedString;
            }
            catch
            {
                return htmlstring;
            }
        }



    }
}

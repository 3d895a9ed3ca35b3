// Stand-in for the maker's interface helpers (Owen.ExternalInterfaces): text to and from the markup of its message boxes and tool tips, texts of several languages, free indexes, delays on a scheduler.
using System.Net;
using System.Text.RegularExpressions;

namespace Owen.ExternalInterfaces
{
    public static class ExtensionMethods
    {
        private static readonly Regex LineBreak = new Regex(@"<br\s*/?>|</p>|</div>|</li>", RegexOptions.IgnoreCase);
        private static readonly Regex Tag = new Regex("<[^>]*>");

        /// <summary>
        /// The part of a text of several languages for the culture's language. Such a text is written as parts
        /// "language=text" split by ';' (e.g. "en=Inputs;ru=Входы"); with no part for the language the first part is
        /// taken, and a text without parts is itself.
        /// </summary>
        public static string SubString(this string text, System.Globalization.CultureInfo culture)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('=') < 0)
            {
                return text;
            }
            var parts = text.Split(';').Select(item => item.Split(new[] { '=' }, 2)).Where(item => item.Length == 2).ToList();
            var part = parts.FirstOrDefault(item => string.Equals(item[0].Trim(), culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
                       ?? parts.FirstOrDefault();
            return part?[1].Trim() ?? text;
        }

        /// <summary>Plain text as markup: special characters escaped, line breaks as &lt;br/&gt;. Null stays null.</summary>
        public static string ToHtml(this string text)
        {
            return text == null
                ? null
                : WebUtility.HtmlEncode(text).Replace("\r\n", "<br/>").Replace("\n", "<br/>").Replace("\r", "<br/>");
        }

        /// <summary>Markup as plain text: line-breaking tags become new lines, other tags are dropped, entities decoded.</summary>
        public static string FromHtml(this string html)
        {
            return html == null ? null : WebUtility.HtmlDecode(Tag.Replace(LineBreak.Replace(html, Environment.NewLine), string.Empty));
        }

        /// <summary>Runs the action on the scheduler once the delay (milliseconds) has passed.</summary>
        public static Task Delay(this TaskScheduler scheduler, int millisecondsDelay, Action action) =>
            Task.Delay(millisecondsDelay).ContinueWith(_ => action(), CancellationToken.None, TaskContinuationOptions.None, scheduler);

        /// <summary>
        /// Finds the lowest index from <paramref name="start"/> on, among <paramref name="count"/> candidates, that
        /// <paramref name="usedIndexes"/> does not hold; false when every candidate is taken.
        /// </summary>
        public static bool GetFreeIndex(this IEnumerable<uint> usedIndexes, out uint index, uint count, uint start = 0)
        {
            var used = new HashSet<uint>(usedIndexes);
            for (index = start; index < start + count; index++)
            {
                if (!used.Contains(index))
                {
                    return true;
                }
            }
            index = 0;
            return false;
        }
    }
}

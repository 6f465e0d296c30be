/*
 * Splits a file name without its extension into test key, task number, an optional -QR marker and
 * the original name after an underscore. Example: "AB12-7-QR_essay.pdf" gives key "AB12", task 7
 * and original name "essay.pdf".
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Zenritro.ZENLELIX.Business.Service
{
    /// <summary>
    /// Reads an open task code (see <see cref="OpenTestTaskOrderingAlgorithm"/>) from the start of a file name:
    /// CODE_original name.
    /// </summary>
    internal class OpenTaskCodeParser : IOpenTaskCodeParser
    {
        /// <summary>
        /// The key cannot contain '-' or '_', and IgnoreCase also accepts "-qr".
        /// </summary>
        private static readonly Regex CodeRegex = new Regex(@"^(?<key>[^-_]+)-(?<task>\d+)(-QR)?(_(?<orig>.*))?$", RegexOptions.IgnoreCase);

        public OpenTaskCodeInfo ParseOpenTestTaskCode(string filenameWithCode)
        {
            Match match = CodeRegex.Match(Path.GetFileNameWithoutExtension(filenameWithCode));
            if (!match.Success)
            {
                // A name not in the code format returns null instead of throwing.
                return null;
            }
            return new OpenTaskCodeInfo
            {
                TestKey = match.Groups["key"].Value,
                TaskId = int.Parse(match.Groups["task"].Value, CultureInfo.InvariantCulture),
                OrigName = match.Groups["orig"].Success ? match.Groups["orig"].Value + Path.GetExtension(filenameWithCode) : null
            };
        }
    }
}

/*
 * Lists grades 1 to 13, optionally preceded by the installation grade 0, and converts them to and
 * from text. The constructor flag decides whether grades show as ordinal text. TextToValue accepts
 * only the exact text that ValueToText would produce, so the two are inverses over the valid
 * range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Zenritro.ZENLELIX.Business.Helpers;

namespace Zenritro.ZENLELIX.Business.Service
{
    /// <summary>
    /// The school grades a test set can be meant for, as numbers and as texts ("5th grade" with grade text, else "5").
    /// </summary>
    public class GradeService : IGradeService
    {
        /// <summary>
        /// Grade of the test sets that only try out an installation.
        /// </summary>
        public const int InstallationGrade = 0;

        /// <summary>
        /// Both bounds are inclusive, which gives thirteen regular grades.
        /// </summary>
        private const int FirstGrade = 1;
        private const int LastGrade = 13;

        private readonly bool _includeGradeText;

        public GradeService(bool includeGradeText)
        {
            _includeGradeText = includeGradeText;
        }

        public IEnumerable<int> GetGradeValues(bool includeInstallationGrade = false)
        {
            if (includeInstallationGrade)
            {
                // Grade 0 comes first, so dictionaries built from this sequence are filled in
                // ascending order.
                yield return InstallationGrade;
            }
            for (int grade = FirstGrade; grade <= LastGrade; grade++)
            {
                yield return grade;
            }
        }

        public IDictionary<int, string> GetGrades(bool includeInstallationGrade = false)
        {
            var grades = new Dictionary<int, string>();
            foreach (int grade in GetGradeValues(includeInstallationGrade))
            {
                grades.Add(grade, ValueToText(grade));
            }
            return grades;
        }

        public string ValueToText(int value)
        {
            if (!IsValidGrade(value, true))
            {
                // Values such as -1 or 14 throw; 0 is always accepted here.
                throw new ArgumentOutOfRangeException("value", value, null);
            }
#pragma warning disable 618
            return _includeGradeText && value != InstallationGrade
                ? GradeHelper.ToOrdinalNumber(value)
                : value.ToString(CultureInfo.InvariantCulture);
#pragma warning restore 618
        }

        public int TextToValue(string text)
        {
            // Takes the first run of digits; null is treated as empty, finds no match and throws.
            Match number = Regex.Match(text ?? string.Empty, @"\d+");
            int value;
            // NumberStyles.None allows digits only, and a digit run too long for int fails to
            // parse and throws. The round trip rejects near misses: with grade text off, " 5 "
            // gives 5 but "05" throws because "5" differs, and with grade text on, plain "5"
            // throws.
            if (!number.Success || !int.TryParse(number.Value, NumberStyles.None, CultureInfo.InvariantCulture, out value)
                || !IsValidGrade(value, true) || ValueToText(value) != text.Trim())
            {
                throw new ArgumentException(text, "text");
            }
            return value;
        }

        public bool IsValidGrade(int value, bool includeInstallationGrade = false)
        {
            return (value >= FirstGrade && value <= LastGrade) || (includeInstallationGrade && value == InstallationGrade);
        }
    }
}

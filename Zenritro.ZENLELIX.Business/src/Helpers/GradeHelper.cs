/*
 * Turns a grade number into a label such as "3rd grade" or "3. Klasse". ToOrdinalNumber picks a
 * language branch from a culture's two-letter code, and the English branch adds the suffix that
 * GetOrdinal works out from the number's last digits.
 */
using System;
using System.Globalization;

namespace Zenritro.ZENLELIX.Business.Helpers
{
    [System.Obsolete("Use IGradeService instead!")]
    public static class GradeHelper
    {
        public static string ToOrdinalNumber(int grade)
        {
            // The culture is built from the fixed name "en", so its two-letter code is "en" and
            // the English wording is returned.
            var currentCulture = new CultureInfo("en");
            switch (currentCulture.TwoLetterISOLanguageName)
            {
                case "de":
                    return ToOrdinalNumberDe(grade);
                case "en":
                    return ToOrdinalNumberEn(grade);
                default:
                    throw new NotImplementedException();
            }
        }

        private static string ToOrdinalNumberDe(int grade)
        {
            return String.Format("{0}. Klasse", grade);
        }

        private static string ToOrdinalNumberEn(int grade)
        {
            return String.Format("{0}{1} grade", grade, GetOrdinal(grade));
        }

        private static string GetOrdinal(int number)
        {
            // The endings 11, 12 and 13 take "th" whatever their last digit is: 112 gives "th",
            // 122 gives "nd" and 101 gives "st". Negative input keeps its sign under %, so -1
            // gives "th".
            var modulo = number % 100;

            if (modulo == 11 || modulo == 12 || modulo == 13)
            {
                return "th";
            }

            switch (number % 10)
            {
                case 1:
                    return "st";
                case 2:
                    return "nd";
                case 3:
                    return "rd";
                default:
                    return "th";
            }
        }
    }
}

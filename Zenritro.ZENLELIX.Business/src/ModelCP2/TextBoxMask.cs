/*
 * Splits a mask string into a regular expression and a list of preprocessing codes, reparsing on
 * every assignment to Mask. The last '$' separates the two parts; the text after it is a
 * comma-separated list of integers cast to TextBoxAnswerPreprocessType. PreprocessTypes stays null
 * until Mask is first set.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    using System;
    using System.Collections.Generic;

    public class TextBoxMask
    {
        #region Constants
        public const Char MaskEvaluationSeparator = '$';
        public const Char EvaluationsSeparator = ',';

        private string mask;
        private string regex;
        private List<TextBoxAnswerPreprocessType> evaluations;
        #endregion

        #region Constructors
        public TextBoxMask()
        {
        }
        #endregion

        #region Properties
        public string Mask
        {
            get { return mask; }
            set { mask = value; Process(); }
        }

        public string Regex
        {
            get { return regex; }
            private set { regex = value; }
        }

        public List<TextBoxAnswerPreprocessType> PreprocessTypes
        {
            get { return evaluations; }
            private set { evaluations = value; }
        }
        #endregion

        #region Processing
        private void Process()
        {
            PreprocessTypes = new List<TextBoxAnswerPreprocessType>();
            Regex = null;
            if (mask != null)
            {
                // The last '$' is used so a regex may contain '$' itself. "^\d+$" has it as its
                // final character, so the whole mask is the regex; "^\d+$$1,2" gives regex "^\d+$"
                // and codes 1 and 2.
                int separatorIndex = mask.LastIndexOf(MaskEvaluationSeparator);
                if (separatorIndex >= 0 && separatorIndex < mask.Length - 1)
                {
                    Regex = mask.Substring(0, separatorIndex);

                    String actionsStr = mask.Substring(separatorIndex + 1);
                    // Empty entries are dropped, so "1,,2" still yields two codes.
                    string[] actions = actionsStr.Split(new Char[] { EvaluationsSeparator },
                        StringSplitOptions.RemoveEmptyEntries);

                    ProcessEvaluations(actions);
                }
                else
                {
                    Regex = mask;
                }
            }
        }

        private void ProcessEvaluations(String[] originalEvals)
        {
            PreprocessTypes.Clear();
            foreach (string evalCode in originalEvals)
            {
                PreprocessTypes.Add(ConvertToTextBoxAnswerPreprocessType(evalCode));
            }
        }

        /// <summary>
        /// Text that is not an integer makes Convert.ToInt32 throw; any integer casts to the enum
        /// even when no member has that value.
        /// </summary>
        private TextBoxAnswerPreprocessType ConvertToTextBoxAnswerPreprocessType(string originalEval)
        {
            int evalCode = Convert.ToInt32(originalEval);
            return (TextBoxAnswerPreprocessType)evalCode;
        }

        #endregion
    }
}

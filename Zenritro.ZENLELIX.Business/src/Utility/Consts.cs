/*
 * Static values shared across the business layer: a text-answer delimiter, resource file names, a
 * completion split marker, a data column name, and -1 or null markers for wrong values.
 */
namespace Zenritro.ZENLELIX.Business.Utility
{
    public static class Consts
    {
        public static readonly string TextAnswerDelimiter       = "|";
        public static readonly string Resource20FileName        = "Resources.xml";
        /// <summary>
        /// ResourceList loads, filters and merges resources from this file under the repository
        /// path.
        /// </summary>
        public static readonly string Resource30FileName        = "Resources.30.xml";
        public static readonly string CompleteTextSplitString   = "XXNCOMPLETEXX";
        public static readonly string DataAccessColumnResourceId = "Id";

        #region Wrong Values

        public static readonly int WrongInt = -1;
        public static readonly long WrongLong = -1;
        public static readonly string WrongString = null;

        #endregion Wrong Values
    }
}

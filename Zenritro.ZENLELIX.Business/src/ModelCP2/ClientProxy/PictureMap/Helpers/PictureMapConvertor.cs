/*
 * Converts picture map regions between their metadata text and PictureMapRegion objects. Parsing
 * splits the text into entries on "/" or ";", reads each entry as "name, left, top, width,
 * height", and keeps only entries whose four numbers parse and whose name matches an answer text
 * of the question once br tags are removed. GetMetadataString writes regions back joined with "/"
 * and ", ", a form the parser accepts again.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
using System.Linq;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.PictureMap.Helpers
{
    /// <summary>
    /// Helper class for answer coordinates operations
    /// </summary>
    public class PictureMapConvertor : IPictureMapConvertor
    {
        #region Constants
        
        /// <summary>
        /// Lower bound that ValidateSize applies to both the width and the height of a region.
        /// </summary>
        public const int minimalSize = 40;
        #endregion

        #region metadata
        public IEnumerable<PictureMapRegion> GetAnswerRegions(string metadata, TestQuestion questionWithAnswers)
        {
            // Null metadata throws; an empty string yields an empty list.
            if (metadata == null)
                throw new ArgumentNullException(Strings.ExMessageMetadataMustBeNotNull);

            List<PictureMapRegion> result = new List<PictureMapRegion>();

            // Example: "Yes, 10, 20, 50, 60/No,0,0,40,40;" splits into two entries, and the
            // trailing empty piece is dropped.
            string[] regionsStrings = metadata.Split(new string[] { "/", ";" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string regionString in regionsStrings)
            {
                string[] properties = regionString.Split(',');
                List<string> trimProperties = new List<string>();

                foreach (string property in properties)
                    trimProperties.Add(property.Trim()); 

                // Entries with more or fewer than five fields are skipped, so a name that contains
                // a comma cannot be parsed.
                if (trimProperties.Count != 5)
                    continue;

                int[] intStringValues = new int[4];
                int i;
                // On the first value that fails to parse, the loop breaks with i below 4; for "A,
                // 1, x, 3, 4" it stops at i = 1.
                for (i = 0; i < 4; i++)
                {
                    if (!int.TryParse(trimProperties[i + 1], out intStringValues[i]))
                        break;
                }

                // Remove all fields with the wrong form or name.
                bool isPictureMapRegion = i == 4 && IsPictureMapRegion(questionWithAnswers, trimProperties[0]);
                // The && means the answer lookup runs only when all four numbers parsed; the name
                // comparison is exact and case-sensitive after trimming.
                if (isPictureMapRegion)
                {
                    result.Add(new PictureMapRegion(
                        trimProperties[0],
                        intStringValues[0],
                        intStringValues[1],
                        intStringValues[2],
                        intStringValues[3]));
                }
            }

            return result;
        }

        /// <summary>
        /// A new markup convertor is created for each call, which means one per parsed region.
        /// </summary>
        private bool IsPictureMapRegion(TestQuestion question, string s)
        {
            ITextMarkupConvertorForClient convertor = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();
            foreach (TestAnswer answer in question.TestAnswers)
            {
                if (convertor.RemoveBrTags(answer.Answer.AnswerText) == s)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Null throws; an empty sequence gives "". Example: regions Yes(10,20,50,60) and
        /// No(0,0,40,40) give "Yes, 10, 20, 50, 60/No, 0, 0, 40, 40".
        /// </summary>
        public string GetMetadataString(IEnumerable<PictureMapRegion> answerRegions)
        {
            if (answerRegions == null)
                throw new ArgumentNullException(Strings.ExMessageAnswerRegionsMustBeNotNull);

            List<string> regionStrings = new List<string>();
            foreach (var answerRegion in answerRegions)
            {
                regionStrings.Add(string.Format("{0}, {1}, {2}, {3}, {4}",
                    answerRegion.Name,
                    answerRegion.Left,
                    answerRegion.Top,
                    answerRegion.Width,
                    answerRegion.Height
                    ));

            }
            return string.Join("/", regionStrings.ToArray());
        }

        private bool ValidateSize(IEnumerable<PictureMapRegion> answerRegions)
        {
            foreach (var answerRegion in answerRegions)
            {
                if (answerRegion.Width < minimalSize || answerRegion.Height < minimalSize)
                    return false;
            }
            return true;
        }

        #endregion metadata
    }
}

/*
 * Lists grade values and grades, converts grades between integer values and text, and checks a
 * value is valid. A factory builds the service, optionally including grade text.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.Model;

namespace Zenritro.ZENLELIX.Business.Service
{
    public interface IGradeService
    {
        /// <summary>
        /// The optional flag, off by default, adds the installation grade to the values, the
        /// dictionary and the validity check.
        /// </summary>
        IEnumerable<int> GetGradeValues(Boolean includeInstallationGrade = false);

        IDictionary<int, String> GetGrades(Boolean includeInstallationGrade = false);

        String ValueToText(int value); 

        int TextToValue(String text);

        Boolean IsValidGrade(int value, Boolean includeInstallationGrade = false);
    }

    public interface IGradeServiceFactory
    {
        IGradeService GetGradeService(Boolean includeGradeText = false);
    }
}

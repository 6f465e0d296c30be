/*
 * Turns business values (test types, test usages, mandatoriness, durations and grades) into
 * display strings from the Resources class. Most methods are switches that map each enum member to
 * one resource string, and the suffix in each method name matches the suffix of the resource keys
 * it returns. Enum values a switch does not list throw ApplicationException, with the support
 * message formatted around the value, except in FormatMandatoriness, which returns an empty
 * string. FormatTestInformation combines the grade service with FormatMandatoriness into one line.
 * The only state is the grade service held for the life of the instance.
 */
using System;
using Zenritro.ZENLELIX.Business.Service;
using Zenritro.ZENLELIX.Win.Properties;

namespace Zenritro.ZENLELIX.Win.Code.TextProvider
{
    internal class TextProvider : ITextProvider
    {
        /// <summary>
        /// As a field initializer this runs when a TextProvider is constructed, so any failure from
        /// the factory shows up at construction and not at the first FormatTestInformation call.
        /// </summary>
        private readonly IGradeService _mGradeService = GradeServiceFactory.Factory().GetGradeService(true);

        /// <summary>
        /// Fills the format resource with the subject as argument 0, the grade text from the grade
        /// service as argument 1 and the mandatoriness text as argument 2. If the resource uses a
        /// placeholder index above 2, string.Format throws FormatException.
        /// </summary>
        public string FormatTestInformation(string subject, int grade, Zenritro.ZENLELIX.Business.ModelCP2.CategoryGroupType mandatoriness)
        {
            return string.Format(Resources.UI_Test_Info_Subject_And_Grade_2Case, subject, _mGradeService.ValueToText((int)grade), FormatMandatoriness(mandatoriness));
        }

        public string FormatMandatoriness(Zenritro.ZENLELIX.Business.ModelCP2.CategoryGroupType mandatoriness)
        {
            // Values not listed fall to the default and give an empty string rather than an
            // exception, so FormatTestInformation still succeeds, with an empty third argument.
            switch (mandatoriness)
            {
                case Business.ModelCP2.CategoryGroupType.Povinny:
                    return Resources.UI_Test_Mandatory_2Case;
                case Business.ModelCP2.CategoryGroupType.PovinneVolitelny:
                    return Resources.UI_Test_Required_2Case;
                case Business.ModelCP2.CategoryGroupType.Nepovinny:
                    return Resources.UI_Test_Optional_2Case;
                default:
                    return "";
            }
        }

        public string FormatTestDuration(TimeSpan duration)
        {
            // TotalMinutes is a double that keeps fractional minutes, so 90 seconds gives 1.5.
            // That value is not equal to 1, but it is above 1 and below 5, so it takes the 1To5
            // resource and is formatted as 1.5. Exactly 60 seconds takes the 1Min branch, 5
            // minutes or more takes the 5Plus branch, and zero or negative durations also reach
            // the 5Plus branch.
            var minutes = duration.TotalMinutes;
            if (minutes == 1)
            {
                return string.Format(Resources.UI_Test_Test_Duration_1Min_2Case, minutes);
            }
            else if (minutes > 1 && minutes < 5)
                return string.Format(Resources.UI_Test_Test_Duration_1To5Mins_2Case, minutes);
            else
                return string.Format(Resources.UI_Test_Test_Duration_5Plus_Mins_2Case, minutes);
        }

        public string GetTestTypeName(Zenritro.ZENLELIX.Business.ModelCP2.TestType testType)
        {
            // Only Certification, Test, the two survey types and Tutorial are listed, so School
            // and Home reach the default and throw. Both survey types return the same resource.
            switch (testType)
            {
                case Business.ModelCP2.TestType.Certification:
                    return Resources.UI_Home_Certification_Quiz_4Case;
                case Business.ModelCP2.TestType.Test:
                    return Resources.UI_Home_Test_4Case;
                case Business.ModelCP2.TestType.SurveyBefore:
                case Business.ModelCP2.TestType.SurveyAfter:
                    return Resources.UI_Home_Survey_Before_4Case;
                case Business.ModelCP2.TestType.Tutorial:
                    return Resources.UI_Home_Tutorial_4Case;
                default:
                    // The unmatched enum value is passed as argument 0 of the support error
                    // message, so the exception text shows which member had no mapping.
                    throw new ApplicationException(string.Format(Resources.UI_An_Exception_Has_Occured_Contanct_Support_Error_Message, testType));                    
            }
        }

        public string GetTestUsageName(Zenritro.ZENLELIX.Business.Service.TestUsageExtendedForView testUsage)
        {
            // Each of the five listed usages maps to its own resource, and any other value of
            // TestUsageExtendedForView throws.
            switch (testUsage)
            {
                case Business.Service.TestUsageExtendedForView.CertifiedTesting:
                    return Resources.Test_Usage_Certification_4Case;
                case Business.Service.TestUsageExtendedForView.SchoolTesting:
                    return Resources.Test_Usage_Guided_4Case;
                case Business.Service.TestUsageExtendedForView.HomeTesting:
                    return Resources.Test_Usage_Independent_4Case;
                case Business.Service.TestUsageExtendedForView.Survey:
                    return Resources.Test_Usage_Survey_4Case;
                case Business.Service.TestUsageExtendedForView.Tutorial:
                    return Resources.Test_Usage_Tutorial_4Case;
                default:
                    throw new ApplicationException(string.Format(Resources.UI_An_Exception_Has_Occured_Contanct_Support_Error_Message, testUsage));
            }
        }

        public string GetTestTypeName2Case(Zenritro.ZENLELIX.Business.ModelCP2.TestType testType)
        {
            // All seven TestType members named in this class have a title resource here, so only
            // values outside those seven reach the exception.
            switch (testType)
            {
                case Business.ModelCP2.TestType.Certification:
                    return Resources.UI_TestCertification_Title_2Case;
                case Business.ModelCP2.TestType.School:
                    return Resources.UI_TestSchool_Title_2Case;
                case Business.ModelCP2.TestType.Home:
                    return Resources.UI_TestHome_Title_2Case;
                case Business.ModelCP2.TestType.Test:
                    return Resources.UI_TestTest_Title_2Case;
                case Business.ModelCP2.TestType.SurveyBefore:
                    return Resources.UI_TestSurveyBefore_Title_2Case;
                case Business.ModelCP2.TestType.SurveyAfter:
                    return Resources.UI_TestSurveyAfter_Title_2Case;
                case Business.ModelCP2.TestType.Tutorial:
                    return Resources.UI_TestTutorial_Title_2Case;
                default:
                    throw new ApplicationException(string.Format(Resources.UI_An_Exception_Has_Occured_Contanct_Support_Error_Message, testType));
            }
        }
        /// <summary>
        /// Uses the same seven members as GetTestTypeName2Case, each mapped to its matching 6Case
        /// resource.
        /// </summary>
        public string GetTestTypeName6Case(Zenritro.ZENLELIX.Business.ModelCP2.TestType testType)
        {
            switch (testType)
            {
                case Business.ModelCP2.TestType.Certification:
                    return Resources.UI_TestCertification_6Case;
                case Business.ModelCP2.TestType.School:
                    return Resources.UI_TestSchool_6Case;
                case Business.ModelCP2.TestType.Home:
                    return Resources.UI_TestHome_6Case;
                case Business.ModelCP2.TestType.Test:
                    return Resources.UI_TestTest_6Case;
                case Business.ModelCP2.TestType.SurveyBefore:
                    return Resources.UI_TestSurveyBefore_6Case;
                case Business.ModelCP2.TestType.SurveyAfter:
                    return Resources.UI_TestSurveyAfter_6Case;
                case Business.ModelCP2.TestType.Tutorial:
                    return Resources.UI_TestTutorial_6Case;
                default:
                    throw new ApplicationException(string.Format(Resources.UI_An_Exception_Has_Occured_Contanct_Support_Error_Message, testType));
            }
        }

        /// <summary>
        /// Uses the same seven members as GetTestTypeName2Case, each mapped to its matching 4Case
        /// resource.
        /// </summary>
        public string GetTestTypeName4Case(Zenritro.ZENLELIX.Business.ModelCP2.TestType testType)
        {
            switch (testType)
            {
                case Business.ModelCP2.TestType.Certification:
                    return Resources.UI_TestCertification_4Case;
                case Business.ModelCP2.TestType.School:
                    return Resources.UI_TestSchool_4Case;
                case Business.ModelCP2.TestType.Home:
                    return Resources.UI_TestHome_4Case;
                case Business.ModelCP2.TestType.Test:
                    return Resources.UI_TestTest_4Case;
                case Business.ModelCP2.TestType.SurveyBefore:
                    return Resources.UI_TestSurveyBefore_4Case;
                case Business.ModelCP2.TestType.SurveyAfter:
                    return Resources.UI_TestSurveyAfter_4Case;
                case Business.ModelCP2.TestType.Tutorial:
                    return Resources.UI_TestTutorial_4Case;
                default:
                    throw new ApplicationException(string.Format(Resources.UI_An_Exception_Has_Occured_Contanct_Support_Error_Message, testType));
            }
        }

        public string GetShortTestTypeName4Case(Zenritro.ZENLELIX.Business.ModelCP2.TestType testType)
        {
            // Merges the four test variants (Certification, School, Home and Test) into one short
            // label and the two surveys into another, so callers cannot tell the members within a
            // group apart from the result.
            switch (testType)
            {
                case Business.ModelCP2.TestType.Certification:
                case Business.ModelCP2.TestType.School:
                case Business.ModelCP2.TestType.Home:
                case Business.ModelCP2.TestType.Test:
                    return Resources.UI_TestTest_Short_4Case;
                case Business.ModelCP2.TestType.SurveyBefore:
                case Business.ModelCP2.TestType.SurveyAfter:
                    return Resources.UI_TestSurvey_Short_4Case;
                case Business.ModelCP2.TestType.Tutorial:
                    return Resources.UI_TestTutorialt_Short_4Case;
                default:
                    throw new ApplicationException(string.Format(Resources.UI_An_Exception_Has_Occured_Contanct_Support_Error_Message, testType));
            }
        }
        public string GetShortTestTypeName2Case(Zenritro.ZENLELIX.Business.ModelCP2.TestType testType)
        {
            // Groups the members the same way as GetShortTestTypeName4Case, and any value outside
            // the seven listed members throws.
            switch (testType)
            {
                case Business.ModelCP2.TestType.Certification:
                case Business.ModelCP2.TestType.School:
                case Business.ModelCP2.TestType.Home:
                case Business.ModelCP2.TestType.Test:
                    return Resources.UI_TestTest_Short_2Case;
                case Business.ModelCP2.TestType.SurveyBefore:
                case Business.ModelCP2.TestType.SurveyAfter:
                    return Resources.UI_TestSurvey_Short_2Case;
                case Business.ModelCP2.TestType.Tutorial:
                    return Resources.UI_TestTutorial_4Case;
                default:
                    throw new ApplicationException(string.Format(Resources.UI_An_Exception_Has_Occured_Contanct_Support_Error_Message, testType));
            }
        }
    }
}

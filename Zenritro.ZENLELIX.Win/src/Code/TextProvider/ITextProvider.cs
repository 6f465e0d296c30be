/*
 * Declares the operations that turn test data (subject, grade, mandatoriness, duration, test type
 * and usage) into strings, with several name variants per test type; callers obtain an
 * implementation through ITextProviderFactory.
 */
using System;
using System.Windows;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Win.Code.TextProvider
{
    internal interface ITextProvider
    {
        /// <summary>
        /// Takes the same CategoryGroupType value that FormatMandatoriness formats on its own.
        /// </summary>
        string FormatTestInformation(string subject, int grade, CategoryGroupType mandatoriness);

        string FormatMandatoriness(CategoryGroupType mandatoriness);

        string FormatTestDuration(TimeSpan duration);

        string GetTestTypeName2Case(TestType testType);

        string GetTestTypeName6Case(TestType testType);

        string GetTestTypeName4Case(TestType testType);

        string GetShortTestTypeName4Case(TestType testType);

        string GetShortTestTypeName2Case(TestType testType);

        string GetTestTypeName(TestType testType);

        string GetTestUsageName(TestUsageExtendedForView testUsage);
    }
}

/*
 * Test types given single-bit values, though the enum is not marked Flags. School, Home and
 * SurveyBefore are obsolete, so any use of them raises compiler warnings.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    public enum TestType
    {
        Unknown = 0,
        Certification = 1,
        [System.Obsolete]
        School = 2,
        [System.Obsolete]
        Home = 4,
        Test = 8,
        [System.Obsolete]
        SurveyBefore = 16,
        SurveyAfter = 32,
        Tutorial = 64
    }
}

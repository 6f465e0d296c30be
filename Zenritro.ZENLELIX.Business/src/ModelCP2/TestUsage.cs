/*
 * Flag bits for the settings a test may be used in; they combine with OR.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [System.Flags]
    public enum TestUsage
    {
        CertifiedTesting = 1,
        SchoolTesting = 2,
        HomeTesting = 4
    }
}

/*
 * Hands out a new factory through Factory, and each GetGradeService call builds a fresh
 * GradeService that receives the includeGradeText flag.
 */
namespace Zenritro.ZENLELIX.Business.Service
{
    public class GradeServiceFactory : IGradeServiceFactory
    {
        public static IGradeServiceFactory Factory()
        {
            return new GradeServiceFactory();
        }


        public IGradeService GetGradeService(bool includeGradeText = false)
        {
            return new GradeService(includeGradeText);
        }
    }
}

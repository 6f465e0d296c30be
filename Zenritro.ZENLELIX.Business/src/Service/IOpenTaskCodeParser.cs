/*
 * Parses the open task code carried in a file name into an OpenTaskCodeInfo.
 */
namespace Zenritro.ZENLELIX.Business.Service
{
    public interface IOpenTaskCodeParser
    {
        OpenTaskCodeInfo ParseOpenTestTaskCode(string filenameWithCode);
    }
}

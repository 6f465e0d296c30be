/*
 * Converts picture map answer regions to and from a metadata string; reading the regions also
 * takes a question that has its answers.
 */
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.PictureMap.Helpers
{
    public interface IPictureMapConvertor
    {
        IEnumerable<PictureMapRegion> GetAnswerRegions(string metadata, TestQuestion questionWithAnswers);
        string GetMetadataString(IEnumerable<PictureMapRegion> answerRegions);
    }
}

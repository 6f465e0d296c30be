/*
 * Serializable Answer subtype that adds a picture map region field.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelAdapters.Contract
{
    [Serializable]
    public class AnswerPictureMap : Answer
    {
        public PictureMapRegion pictureMapRegion;
    }
}

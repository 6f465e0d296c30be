/*
 * Exposes a picture map task: its image, its regions and its question text, plus the selected
 * region's name, which is the only settable member.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
using System.Drawing;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.PictureMap
{
    public interface IPictureMap
    {
        Image Resource { get; }
        List<PictureMapRegion> Regions { get; }
        string QuestionText  { get; }

        String SelectedRegionName { get; set; }
    }
}

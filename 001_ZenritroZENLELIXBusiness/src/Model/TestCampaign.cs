using System;

using Zenritro.ZENLELIX.Utils;

namespace Zenritro.ZENLELIX.Business.Model
{
    public class TestCampaign
    {
        public Int64 Id { get; set; }
        public string Name { get; set; }
        public DateTime DateStarted { get; set; }
        public DateTime DateEnded { get; set; }
        public int State { get; set; }
        public string Reason { get; set; }
    }
}

/*
 * A campaign record saved through attribute-driven serialization. Name and both dates are written
 * as attributes in the batch and test set formats, while State and Reason have no attribute.
 * OpenTestSet widens the dates when a set has no windowed test.
 */
using System;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [SerializeClassToNode]
    public class TestCampaign : PersistentObject
    {
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public string Name { get; set; }
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public DateTime DateStarted { get; set; }
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public DateTime DateEnded { get; set; }
        /// <summary>
        /// State and Reason carry no serialization attribute.
        /// </summary>
        public int State { get; set; }
        public string Reason { get; set; }
    }
}

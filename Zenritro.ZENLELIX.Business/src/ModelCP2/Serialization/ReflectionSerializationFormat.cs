/*
 * Flags with one bit each, so formats can combine; for example, Test | Resource is 12.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Serialization
{
    [Flags]
    public enum ReflectionSerializationFormat
    {
        Batch=1,
        TestSet=2,
        Test=4,
        Resource=8
    }
}

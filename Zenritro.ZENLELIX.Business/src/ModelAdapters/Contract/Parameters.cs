/*
 * Serializable pair of integer codes holding a type and a subtype.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelAdapters.Contract
{
    [Serializable]
    public class Parameters
    {
        public int type;
        public int subtype;
    }
}

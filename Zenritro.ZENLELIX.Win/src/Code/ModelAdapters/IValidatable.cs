using System;
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    /// <summary>
    /// Checks the answers of a script task: the warnings by answer id.
    /// </summary>
    internal interface IValidatable
    {
        IDictionary<Int64, string> Validate(Business.ModelAdapters.Contract.Task inTask, Business.ModelCP2.Task task);
    }
}

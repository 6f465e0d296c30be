/*
 * Minimal task view used for ordering: task type, answer type and task GUID.
 */
using System;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Business.Service
{
    public interface ITestTaskOrderingTaskProxy
    {
        TestTaskType TaskType { get; }

        TestAnswerType AnswerType { get; }

        Guid TestTaskGuid { get; }
    }
}

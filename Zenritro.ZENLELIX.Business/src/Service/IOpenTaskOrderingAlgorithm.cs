/*
 * Maps order numbers to open task GUIDs and builds a task's code from a test key and GUID,
 * optionally for a QR attachment.
 */
using System;
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.Service
{
    public interface IOpenTaskOrderingAlgorithm
    {
        Dictionary<int, Guid> GetOrderOfAllOpenTestTasks();
        string GetOpenTestTaskCode(string testKey, Guid testTaskGuid, bool forQrAttachment);
    }
}

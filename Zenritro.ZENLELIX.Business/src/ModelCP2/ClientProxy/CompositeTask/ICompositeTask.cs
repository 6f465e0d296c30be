/*
 * Exposes a composite task as one drag zone, its task lines and its task type.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    public interface ICompositeTask
    {
        DragZone DragZone { get; }
        List<TaskLine> TaskLines { get; }
        TestTaskType TaskType { get; }
    }
}

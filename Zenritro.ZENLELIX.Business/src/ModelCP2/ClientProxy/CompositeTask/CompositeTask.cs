/*
 * Bundles a test task's type, its task lines and an optional drag zone, with every property
 * assigned only by a constructor.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    public class CompositeTask : ICompositeTask
    {
        public CompositeTask( TestTaskType taskType, DragZone dragZone, IEnumerable<TaskLine> taskLines )
        {
            DragZone = dragZone;
            // Copies the sequence into a new list, so later changes to the caller's collection
            // don't show here; a null sequence throws.
            TaskLines = new List<TaskLine>( taskLines );
            TaskType = taskType;
        }

        /// <summary>
        /// DragZone stays at its type's default value.
        /// </summary>
        public CompositeTask( TestTaskType taskType, IEnumerable<TaskLine> taskLines )
        {
            TaskLines = new List<TaskLine>( taskLines );
            TaskType = taskType;
        }

        public DragZone DragZone
        {
            get;
            private set;
        }

        public List<TaskLine> TaskLines
        {
            get;
            private set;
        }

        public TestTaskType TaskType
        {
            get;
            private set;
        }
    }
}

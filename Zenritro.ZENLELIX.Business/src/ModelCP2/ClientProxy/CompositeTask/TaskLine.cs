/*
 * Keeps an ordered row of composite task objects. The enumerable constructor copies its input, so
 * later changes to the source don't affect the row, and Remove drops only the first matching
 * object.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    public class TaskLine
    {
        public List<ICompositeTaskObject> Objects { get; private set; }

        public TaskLine()
        {
            Objects = new List<ICompositeTaskObject>();
        }

        public TaskLine(IEnumerable<ICompositeTaskObject> objects)
        {
            Objects = new List<ICompositeTaskObject>(objects);
        }

        public void Add(ICompositeTaskObject taskObject)
        {
            Objects.Add(taskObject);
        }

        public void Remove(ICompositeTaskObject taskObject)
        {
            Objects.Remove(taskObject);
        }
    }
}

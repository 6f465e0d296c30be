/*
 * Builds the drag-and-drop resource set for a composite task. Every answer of every given question
 * becomes a DragResource, and the combined list is shuffled with a seed derived from the first
 * question's task id and testlet Guid. Because the seed depends only on those values, the same
 * task and testlet give the same order each time. DragResources gets its own list holding the same
 * shuffled items as AllResources.
 */
using System;
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    public class DragZone
    {       
        private List<DragResource> dragResources;
        private List<DragResource> allResources;

        public DragZone(List<TestQuestion> testQuestions)
        {            
            DragResources = new List<DragResource>();
            AllResources = new List<DragResource>();

            // An empty question list leaves both lists empty and skips seeding, which reads the
            // first element.
            if (testQuestions.Count > 0)
            {
                //Load resources in order
                foreach (TestQuestion tq in testQuestions)
                {
                    foreach (TestAnswer ta in tq.TestAnswers)
                    {
                        DragResource dr = new DragResource(ta);
                        AllResources.Add(dr);
                    }
                }

                //Shuffle resources. Always shuffle the same way, eshtablish seed
                int taskId = GenerateTaskId(testQuestions[0]);
                AllResources = Randomize<DragResource>(AllResources, taskId);

                //Set drag resources
                DragResources.AddRange(AllResources);
            }
        }

        //Shuffle resources according to seed parameter
        private static List<T> Randomize<T>(List<T> list, int seed)
        {
            List<T> list1 = new List<T>();

            if (list.Count > 0)
            {
                List<T> list2 = new List<T>(list);
                Random random = new Random(seed);

                // Each pass draws one item from the remaining pool. With three items, Next(3),
                // then Next(2), then Next(1) choose from a shrinking pool, so the output keeps
                // every input item.
                for (int i = list2.Count; i > 0; i--)
                {
                    int index = random.Next(i);
                    T item = list2[index];

                    list1.Add(item);
                    list2.Remove(item);
                }
            }
            return list1;
        }

        //Generates a seed, based on TaskId and Testlet GUID
        private static int GenerateTaskId(TestQuestion testQuestion)
        {
            if (testQuestion.TestTask != null &&
                testQuestion.TestTask.Task != null &&
                testQuestion.TestTask.Testlet != null)
            {
                int taskId = (int)testQuestion.TestTask.Task.TaskId;

                //Convert guid to array of 16 bytes
                byte[] bytes = testQuestion.TestTask.Testlet.Guid.ToByteArray();

                int j;
                //Fold the later bytes into the leading ones
                for (j = 0; j < 3; j++)
                {
                    // XORs the bytes four, eight and twelve positions later into each of the first
                    // three bytes, leaving byte three as it is.
                    bytes[j] = (byte)(bytes[j] ^ bytes[j + 4]);
                    bytes[j] = (byte)(bytes[j] ^ bytes[j + 8]);
                    bytes[j] = (byte)(bytes[j] ^ bytes[j + 12]);
                }

                //convert the first 4 bytes into an int
                int i = BitConverter.ToInt32(bytes, 0);
                //combine with taskId
                i = i ^ taskId;

                return i;
            }
            // A missing TestTask, Task or Testlet gives seed 0, so those questions are still
            // shuffled, always into the same fixed order.
            return 0;
        }        

        public List<DragResource> DragResources
        {
            get { return dragResources; }
            set { dragResources = value; }
        }

        public List<DragResource> AllResources
        {
            get { return allResources; }
            private set { allResources = value; }
        }
    }
}

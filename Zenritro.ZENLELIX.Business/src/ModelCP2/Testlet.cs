/*
 * Models a node in a tree of testlets, each holding tasks and child testlets, serialized through
 * attribute markers that choose which formats include each property. Points and TotalPoints
 * aggregate the tasks' scores, and GetNextTestlet uses their ratio to pick a child. It shifts the
 * testlet's own difficulty down or up by one when the percentage falls outside Level1 to Level2,
 * then opens the first child with that difficulty. Once a child is opened, later calls return it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [SerializeClassToNode()]
    public class Testlet : PersistentObject, IUniqueIdentifiedObject
    {
        /// <summary>Unique Identifier of the object</summary>
        /// <see cref="Zenritro.ZENLELIX.Business.ModelCP2.IUniqueIdentifiedObject.Guid"/>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public System.Guid Guid { get; set; }
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public TimeSpan Duration { get; set; }
        /// <summary>
        /// Matched against the children's values in GetNextTestlet to choose the next testlet.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public int Difficulity { get; set; }
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public TimeSpan Break { get; set; }
        /// <summary>
        /// Lower percentage threshold; 0 disables the step down.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public int Level1 { get; set; }
        /// <summary>
        /// Upper percentage threshold; 0 disables the step up.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public int Level2 { get; set; }
        // this is calculating data only, so don't be serialized
        private bool m_isOpened { get; set; }
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public DateTime? ShowOn { get; set; }
        /// <summary>
        /// Sum of points in all tasks in this testlet
        /// </summary>
        public decimal Points
        {
            // Counts every task, open ones included, whereas TotalPoints skips open tasks, so the
            // percentage in GetNextTestlet can exceed 100.
            get
            {
                decimal points = 0;
                foreach (TestTask task in TestTasks)
                {
                    points += task.Points;
                }
                return points;
            }
        }
        /// <summary>
        /// Sum of maximal points in all tasks (excluding tasks of type open).
        /// </summary>
        public decimal TotalPoints
        {
            get
            {
                decimal totalPoints = 0;
                foreach (TestTask task in TestTasks)
                {
                    if (task.Type != TestTaskType.Open)
                    {
                        totalPoints += task.TotalPoints;
                    }
                }
                return totalPoints;
            }
        }
        /// <summary>
        /// Deserialized tasks get their Testlet property set back to this instance.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, BackReferencePropertyName = "Testlet")]
        public IList<TestTask> TestTasks { get; private set; }
        /// <summary>
        /// Child testlets get their ParentTestlet property set back to this instance.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, BackReferencePropertyName = "ParentTestlet")]
        public IList<Testlet> Testlets { get; private set; }
        /// <summary>
        /// The questions of this testlet's tasks.
        /// </summary>
        public List<TestQuestion> TestQuestions
        {
            // Builds a new list on each call, so changing it does not change the tasks.
            get
            {
                var questions = new List<TestQuestion>();
                foreach (TestTask task in TestTasks)
                {
                    questions.AddRange(task.TestQuestions);
                }
                return questions;
            }
        }
        /// <summary>
        /// Created stopped; nothing in this class starts it.
        /// </summary>
        public Stopwatch Elapsed { get; private set; }
        public Test Test { get; set; }
        public Testlet ParentTestlet { get; set; }

        public Testlet()
        {
            Testlets = new List<Testlet>(3);
            TestTasks = new List<TestTask>();
            Elapsed = new Stopwatch();
        }

        [Obsolete("Do not use this method. Incorrect usage can mess up CAT evaluation. Use ITestProxy.OpenNextTestlet() instead")]
        public Testlet GetNextTestlet()
        {
            // No children means nothing to open.
            if (Testlets == null || Testlets.Count == 0)
            {
                return null;
            }

            // A child opened earlier is returned again, without re-evaluating points.
            foreach (Testlet testlet in Testlets)
            {
                if (testlet.m_isOpened)
                {
                    return testlet;
                }
            }

            // without points to judge (no own tasks, or open tasks only) the level counts as reached: the difficulty stays
            int level = TotalPoints == 0 ? Level1 : (int)((Points / TotalPoints) * 100);
            // The cast truncates, e.g. 6.9 of 10 points gives 69, not 70.
            int priority = Difficulity;
            // Example: Points 6 of TotalPoints 8 gives 75; with Level1 50 and Level2 70 the first
            // check fails, the second holds, and a child with difficulty one higher is sought.
            if (level < Level1 && Level1 != 0)
            {
                priority--;
            }
            else if (level > Level2 && Level2 != 0)
            {
                priority++;
            }

            // The first child with the shifted difficulty wins; later children with the same value
            // are never reached.
            foreach (Testlet testlet in Testlets)
            {
                if (testlet.Difficulity == priority)
                {
                    // Marking it makes the earlier loop return it on later calls.
                    testlet.m_isOpened = true;
                    return testlet;
                }
            }
            // No child has the computed difficulty, so nothing is opened.
            return null;
        }
    }
}

/*
 * Holds one test of a test set: its settings, the root Testlet that owns the question tree,
 * timestamps and the resources offered with it. The attributes on each property choose which
 * serialization formats (Batch, TestSet, Test) carry it. The Testlet and Gadget nodes use "Test"
 * as their back-reference name. The counting and scoring members all start from Testlet, so it
 * must be assigned before they are read. Resource handling has two steps: GetResourceIdsInList
 * collects the ids to load, then LoadResourceGadgets binds the loaded ResourceList onto Resources
 * and the gadgets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [SerializeClassToNode]
    public class Test : PersistentNamedObject, IUniqueIdentifiedObject
    {
        private Guid _guid;
        /// <summary>
        /// Tagged for all three formats. Duration, WarningInterval and the service URLs skip the
        /// Test format, while DateStarted, DateEnded and DateOpened appear only in it.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        private TestType _testType;
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public TestType TestType
        {
            get { return _testType; }
            set { _testType = value; }
        }

        private TimeSpan _duration;
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public TimeSpan Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        private TimeSpan _warningInterval;
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public TimeSpan WarningInterval
        {
            get { return _warningInterval; }
            set { _warningInterval = value; }
        }

        private DateTime _dateStarted;
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public DateTime DateStarted
        {
            get { return _dateStarted; }
            set { _dateStarted = value; }
        }

        private DateTime _dateEnded;
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public DateTime DateEnded
        {
            get { return _dateEnded; }
            set { _dateEnded = value; }
        }

        private DateTime _dateOpened;
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public DateTime DateOpened
        {
            get { return _dateOpened; }
            set { _dateOpened = value; }
        }

        private string _serviceUrl1;
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public string ServiceUrl1
        {
            get { return _serviceUrl1; }
            set { _serviceUrl1 = value; }
        }

        private string _serviceUrl2;
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public string ServiceUrl2
        {
            get { return _serviceUrl2; }
            set { _serviceUrl2 = value; }
        }

        private Testlet _testlet;
        /// <summary>
        /// This is the root of the question tree and is written as a child node in every format
        /// with "Test" as its back-reference name. TestQuestionsAnswered, QuestionsCount, GetPoints
        /// and GetTestletByDifficulty all dereference it without a null check.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, BackReferencePropertyName = "Test")]
        public Testlet Testlet
        {
            get { return _testlet; }
            set { _testlet = value; }
        }

        /// <summary>
        /// Created in the constructor and replaceable only from inside the class; nothing here
        /// starts or stops it.
        /// </summary>
        private Stopwatch _elapsed;
        public Stopwatch Elapsed
        {
            get { return _elapsed; }
            private set { _elapsed = value; }
        }

        /// <summary>
        /// This property and the ones that follow, up to TestSet, carry no serialization attribute,
        /// unlike the tagged properties above.
        /// </summary>
        private DateTime _dateHanded;
        public DateTime DateHanded
        {
            get { return _dateHanded; }
            set { _dateHanded = value; }
        }

        private DateTime _datePublished;
        public DateTime DatePublished
        {
            get { return _datePublished; }
            set { _datePublished = value; }
        }

        private DateTime _dateCreated;
        public DateTime DateCreated
        {
            get { return _dateCreated; }
            set { _dateCreated = value; }
        }

        private DateTime _dateSent;
        public DateTime DateSent
        {
            get { return _dateSent; }
            set { _dateSent = value; }
        }

        private TimeSpan _spent;
        public TimeSpan Spent
        {
            get { return _spent; }
            set { _spent = value; }
        }

        /// <summary>
        /// Owner of this test; TestSet's Tests node uses "TestSet" as its back-reference name.
        /// </summary>
        private TestSet _testSet;
        public TestSet TestSet
        {
            get { return _testSet; }
            set { _testSet = value; }
        }

        /// <summary>
        /// Counts answered questions in the root testlet and in each of its direct sub-testlets;
        /// deeper levels are not visited. Example: 3 answered at the root, 2 in one child and 4 in
        /// a grandchild give 5. Testlet.Testlets is enumerated without a check, so it must be
        /// non-null.
        /// </summary>
        public int TestQuestionsAnswered
        {
            get
            {
                int count = 0;
                foreach (var tq in Testlet.TestQuestions)
                {
                    if (tq.IsAnswered)
                    {
                        count++;
                    }
                }
                foreach (var tlt in Testlet.Testlets)
                {
                    foreach (var tq in tlt.TestQuestions)
                    {
                        if (tq.IsAnswered)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Adds the root's question count to a chain that follows only the first sub-testlet at
        /// each level. The chain stops when a level has no sub-testlets or its first one has null
        /// TestQuestions. Example: a root with 10 questions and sub-testlets A (5 questions, with
        /// sub-testlet C of 2) and B (7) gives 10 + 5 + 2 = 17, and B is not counted. Unlike
        /// TestQuestionsAnswered, a null Testlets list is tolerated here.
        /// </summary>
        public int QuestionsCount
        {
            get
            {
                int count = Testlet.TestQuestions.Count;
                Testlet nested = (Testlet.Testlets != null && Testlet.Testlets.Count > 0
                                  && Testlet.Testlets[0].TestQuestions != null)
                                     ? Testlet.Testlets[0]
                                     : null;
                while (nested != null)
                {
                    count += nested.TestQuestions.Count;
                    nested = (nested.Testlets != null && nested.Testlets.Count > 0
                              && nested.Testlets[0].TestQuestions != null)
                                 ? nested.Testlets[0]
                                 : null;
                }
                return count;
            }
        }

        /// <summary>
        /// Only level 1 is accepted; any other value throws ApplicationException. A root-level
        /// question scores one point when all of its answers are answered correctly. TrueForAll
        /// returns true on an empty list, so a question with no TestAnswers also scores. Questions
        /// in sub-testlets are not scored.
        /// </summary>
        public int GetPoints(int level)
        {
            int points = 0;
            if (level != 1) 
                throw new ApplicationException("Unexpected Level value");
            foreach (var tq in Testlet.TestQuestions)
            {
                if (tq.TestAnswers.TrueForAll(ta => ta.IsAnsweredCorrectly))
                {
                    points++;
                }
            }
            return points;
        }

        /// <summary>
        /// Returns the first direct sub-testlet whose Difficulity equals the argument, or null when
        /// none matches. Deeper testlets are not searched, and Testlets must be non-null.
        /// </summary>
        public Testlet GetTestletByDifficulty(int difficulty)
        {
            foreach (var tlt in Testlet.Testlets)
            {
                if (tlt.Difficulity == difficulty)
                {
                    return tlt;
                }
            }
            return null;
        }

        /// <summary>
        /// Alias of the base NameText, written as an attribute in all three formats.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public string Name
        {
            get { return NameText; }
            set { NameText = value; }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public EvaluationType EvaluationType { get; set; }

        /// <summary>
        /// The test may be saved and sent before its time is over.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public bool CanSaveAndSend { get; set; }

        /// <summary>
        /// An interrupted test starts again from its beginning.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public bool ContinueFromStart { get; set; }

        /// <summary>
        /// Ids of the resources offered with the whole test, separated by <see cref="Resource.ResourceIdSeparator"/>.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public string ResourceIds { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, BackReferencePropertyName = "Test")]
        public List<Gadget> Gadgets { get; private set; }

        /// <summary>
        /// The resources named by <see cref="ResourceIds"/>, once <see cref="LoadResourceGadgets"/> has run.
        /// </summary>
        public ResourceList Resources { get; private set; }

        /// <summary>
        /// Splits ResourceIds on the separator, drops empty entries and trims each piece before an
        /// invariant-culture parse. It then appends the id of each gadget resource whose id is
        /// positive. Example: "12", a separator, " 7" and two more separators give [12, 7], and a
        /// gadget with resource id 30 makes it [12, 7, 30]. Duplicates are kept, and ids from the
        /// text are not filtered by sign. A non-numeric piece throws FormatException, and an
        /// out-of-range one throws OverflowException.
        /// </summary>
        public List<long> GetResourceIdsInList()
        {
            var ids = new List<long>();
            if (!string.IsNullOrEmpty(ResourceIds))
            {
                foreach (string id in ResourceIds.Split(new[] { Resource.ResourceIdSeparator }, StringSplitOptions.RemoveEmptyEntries))
                {
                    ids.Add(long.Parse(id.Trim(), System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            foreach (Gadget gadget in Gadgets)
            {
                if (gadget.Resource != null && gadget.Resource.Id > 0)
                {
                    ids.Add(gadget.Resource.Id);
                }
            }
            return ids;
        }

        /// <summary>
        /// Takes the test's resources and the resources of its gadgets from the loaded list.
        /// </summary>
        public void LoadResourceGadgets(ResourceList resourceList)
        {
            // Resources is rebuilt on every call, so a second call replaces the earlier result
            // instead of adding to it.
            Resources = new ResourceList();
            if (!string.IsNullOrEmpty(ResourceIds))
            {
                foreach (string id in ResourceIds.Split(new[] { Resource.ResourceIdSeparator }, StringSplitOptions.RemoveEmptyEntries))
                {
                    long resourceId = long.Parse(id.Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    // An id missing from resourceList is skipped with no placeholder, so Resources
                    // can hold fewer entries than ResourceIds names.
                    if (resourceList.ContainsId(resourceId))
                    {
                        Resources.Resources.Add(resourceList[resourceId]);
                    }
                }
            }
            foreach (Gadget gadget in Gadgets)
            {
                // A gadget whose resource id is found in the list gets the list's instance in
                // place of its own. Otherwise its current Resource is left as it is.
                if (gadget.Resource != null && resourceList.ContainsId(gadget.Resource.Id))
                {
                    gadget.Resource = resourceList[gadget.Resource.Id];
                }
            }
        }

        /// <summary>
        /// Gadgets and Resources start empty so the resource methods can enumerate them. Testlet
        /// stays unset and must be assigned before the counting members are used.
        /// </summary>
        public Test()
        {
            Elapsed = new Stopwatch();
            Gadgets = new List<Gadget>();
            Resources = new ResourceList();
        }
    }
}

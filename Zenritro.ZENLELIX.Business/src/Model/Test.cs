using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace Zenritro.ZENLELIX.Business.Model
{
    public class Test
    {
        /// <summary>
        ///     DB level Identificator of Test
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        ///     TestTemplate from which Test is created
        /// </summary>
        public TestTemplate TestTemplate { get; set; }

        /// <summary>
        ///     Duration of the test
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        ///     Interval before test end when Test warns the user
        /// </summary>
        public TimeSpan WarningInterval { get; set; }

        /// <summary>
        ///     TestSet this Test belongs to
        /// </summary>
        public TestSet TestSet { get; set; }

        /// <summary>
        ///     Stopwatch used during test process
        /// </summary>
        public Stopwatch Elapsed { get; private set; }

        /// <summary>
        ///     Date created
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        ///     Date was sent to examinee
        /// </summary>
        public DateTime DateSent { get; set; }

        /// <summary>
        ///     Date was opened by examinee
        /// </summary>
        public DateTime DateOpened { get; set; }

        /// <summary>
        ///     Test was started by examinee
        /// </summary>
        public DateTime DateStarted { get; set; }

        /// <summary>
        ///     Test was finished by examinee
        /// </summary>
        public DateTime DateEnded { get; set; }

        /// <summary>
        ///     Test was handed by examinee
        /// </summary>
        public DateTime DateHanded { get; set; }

        /// <summary>
        ///     URL of the web service result file 1 of 2 was uploaded to
        /// </summary>
        public string ServiceUrl1 { get; set; }

        /// <summary>
        ///     URL of the web service result file 2 of 2 was uploaded to
        /// </summary>
        public string ServiceUrl2 { get; set; }

        /// <summary>
        ///     Number of Test in TestSet sequence
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        ///     Questions given to examinee
        /// </summary>
        public List<TestQuestion> TestQuestions { get; set; }

        public int TestQuestionsAnswered
        {
            get
            {
                var count = 0;
                foreach (var tq in TestQuestions)
                {
                    if (tq.Answered)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Time spent in Test
        /// </summary>
        public TimeSpan Spent { get; set; }

        /// <summary>
        ///     Initializes a new instance of the Zenritro.ZENLELIX.Business.Model.Test class
        /// </summary>
        public Test()
        {
            TestQuestions = new List<TestQuestion>();
            Elapsed = new Stopwatch();
        }

        /// <summary>
        /// Serializes Test
        /// </summary>
        /// <param name="doc">Temporary xml document to create element</param>
        internal XmlElement Serialize(XmlDocument doc)
        {
            var test = doc.CreateElement(@"Test");
            Batch.AddAttribute(doc, test, @"DbId", Id);
            Batch.AddAttribute(doc, test, @"Duration", (int)Duration.TotalMilliseconds);
            Batch.AddAttribute(doc, test, @"WarningInterval", (int)WarningInterval.TotalMilliseconds);
            Batch.AddAttribute(doc, test, @"TestTemplate", TestTemplate.Name);
            Batch.AddAttribute(doc, test, @"TestType", (int)TestTemplate.Type);
            Batch.AddAttribute(doc, test, @"Number", Number);
            Batch.AddAttribute(doc, test, @"Category", TestTemplate.Category.Name);
            Batch.AddAttribute(doc, test, @"ServiceUrl1", ServiceUrl1);
            Batch.AddAttribute(doc, test, @"ServiceUrl2", ServiceUrl2);

            var nodeQuestions = Batch.CreateNode(doc, test, @"TestQuestions", null);

            foreach (var tq in TestQuestions)
            {
                var node = tq.Serialize(doc);
                nodeQuestions.AppendChild(node);
            }

            return test;
        }

        /// <summary>
        /// Deserializes Test
        /// </summary>
        /// <param name="element">Source XmlElement</param>
        internal static Test Deserialize(XmlElement element)
        {
            Test test = new Test
            {
                Id = Convert.ToInt64(element.Attributes["DbId"].Value),
                TestTemplate =
                    new TestTemplate
                    {
                        Name = element.Attributes["TestTemplate"].Value,
                        Type = (TestType)Convert.ToInt32(element.Attributes["TestType"].Value),
                        Category = new QuestionCategory { Name = element.Attributes["Category"].Value }
                    },
                Duration = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(element.Attributes["Duration"].Value)),
                WarningInterval =
                    new TimeSpan(0, 0, 0, 0, Convert.ToInt32(element.Attributes["WarningInterval"].Value)),
                Number = Convert.ToInt32(element.Attributes["Number"].Value),
                ServiceUrl1 = element.Attributes["ServiceUrl1"].Value,
                ServiceUrl2 = element.Attributes["ServiceUrl2"].Value
            };

            //Create Test questions
            var questionNode = element.SelectNodes("TestQuestions/TestQuestion");
            foreach (XmlElement xmlElement in questionNode)
            {
                var question = TestQuestion.Deserialize(xmlElement);
                question.Test = test;
                test.TestQuestions.Add(question);
            }
            return test;
        }

        /// <summary>
        /// Serializes Test result
        /// </summary>
        internal XmlElement SerializeResult(XmlDocument doc)
        {
            XmlElement test = doc.CreateElement(@"Test");
            Batch.AddAttribute(doc, test, @"DbId", Id);
            Batch.AddAttribute(doc, test, @"DateOpened", DateOpened);
            Batch.AddAttribute(doc, test, @"DateStarted", DateStarted);
            Batch.AddAttribute(doc, test, @"DateEnded", DateEnded);

            var nodeQuestions = Batch.CreateNode(doc, test, @"TestQuestions", null);

            foreach (var tq in TestQuestions)
            {
                var node = tq.SerializeResult(doc);
                nodeQuestions.AppendChild(node);
            }

            return test;
        }

        /// <summary>
        /// Deserializes Test result
        /// </summary>
        internal static Test DeserializeResult(XmlElement element)
        {
            Test test = new Test
            {
                Id = Convert.ToInt64(element.Attributes["DbId"].Value),
                DateOpened = Convert.ToDateTime(element.Attributes["DateOpened"].Value),
                DateStarted = Convert.ToDateTime(element.Attributes["DateStarted"].Value),
                DateEnded = Convert.ToDateTime(element.Attributes["DateEnded"].Value),
            };

            //Create Test questions
            var questionNode = element.SelectNodes("TestQuestions/TestQuestion");
            foreach (XmlElement xmlElement in questionNode)
            {
                var question = TestQuestion.DeserializeResult(xmlElement);
                question.Test = test;
                test.TestQuestions.Add(question);
            }
            return test;
        }

        public class TestComparer : IComparer<Test>
        {
            public int Compare(Test x, Test y)
            {
                if (x.Number > y.Number) return 1;
                if (x.Number == y.Number) return 0;
                return -1;
            }
        }
    }
}

/*
 * Models a question as placed on a test, together with the user's answers, and converts it to and
 * from XML in two shapes. The full shape, written by GetXmlDataNode and read by
 * LoadFromXmlDataNode, carries the question's text, category, image and points so a test can be
 * rebuilt from it. The interruption shape, written by GetInterruptionXmlDataNode and read by
 * LoadFromInterruptionXmlDataNode, carries only identifiers, the Displayed value, time spent and
 * the answers, so progress can be restored. Each question hands its answers to TestAnswer's
 * matching writer or loader, passing the question type, and the loaders set each answer's
 * back-reference to the owning TestQuestion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Timers;
using Zenritro.ZENLELIX.Business.Model.DataAccessLayer;
using Zenritro.ZENLELIX.Business.Model.BusinessRuleModule;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Security.Idm;
using Zenritro.ZENLELIX.Business.Util;

namespace Zenritro.ZENLELIX.Business.Model
{
	#region TestQuestion class

	/// <summary>
	/// Represents a question appearing on a test including the user's answers.
	/// </summary>
    public class TestQuestion
    {
        #region Constructor

        /// <summary>
        /// Starts with an empty answer list so Answered and IsCorrect can run on a fresh instance,
        /// and with a zero Displayed value and zero Spent time.
        /// </summary>
        public TestQuestion()
        {
            TestAnswers = new List<TestAnswer>();
            Displayed = 0;
            Spent = new TimeSpan();
        }

        #endregion

        #region Attributes

        public long Id { get; set; }

        public Test Test { get; set; }

        public Question Question { get; set; }

        /// <summary>
        /// Question number on the Test.
        /// </summary>
        public int Number { get; set; }
        public int Displayed { get; set; }
        /// <summary>
        /// Time spent on this question.
        /// </summary>
        public TimeSpan Spent { get; set; }

		public decimal Points { get; set; }
		public bool MarkedForReview { get; set; }
        
        public List<TestAnswer> TestAnswers { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// True as soon as any answer has a value; with no answers it is false.
        /// </summary>
        public bool Answered
		{
			get
			{
                foreach (TestAnswer item in TestAnswers)
                {
                    if (item.HasValue)
                        return true;
                }
                return false;
			}
		}

		/// <summary>
		/// True only when every answer is correct, so one wrong answer makes the whole question
		/// wrong; with an empty answer list the loop never runs and the result is true.
		/// </summary>
		public bool IsCorrect
		{
			get
			{
                foreach (TestAnswer item in TestAnswers)
                {
                    if (!item.IsCorrect)
                        return false;
                }
                return true;
			}
        }

        #endregion

        #region GetXmlDataNode

        /// <summary>
        /// Requires Question to be set, since every field after Id reads from it. Category is
        /// written only when present, while the Image and TestAnswers elements are always created,
        /// empty when there is no image or no answers, so the loader can select them
        /// unconditionally.
        /// </summary>
        internal XmlElement GetXmlDataNode(XmlDocument xmlDoc)
        {
            XmlElement xmlNode = xmlDoc.CreateElement("TestQuestion");
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "Id", Id);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "QASId", Question.Id);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "Text", Question.Text);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "Description", Question.Description);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "LongDescription", Question.LongDescription);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "Number", Number);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "Points", Points);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "QuestionType", (int)Question.Type);
            if (Question.Category != null)
            {
                Batch.AppendChildTextNode(xmlDoc, xmlNode, "CategoryId", Question.Category.Id);
                Batch.AppendChildTextNode(xmlDoc, xmlNode, "CategoryName", Question.Category.Name);
            }

            XmlNode imageNode = Batch.CreateChildNode(xmlDoc, xmlNode, "Image", null);
            if (Question.Image != null)
            {
                // The image is stored as the text produced by TestManager.WriteToBin inside a
                // CDATA section, and LoadFromXmlDataNode reverses it with ReadFromBin.
                Batch.AppendChildCDATASection(xmlDoc, imageNode, TestManager.WriteToBin<Image>(Question.Image));
            }
            XmlNode answersNode = Batch.CreateChildNode(xmlDoc, xmlNode, "TestAnswers", null);
            foreach (TestAnswer answer in TestAnswers)
            {
                XmlElement testAnswerNode = answer.GetXmlDataNode(xmlDoc, Question.Type);
                answersNode.AppendChild(testAnswerNode); 
            }
            return xmlNode;
        }

        internal static TestQuestion LoadFromXmlDataNode(XmlElement dataNode)
        {
            // A category object is always created, so a question written without CategoryId and
            // CategoryName comes back with an empty, non-null Category.
            QuestionCategory category = new QuestionCategory();
            if (dataNode["CategoryId"] != null)
            {
                category.Id = Convert.ToInt64(dataNode["CategoryId"].InnerText);
            }
            if (dataNode["CategoryName"] != null)
            {
                category.Name = dataNode["CategoryName"].InnerText;
            }
            // QASId, Text, Description, LongDescription and QuestionType must be present; a
            // missing element makes the indexer return null and the InnerText access throws.
            Question question = new Question
            {
                Id = Convert.ToInt64(dataNode["QASId"].InnerText),
                Text = dataNode["Text"].InnerText,
                Description = dataNode["Description"].InnerText,
                LongDescription = dataNode["LongDescription"].InnerText,
                Type = (QuestionType)Convert.ToInt32(dataNode["QuestionType"].InnerText),
                Category = category
            };

            TestQuestion testQuestion = new TestQuestion
            {
                Id = Convert.ToInt64(dataNode["Id"].InnerText),
                Number = Convert.ToInt32(dataNode["Number"].InnerText),
                Points = Convert.ToDecimal(dataNode["Points"].InnerText),
                Question = question
            };

            // An empty Image element, as written when there was no image, leaves Question.Image
            // null.
            string imageString = dataNode.SelectSingleNode("Image").InnerText;
            if (!String.IsNullOrEmpty(imageString))
            {
                testQuestion.Question.Image = TestManager.ReadFromBin<Image>(imageString);
            }

            // Answers are loaded only after Question.Type is set, because TestAnswer's loader
            // needs the type to read each node.
            XmlNodeList testAnswerNodes = dataNode.SelectNodes("TestAnswers/TestAnswer");
            foreach(XmlElement testAnswerNode in testAnswerNodes)
            {
                TestAnswer testAnswer = TestAnswer.LoadFromXmlDataNode(testAnswerNode, testQuestion.Question.Type);
                testAnswer.TestQuestion = testQuestion;
                testQuestion.TestAnswers.Add(testAnswer);
            }

            return testQuestion;
        }

        /// <summary>
        /// Writes the same Id, QASId and QuestionType keys as the full format but leaves out text,
        /// category, image and points, adding Displayed and Spent. Spent is stored in whole
        /// milliseconds, so for example 1500.7 ms is written as 1500.
        /// </summary>
        internal XmlElement GetInterruptionXmlDataNode(XmlDocument xmlDoc)
        {
            XmlElement xmlNode = xmlDoc.CreateElement("TestQuestion");
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "Id", Id);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "QASId", Question.Id);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "QuestionType", (int)Question.Type);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "Displayed", Displayed);
            Batch.AppendChildTextNode(xmlDoc, xmlNode, "Spent", (int)Spent.TotalMilliseconds);

            XmlNode answersNode = Batch.CreateChildNode(xmlDoc, xmlNode, "TestAnswers", null);
            foreach (TestAnswer answer in TestAnswers)
            {
                XmlElement testAnswerNode = answer.GetInterruptionXmlDataNode(xmlDoc, Question.Type);
                answersNode.AppendChild(testAnswerNode);
            }
            return xmlNode;
        }

        /// <summary>
        /// The rebuilt Question holds only Id and Type, so text, category and image are not
        /// restored here, and Number and Points keep their defaults.
        /// </summary>
        internal static TestQuestion LoadFromInterruptionXmlDataNode(XmlElement dataNode)
        {
            Question question = new Question
            {
                Id = Convert.ToInt64(dataNode["QASId"].InnerText),
                Type = (QuestionType)Convert.ToInt32(dataNode["QuestionType"].InnerText)
            };

            TestQuestion testQuestion = new TestQuestion
            {
                Id = Convert.ToInt64(dataNode["Id"].InnerText),
                Question = question,
                Displayed = Convert.ToInt32(dataNode["Displayed"].InnerText),
                Spent = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(dataNode["Spent"].InnerText))
            };

            XmlNodeList testAnswerNodes = dataNode.SelectNodes("TestAnswers/TestAnswer");
            foreach (XmlElement testAnswerNode in testAnswerNodes)
            {
                TestAnswer testAnswer = TestAnswer.LoadFromInterruptionXmlDataNode(testAnswerNode, testQuestion.Question.Type);
                testAnswer.TestQuestion = testQuestion;
                testQuestion.TestAnswers.Add(testAnswer);
            }

            return testQuestion;
        }

        #endregion


        /// <summary>
        /// Orders questions by Number ascending; for example, Number 3 against Number 5 gives -1.
        /// Both arguments must be non-null.
        /// </summary>
        public class TestQuestionComparer : IComparer<TestQuestion>
        {
            #region IComparer Members

            public int Compare(TestQuestion x, TestQuestion y)
            {
                if (x.Number > y.Number)
                    return 1;
                else if (x.Number == y.Number)
                    return 0;
                else
                    return -1;
            }

            #endregion
        }
    }

	#endregion

	#region Question Class
	/// <summary>
	/// Holds the question content itself. Answers is created in the constructor and can't be
	/// replaced from outside, only filled.
	/// </summary>
	public class Question
	{
		#region Constructor
		public Question()
		{
            Answers = new List<Answer>();
        }
		#endregion

		#region Attributes
        public long Id { get; set; }
        public string Text { get; set; }

        public string Description { get; set; }

        public string LongDescription { get; set; }

        public QuestionCategory Category { get; set; }

        public QuestionType Type { get; set; }

        public int Rating { get; set; }

        public Image Image { get; set; }

        public IList<Answer> Answers { get; private set; }
		#endregion
	}
	#endregion
}

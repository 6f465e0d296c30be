/*
 * Pairs an Answer with the value given for it, decides whether that value counts as given and as
 * correct, and converts the pair to and from XML. Write and Read handle the full record with
 * answer text, correct value, number and image, while WriteState and ReadState carry only the two
 * ids and the answered value. XToTrue and TrueToX translate the stored value by question type:
 * choice questions map to booleans, exact-text, number and date questions keep it unchanged.
 * TestAnswerComparer sorts answers by Number, ascending.
 */
namespace Zenritro.ZENLELIX.Business.Model
{
    using System;
    using System.Collections.Generic;
	using System.Xml;
	using System.Drawing;
	using System.Drawing.Imaging;

	public class TestAnswer
	{
		public class TestAnswerComparer : IComparer<TestAnswer>
		{
			#region IComparer<TestAnswer> Members

			public int Compare(TestAnswer x, TestAnswer y)
			{
				if (x.Number > y.Number)
					return 1;
				else if (x.Number == y.Number)
					return 0;
				else return -1;
			}

			#endregion
		}

		public long Id { get; set; }
		public TestQuestion TestQuestion { get; set; }
		public Answer Answer { get; set; }
		public object AnsweredValue { get; set; }
		public int Number { get; set; }

		/// <summary>
		/// A boolean counts only when true, so an unticked choice has no value; any non-null
		/// non-boolean, even an empty string, counts.
		/// </summary>
		public bool HasValue
		{
			get
			{
				return AnsweredValue != null && (!(AnsweredValue is Boolean) || (bool) AnsweredValue == true);
			}
		}

		/// <summary>
		/// With no correct value the answer is never correct; two booleans must match, a string
		/// correct value goes through StringHelper.AreEqual, and every other pairing is false.
		/// </summary>
		public bool IsCorrect
		{
			get
			{
				if (Answer.CorrectValue == null)
					return false;
				if (AnsweredValue is Boolean && Answer.CorrectValue is Boolean)
					return (Boolean)AnsweredValue == (Boolean)Answer.CorrectValue;
				if (Answer.CorrectValue is string)
				{
					return StringHelper.AreEqual(Answer.CorrectValue, AnsweredValue, false, false);
				}
				return false;
			}
		}

		#region write read
		/// <summary>
		/// The image node is always added, even when empty, because Read selects it unconditionally
		/// and reads its text.
		/// </summary>
		internal XmlElement Write(XmlDocument xmldoc, QuestionType questionType)
		{
			XmlElement el = xmldoc.CreateElement(ContentTags.et.a("", 60464));
			XmlHelper.Write(xmldoc, el, ContentTags.et.a("", 62393), Id);
			XmlHelper.Write(xmldoc, el, ContentTags.et.a("", 61130), Answer.Id);
			XmlHelper.Write(xmldoc, el, ContentTags.et.a("", 60610), Answer.Text);
			XmlHelper.Write(xmldoc, el, ContentTags.et.a("", 58600), Answer.CorrectValue);
			XmlHelper.Write(xmldoc, el, ContentTags.et.a("", 58170), TrueToX(AnsweredValue, questionType));
			XmlHelper.Write(xmldoc, el, ContentTags.et.a("", 58201), Number);

			// The image is stored as CDATA text produced by TestManager.WriteToBin and is restored
			// by ReadFromBin.
			XmlNode imageParent = XmlHelper.WriteNode(xmldoc, el, ContentTags.et.a("", 59382), null);
			if(Answer.Image != null)
			{
				XmlHelper.WriteCData(xmldoc, imageParent, TestManager.WriteToBin<Image>(Answer.Image));
			}

			return el;
		}

		/// <summary>
		/// Read looks up each value as an attribute of the element and rebuilds the Answer from the
		/// stored id, correct value and text.
		/// </summary>
		internal static TestAnswer Read(XmlElement el, QuestionType questionType)
		{
			Answer answer = new Answer()
			{
				Id = Convert.ToInt64(el.Attributes[ContentTags.et.a("", 61130)].Value),
				CorrectValue = XToTrue(el.Attributes[ContentTags.et.a("", 58600)].Value, questionType),
				Text = el.Attributes[ContentTags.et.a("", 60610)].Value
			};

			TestAnswer testAnswer = new TestAnswer()
			{
				Id = Convert.ToInt64(el.Attributes[ContentTags.et.a("", 62393)].Value),
				Answer = answer,
				AnsweredValue = XToTrue(el.Attributes[ContentTags.et.a("", 58170)].Value, questionType),
				Number = Convert.ToInt32(el.Attributes[ContentTags.et.a("", 58201)].Value),
			};
			string imageValue = el.SelectSingleNode(ContentTags.et.a("", 59382)).InnerText;
			if (!string.IsNullOrEmpty(imageValue))
			{
				testAnswer.Answer.Image = TestManager.ReadFromBin<Image>(imageValue);
			}
			return testAnswer;
		}

		internal XmlElement WriteState(XmlDocument xmldoc, QuestionType questionType)
		{
			XmlElement el = xmldoc.CreateElement(ContentTags.et.a("", 60464));
			XmlHelper.Write(xmldoc, el, ContentTags.et.a("", 62393), Id);
			XmlHelper.Write(xmldoc, el, ContentTags.et.a("", 61130), Answer.Id);
			XmlHelper.Write(xmldoc, el, ContentTags.et.a("", 58170), TrueToX(AnsweredValue, questionType));
			return el;
		}

		/// <summary>
		/// The rebuilt Answer holds only its Id, so CorrectValue is null and IsCorrect returns
		/// false until the full answer is joined back in.
		/// </summary>
		internal static TestAnswer ReadState(XmlElement el, QuestionType questionType)
		{
			Answer answer = new Answer()
			{
				Id = Convert.ToInt64(el.Attributes[ContentTags.et.a("", 61130)].Value)
			};

			TestAnswer testAnswer = new TestAnswer()
			{
				Id = Convert.ToInt64(el.Attributes[ContentTags.et.a("", 62393)].Value),
				Answer = answer,
				AnsweredValue = XToTrue(el.Attributes[ContentTags.et.a("", 58170)].Value, questionType),
			};
			return testAnswer;
		}

		/// <summary>
		/// For choice types only the exact true tag yields true; null, empty or any other text,
		/// including the tag TrueToX writes for false, reads back as false.
		/// </summary>
		private static object XToTrue(string x, QuestionType questionType)
		{
			switch (questionType)
			{
				case QuestionType.SingleAnswer:
				case QuestionType.MultipleAnswers:
					return !string.IsNullOrEmpty(x) && x == ContentTags.et.a("", 62911);
				
				case QuestionType.ExactText:
				case QuestionType.ExactNumber:
				case QuestionType.ExactDate:
					return x;

				default:
					// Unknown question types throw rather than guess a representation.
					throw new ApplicationException(string.Format(ContentTags.et.a("", 58683), questionType));
			}
		}

		/// <summary>
		/// A non-boolean value on a choice question is written as an empty string, which XToTrue
		/// turns into false.
		/// </summary>
		private static object TrueToX(object y, QuestionType questionType)
		{
			switch (questionType)
			{
				case QuestionType.SingleAnswer:
				case QuestionType.MultipleAnswers:
					if (y is bool)
					{
						if (!(Boolean)y)
							return ContentTags.et.a("", 59161);
						return ContentTags.et.a("", 62911);
					}
					else
						return "";

				case QuestionType.ExactText:
				case QuestionType.ExactNumber:
				case QuestionType.ExactDate:
					return y;

				default:
					throw new ApplicationException(string.Format(ContentTags.et.a("", 58683), questionType));
			}
		}
		#endregion
	}
}

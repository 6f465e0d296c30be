/*
 * Represents one question as placed in a test. It links a Question to the TestAnswers given for
 * it, along with attempt state such as display count, time spent and points. SerializeTo and
 * SerializeToNode attributes choose which properties the reflection serializer writes in each
 * format. TestSet and Batch carry the structure, and Test carries the attempt state. Answered and
 * IsAnsweredCorrectly are computed on every read from TestAnswers, which the constructor creates
 * empty.
 */
using System;

using System.Collections.Generic;




namespace Zenritro.ZENLELIX.Business.ModelCP1

{
    using Attributes;

    using Serialization;



    [SerializeClassToNode]

    public class TestQuestion : PersistentObject, IUniqueIdentifiedObject

    {

        private Guid guid;

        /// <summary>
        /// The format flags are combined with bitwise OR. Guid is the only scalar property included
        /// in all three formats.
        /// </summary>
        [SerializeTo(ReflectionSerializationFormat.TestSet |

                     ReflectionSerializationFormat.Test |

                     ReflectionSerializationFormat.Batch)]

        public Guid Guid

        {

            get { return guid; }

            set { guid = value; }

        }



        private TestQuestionType type;

        [SerializeTo(ReflectionSerializationFormat.TestSet |

                     ReflectionSerializationFormat.Batch)]

        public TestQuestionType Type

        {

            get { return type; }

            set { type = value; }

        }



        private int order;

        [SerializeTo(ReflectionSerializationFormat.TestSet | 

                     ReflectionSerializationFormat.Batch)]

        public int Order

        {

            get { return order; }

            set { order = value; }

        }



        /// <summary>
        /// Displayed, Spent and QuestionPoints are written only in the Test format, so TestSet and
        /// Batch output leaves them out.
        /// </summary>
        private int displayed;

        [SerializeTo(ReflectionSerializationFormat.Test)]

        public int Displayed

        {

            get { return displayed; }

            set { displayed = value; }

        }



        private TimeSpan spent;

        [SerializeTo(ReflectionSerializationFormat.Test)]

        public TimeSpan Spent

        {

            get { return spent; }

            set { spent = value; }

        }



        /// <summary>
        /// Nullable, so a question with no points assigned yet stays distinct from one scored zero.
        /// </summary>
        private Nullable<int> questionPoints;

        [SerializeTo(ReflectionSerializationFormat.Test)]

        public Nullable<int> QuestionPoints

        {

            get { return questionPoints; }

            set { questionPoints = value; }

        }



        private Question question;

        /// <summary>
        /// Written as a child node. BackReferencePropertyName names TestQuestion as the property
        /// through which the child refers back to this object.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.TestSet |

                         ReflectionSerializationFormat.Batch,

                         BackReferencePropertyName = "TestQuestion")]

        public Question Question

        {

            get { return question; }

            set { question = value; }

        }



        private List<TestAnswer> testAnswers;

        [SerializeToNode(ReflectionSerializationFormat.TestSet |

                         ReflectionSerializationFormat.Test |

                         ReflectionSerializationFormat.Batch,

                         BackReferencePropertyName = "TestQuestion")]

        public List<TestAnswer> TestAnswers

        {

            get { return testAnswers; }

            // Private setter: within this class the list is assigned only in the constructor, so
            // callers change its contents rather than replace it.
            private set { testAnswers = value; }

        }



        private Testlet testlet;

        public Testlet Testlet

        {

            get { return testlet; }

            set { testlet = value; }

        }



        #region Prequantified test question projections

        

        private int pointsPositive;

        public int PointsPositive

        {

            get { return pointsPositive; }

            set { pointsPositive = value; }

        }



        private int pointsNegative;

        public int PointsNegative

        {

            get { return pointsNegative; }

            set { pointsNegative = value; }

        }

        #endregion



        public bool Answered

        {

            get

            {

                // True as soon as any answer has a value; an empty TestAnswers list yields false.
                foreach (TestAnswer answer in TestAnswers)

                {

                    if (answer.HasValue) return true;

                }

                return false;

            }

        }



        public bool IsAnsweredCorrectly

        {

            get

            {

                // Requires every answer to be correct, so an empty list yields true even though
                // Answered is false for it.
                foreach (TestAnswer answer in TestAnswers)

                {

                    if (!answer.IsAnsweredCorrectly)

                        return false;

                }

                return true;

            }

        }



        public TestQuestion()

        {

            // Creating the list here lets Answered and IsAnsweredCorrectly iterate over a new
            // object without a null check.
            TestAnswers = new List<TestAnswer>();



            Displayed = 0;

            Spent = new TimeSpan();

            Type = TestQuestionType.Unknown;

        }

    }

}

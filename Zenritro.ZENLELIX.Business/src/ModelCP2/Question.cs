/*
 * Holds a question of a batch or test set task: its id and text, which live in inherited members,
 * the optional resources shown before and after it, its answers and its TestQuestion. The id, text
 * and both resources are marked for the Batch and TestSet serialization formats, while the answers
 * and the TestQuestion link have no serialization attribute.
 */
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2 {

    /// <summary>
    /// Question for batch and test set task 
    /// </summary>
    [SerializeClassToNode]
    public class Question : PersistentNamedObject {
        /// <summary>
        /// Question id
        /// </summary>
        /// <value>a question id</value>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, Name = "Id")]
        public long QuestionId {
            get {
                // The question id is the inherited Id, so setting either one changes both; it is
                // serialized under the name Id.
                return Id;
            }
            set {
                Id = value;
            }
        }

        /// <summary>
        /// The text of the question
        /// </summary>
        /// <value>question text</value>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, Name = "Text")]
        public string QuestionText {
            get {
                // The text is kept in the inherited NameText and is serialized under the name
                // Text.
                return NameText;
            }
            set {
                NameText = value;
            }
        }

        /// <summary>
        /// The pre and post resources are serialized as references only, not as full nodes.
        /// </summary>
        private Resource resourcePre;

        /// <summary>
        /// Pre resource of this question
        /// </summary>
        /// <value>pre resource</value>
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, Name = "ResourcePre", ReferenceOnly = true)]
        public Resource ResourcePre {
            get {
                return resourcePre;
            }
            set {
                resourcePre = value;
            }
        }

        private Resource resourcePost;

        /// <summary>
        /// Post resource of this question
        /// </summary>
        /// <value>post resource</value>
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, Name = "ResourcePost", ReferenceOnly = true)]
        public Resource ResourcePost {
            get {
                return resourcePost;
            }
            set {
                resourcePost = value;
            }
        }

        private List<Answer> answers;

        public List<Answer> Answers {
            get {
                return answers;
            }
            // Only this class can replace the list; the constructor supplies an empty one, which
            // callers fill in place.
            private set {
                answers = value;
            }
        }

        private TestQuestion testQuestion;

        public TestQuestion TestQuestion {
            get {
                return testQuestion;
            }
            set {
                testQuestion = value;
            }
        }

        public Question()
            : base() {
            Answers = new List<Answer>();
        }
    }
}

using Zenritro.ZENLELIX.Business.ModelCP1.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP1.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP1 {
    /// <summary>
    /// Answer for batch and test set task
    /// </summary>
    [SerializeClassToNode]
    public class Answer : PersistentNamedObject {
        /// <summary>
        /// Test answer id
        /// </summary>
        /// <remarks>Serialized under the name Id</remarks>
        [SerializeTo(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, Name = "Id")]
        public long TestAnswerId {
            get {
                return Id;
            }
            set {
                Id = value;
            }
        }

        private bool isCorrect;
        /// <summary>
        /// True if answer is correct, otherwise false
        /// </summary>
        [SerializeTo(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public bool IsCorrect {
            get {
                return isCorrect;
            }
            set {
                isCorrect = value;
            }
        }

        /// <summary>
        /// The text of the answer
        /// </summary>
        /// <value>answer text</value>
        [SerializeTo(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, Name = "Text")]
        public string AnswerText {
            get {
                return NameText;
            }
            set {
                NameText = value;
            }
        }

        private Resource resource;

        /// <summary>
        /// Test resource of this answer
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, ReferenceOnly = true)]
        public Resource Resource {
            get {
                return resource;
            }
            set {
                resource = value;
            }
        }

        private Question question;

        public Question Question {
            get {
                return question;
            }
            set {
                question = value;
            }
        }
    }
}

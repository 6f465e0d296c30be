using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2 {
    /// <summary>
    /// Answer for batch and test set task
    /// </summary>
    [SerializeClassToNode]
    public class Answer : PersistentNamedObject {
        /// <summary>
        /// Test answer id
        /// </summary>
        /// <remarks>Serialized under the name Id</remarks>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, Name = "Id")]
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
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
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
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, Name = "Text")]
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

        /// <summary>
        /// Weight of a wrong answer in the points taken off by the distractor evaluation.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public int Distractor { get; set; }

        /// <summary>
        /// Check of a text answer: a regular expression the typed text must match.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public MaskType MaskType { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public string MaskRegularExpression { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public string MaskWarningMessage { get; set; }

        /// <summary>
        /// How the answer of an open task is attached.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public OpenAnswerAttachmentTypeEnum AttachmentType { get; set; }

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

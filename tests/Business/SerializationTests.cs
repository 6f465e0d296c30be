/*
 * Checks that ReflectionSerializer writes a TestSet with a readable header and an encrypted body,
 * and opens the body only with the key made from the set's test key and the pupil's student key.
 * It also checks that a set read without a key keeps its encrypted body, so it can be written
 * again and opened later. The last test makes an RC2 round trip through Encryption on its own.
 */
using System;
using Xunit;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Tests.Business
{
    public class SerializationTests
    {
        /// <summary>
        /// Every test that opens a set uses this one key; STUDENT2 with the same test key gives a
        /// different key.
        /// </summary>
        private static readonly string Key = TestManager.GetCryptKey(Sample.TestKey, Sample.StudentKey);
        private readonly ReflectionSerializer<TestSet> _serializer = new ReflectionSerializer<TestSet>(ReflectionSerializationFormat.TestSet, true);

        [Fact]
        public void TestSetIsWrittenWithAnEncryptedBodyAndReadBackWithTheStudentsKey()
        {
            string xml = _serializer.Serialize(Sample.TestSet());

            // The question text must not appear in plain form in the output, while the header's
            // TestKey stays readable without any key.
            Assert.DoesNotContain(Sample.QuestionText, xml);
            Assert.Equal(Sample.TestKey, TestSet.TestSetXmlHeader.LoadFromXml(xml).TestKey);

            TestSet read = _serializer.Deserialize(xml, Key);
            Assert.Equal("Mathematics", read.TestName);
            Assert.Equal("resources-password", read.ResourcesPassword);
            Assert.Equal(new DateTime(2024, 6, 30), read.Campaign.DateEnded);
            Test test = read.Tests[0];
            Assert.Same(read, test.TestSet);
            TestQuestion question = Sample.FirstQuestion(test);
            Assert.Equal(Sample.QuestionText, question.Question.QuestionText);
            Assert.Equal(new[] { true, true, false, false }, question.TestAnswers.ConvertAll(a => a.Answer.IsCorrect));
            Assert.Same(question, question.TestAnswers[0].TestQuestion);
            Assert.Equal(Sample.ResourceId, test.Testlet.TestTasks[0].Task.ResourcePost.Id);
        }

        [Fact]
        public void TestSetReadWithoutKeyIsWrittenBackWithItsBodyUnchanged()
        {
            // With a null key only the encrypted body is kept, and Tests stays empty; serializing
            // that set again must give a body the student's key still opens.
            TestSet withoutKey = _serializer.Deserialize(_serializer.Serialize(Sample.TestSet()), null);

            Assert.True(withoutKey.IsAlreadyEncrypted);
            Assert.Empty(withoutKey.Tests);
            TestSet read = _serializer.Deserialize(_serializer.Serialize(withoutKey), Key);
            Assert.Equal(Sample.QuestionText, Sample.FirstQuestion(read.Tests[0]).Question.QuestionText);
        }

        [Fact]
        public void AnotherStudentsKeyDoesNotOpenTheTestSet()
        {
            string xml = _serializer.Serialize(Sample.TestSet());

            Assert.ThrowsAny<Exception>(() => _serializer.Deserialize(xml, TestManager.GetCryptKey(Sample.TestKey, "STUDENT2")));
        }

        [Fact]
        public void TextEncryptedWithAnAlgorithmOfSmallestKeyBelowItsBlockSizeIsReadBack()
        {
            string encrypted = Encryption.EncryptSym(Sample.QuestionText, Key, Encryption.CryptoAlgorithmType.RC2);

            Assert.Equal(Sample.QuestionText, Encryption.DecryptSym(encrypted, Key, Encryption.CryptoAlgorithmType.RC2));
        }
    }
}

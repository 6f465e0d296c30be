/*
 * Maps each evaluation type to one evaluator object, built once when the class is first used and
 * then shared by all callers.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.Evaluation {
    using System.Collections.Generic;

    public class TestQuestionEvaluatorFactory {
        private static Dictionary<EvaluationType, ITestQuestionEvaluator> _evaluatorDictionary = new Dictionary<EvaluationType, ITestQuestionEvaluator>() {
            { EvaluationType.OnlyCorrectAnswer, new OnlyCorrectAnswerEvaluator() },
            { EvaluationType.RelativeSubstractPoints, new RelativeSubstractPointsEvaluator() },
            { EvaluationType.Distractor, new DistractorEvaluator() },
        };

        /// <summary>
        /// Reads through the indexer, so a type with no entry throws KeyNotFoundException rather
        /// than returning null.
        /// </summary>
        public static ITestQuestionEvaluator GetInstance(EvaluationType type) {
            return _evaluatorDictionary[type];
        }
    }
}

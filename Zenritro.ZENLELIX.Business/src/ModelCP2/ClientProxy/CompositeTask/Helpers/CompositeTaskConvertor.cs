/*
 * Builds client composite tasks from a list of test questions, with one builder per task type.
 * Link tasks share a single DragZone made from all the questions, and each question gets a
 * DropZone tied to that zone. Complete-text and complete-sentences tasks instead place a combo box
 * or text box, chosen by the type of the question's first answer. Question text is cut at the
 * literal \# marker, which sets where the drop zone or input goes, and AddFormattedText then
 * splits each text piece at literal \n markers.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.Helpers {
    class CompositeTaskConvertor : ICompositeTaskConvertor {
        /// <summary>
        /// Verbatim strings: these are the two-character sequences backslash-n and backslash-#, not
        /// a newline character.
        /// </summary>
        private const string LINE_DELIMITER_TEXT = @"\n";
        private const string LINE_DELIMITER_EMPTY_TEXT = @"\#";

        #region ICompositeTaskConvertor Members

        /// <summary>
        /// Produces one TaskLine per question, in list order, each holding the question text
        /// followed by its drop zone.
        /// </summary>
        public ICompositeTask ConvertToLinkTermCompositeTask(List<TestQuestion> testQuestions) {
            List<TaskLine> lines = new List<TaskLine>();
            DragZone zone = new DragZone(testQuestions);

            foreach (TestQuestion question in testQuestions) {
                lines.Add(GenerateLinkTermTaskLine(zone, question));
            }

            return new CompositeTask(TestTaskType.LinkTerm, zone, lines);
        }

        /// <summary>
        /// All questions go into a single TaskLine, so their text pieces and drop zones run on in
        /// one flow.
        /// </summary>
        public ICompositeTask ConvertToLinkTextCompositeTask(List<TestQuestion> testQuestions) {
            List<TaskLine> lines = new List<TaskLine>();
            DragZone zone = new DragZone(testQuestions);

            lines.Add(GenerateLinkTextTaskLine(zone, testQuestions));
            
            return new CompositeTask(TestTaskType.LinkToText, zone, lines);
        }

        public ICompositeTask ConvertToCompleteTextCompositeTask(List<TestQuestion> testQuestions) {
            List<TaskLine> lines = new List<TaskLine>();
            
            lines.Add(GenerateCompleteTextTaskLine(testQuestions));

            return new CompositeTask(TestTaskType.CompleteText, lines);
        }

        public ICompositeTask ConvertToCompleteSentencesCompositeTask(List<TestQuestion> testQuestions) {
            List<TaskLine> lines = new List<TaskLine>();
                        
            foreach (var question in testQuestions) {
                lines.Add(GenerateCompleteSentencesTaskLine(question));
            }

            return new CompositeTask(TestTaskType.CompleteSentences, lines);
        }

        #endregion

        private TaskLine GenerateLinkTermTaskLine(DragZone zone, TestQuestion testQuestion) {
            TaskLine line = new TaskLine();

            line.Add(new FormattedText(testQuestion.Question.QuestionText));

            DropZone drop = new DropZone(zone, testQuestion);
            line.Add(drop);

            return line;
        }

        private TaskLine GenerateLinkTextTaskLine(DragZone zone, List<TestQuestion> testQuestions) {            
            TaskLine line = new TaskLine();

            foreach (TestQuestion testQuestion in testQuestions) {
                DropZone drop = new DropZone(zone, testQuestion);

                if (testQuestion.Question.QuestionText.Contains(LINE_DELIMITER_EMPTY_TEXT)) {
                    string[] questionTexts = testQuestion.Question.QuestionText.Split(new string[] { LINE_DELIMITER_EMPTY_TEXT }, System.StringSplitOptions.None);                    
                    // Example: "Paris is\#of France" gives the text "Paris is", then the drop
                    // zone, then the text "of France". With more markers, as in "A\#B\#C", the
                    // drop zone follows only A, and B and C are added as plain text.
                    for (int i = 0; i < questionTexts.Length; i++) {
                        AddFormattedText(line, questionTexts[i]);
                        if (i == 0) {
                            line.Add(drop);
                        }
                    }
                }
                else {
                    line.Add(new FormattedText(testQuestion.Question.QuestionText));            
                    line.Add(drop);
                }
            }

            return line;
        }

        private static void AddFormattedText(TaskLine line, string text) {
            // Empty pieces are skipped, so a text that starts with \# puts the drop zone or input
            // first.
            if (string.IsNullOrEmpty(text)) return;
            if (text.Contains(LINE_DELIMITER_TEXT)) {
                string[] lines = text.Split(new string[] {LINE_DELIMITER_TEXT}, System.StringSplitOptions.None);                
                for (int j = 0; j < lines.Length; j++) {
                    // Every piece except the last keeps its \n marker, so "a\nb" becomes "a\n" and
                    // "b".
                    line.Add(new FormattedText(j == lines.Length - 1 ? lines[j] : lines[j] + LINE_DELIMITER_TEXT));
                }
            }
            else {
                line.Add(new FormattedText(text));
            }
        }

        private TaskLine GenerateCompleteTextTaskLine(List<TestQuestion> testQuestions) {            
            TaskLine line = new TaskLine();

            foreach (TestQuestion testQuestion in testQuestions) {
                string[] questionTexts = testQuestion.Question.QuestionText.Split(new string[] { LINE_DELIMITER_EMPTY_TEXT }, System.StringSplitOptions.None);                

                // Only the parts before and after the first \# are used; any text after a second
                // marker is not added.
                AddFormattedText(line, questionTexts[0]);

                ICompositeTaskObject textObj = null;
                // A question with no answers, or whose first answer is neither ComboBox nor
                // TextBox, adds only its text and no input.
                if (testQuestion.TestAnswers.Count > 0) {                    
                    switch (testQuestion.TestAnswers[0].TestAnswerType) {
                        case TestAnswerType.ComboBox:
                            textObj = new ComboBoxObject(testQuestion);
                            break;
                        case TestAnswerType.TextBox:
                            textObj = new TextBoxObject(testQuestion);
                            break;
                        default:
                            break;
                    }
                }

                if (textObj != null) {
                    line.Add(textObj);
                }
                if (questionTexts.Length > 1) {
                    AddFormattedText(line, questionTexts[1]);
                }                
            }

            return line;
        }

        private TaskLine GenerateCompleteSentencesTaskLine(TestQuestion testQuestion) {            
            TaskLine line = new TaskLine();

            // Follows the same placement rules as the complete-text builder, but each question
            // gets its own TaskLine.
            string[] questionTexts = testQuestion.Question.QuestionText.Split(new string[] { LINE_DELIMITER_EMPTY_TEXT }, System.StringSplitOptions.None);
                        
            AddFormattedText(line, questionTexts[0]);

            ICompositeTaskObject textObj = null;
            if (testQuestion.TestAnswers.Count > 0) {                    
                switch (testQuestion.TestAnswers[0].TestAnswerType) {
                    case TestAnswerType.ComboBox:
                        textObj = new ComboBoxObject(testQuestion);
                        break;
                    case TestAnswerType.TextBox:
                        textObj = new TextBoxObject(testQuestion);
                        break;
                    default:
                        break;
                }
            }

            if (textObj != null) {
                line.Add(textObj);
            }
            if (questionTexts.Length > 1) {
                AddFormattedText(line, questionTexts[1]);
            }                

            return line;
        }
    }
}

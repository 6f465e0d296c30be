/*
 * Builds one display entry per question of a test, in the order of its TestQuestions list. Each
 * entry holds the question's position, its number and an answered marker. The static factory fills
 * the entries through the plain property setters.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.Model;


namespace Zenritro.ZENLELIX.Win.Code
{
    public class QuestionInfo
    {
        public QuestionInfo()
        {
        }

        /// <summary>
        /// Zero-based position in the test's question list, which can differ from the question's
        /// own Number.
        /// </summary>
        private int _index;
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        private int _number;
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        private string _answered;
        public string Answered
        {
            get { return _answered; }
            set { _answered = value; }
        }
        
        public static IList<QuestionInfo> GetQuestionInfo (Test test)
        {
            IList<QuestionInfo> questionInfos = new List<QuestionInfo>(test.TestQuestions.Count);
            // The answered marker, written as a single character.
            const char activeChar = '\u25A0';
            for (int i = 0; i < test.TestQuestions.Count; i++)
            {
                // An Answered value of true gives a one-character marker string. Any other value
                // gives an empty string.
                questionInfos.Add(new QuestionInfo() 
                { 
                    Index = i, 
                    Number = test.TestQuestions[i].Number,
                    Answered = test.TestQuestions[i].Answered==true ? new string(activeChar, 1) : String.Empty
                }); 
            }
            return questionInfos;
            
        }
    }
}

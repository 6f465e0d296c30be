using System;
using Zenritro.ZENLELIX.Business.Model.Resource;
using System.Drawing;

namespace Zenritro.ZENLELIX.Business.Model
{
    /// <summary>
    /// Answer of an question.
    /// </summary>
    public class Answer
    {
        public Int64 Id { get; set; }

        public Question Question { get; set; }

        /// <summary>
        /// Answer value. For example, for a question for selecting multiple answers, this value will be string.empty or "1".
        /// </summary>
        public string Text { get; set; }

        public object CorrectValue { get; set; }

        public Image Image { get; set; }
    }
}

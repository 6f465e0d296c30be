/*
 * Serializable plain data record of an answer: ids, text, image, mask, a value and an options
 * array.
 */
using System;
namespace Zenritro.ZENLELIX.Business.ModelAdapters.Contract
{
    /// <summary>
    /// biz model for answer
    /// </summary>
    [Serializable()]
    public class Answer
    {
        public long id;

        public long qid;

        public string text;

        public string img;

        public Mask mask;

        public string value;

        public string[] options;
    }
}

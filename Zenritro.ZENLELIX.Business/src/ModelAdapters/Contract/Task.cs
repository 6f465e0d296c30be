/*
 * Serializable contract holding a task id, its parameters, and lists of questions, answers and
 * JsResource items.
 */
using System;
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelAdapters.Contract
{
    [Serializable]
    public class Task
    {
        public long id;
        public Parameters parameters;
        public List<Question> questions;
        public List<Answer> answers;
        public List<JsResource> jsresources;
    }
}

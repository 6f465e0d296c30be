using System;

namespace Zenritro.ZENLELIX.Business.ModelAdapters.Contract
{
    /// <summary>
    /// A resource handed to a script task: its id, type, texts and the path of its file.
    /// </summary>
    [Serializable]
    public class JsResource
    {
        public long id;

        public int type;

        public string name;

        public string text;

        public string metadata;

        public string path;
    }
}

/*
 * Serializable data shapes for questions and for named rectangular regions of a picture map.
 */
using System;
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelAdapters.Contract
{
    [Serializable]
    public class Question
    {
        public long id;

        public string text;

        /// <summary>
        /// Nullable ids, so a sequence may hold null entries; answerCount is kept separately and is
        /// not computed from this sequence.
        /// </summary>
        public IEnumerable<long?> answerIds;

        public int answerCount;
    }

    [Serializable]
    public class QuestionPictureMap : Question
    {
        public JsResource resource;
    }

    [Serializable]
    public class PictureMapRegion
    {
        private string name;
        private int top;
        private int left;
        private int width;
        private int height;

        /// <summary>
        /// The argument order is left, top, width, height, which differs from the field declaration
        /// order of top before left.
        /// </summary>
        public PictureMapRegion(string name, int left, int top, int width, int height)
        {
            this.name = name; this.left = left; this.top = top; this.width = width; this.height = height;
        }

        /// <summary>
        /// Read-only properties: a region cannot change after it is constructed.
        /// </summary>
        public string Name { get { return name; } }
        public int Left { get { return left; } }
        public int Top { get { return top; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
    }
}

using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
using System.Drawing;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.PictureMap.Helpers;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.PictureMap
{
    internal class PictureMap : IPictureMap
    {
        private TestTask _testTask;
        private List<PictureMapRegion> _regions;
        private ITextMarkupConvertorForClient _tmConvertor;

        public PictureMap(TestTask testTask)
        {
            if (testTask.Task == null || testTask.Task.ResourcePost == null || testTask.Task.ResourcePost.Image == null ||
                testTask.TestQuestions == null || testTask.TestQuestions.Count == 0 || testTask.TestQuestions[0].Question == null)
                throw new ArgumentException("Test task does not contain a map - image or question are missing.");

            this._testTask = testTask;
            this._regions = new List<PictureMapRegion>(new PictureMapConvertor()
                .GetAnswerRegions(testTask.Task.ResourcePost.Metadata, testTask.TestQuestions[0]));
            this._tmConvertor = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();
        }

        #region IPictureMap Members
        /// <summary>
        /// Gets the image
        /// </summary>
        public Image Resource
        {
            get { return this._testTask.Task.ResourcePost.Image; }
        }

        /// <summary>
        /// Gets all available regions with assigned answers
        /// </summary>
        public List<PictureMapRegion> Regions
        {
            get { return this._regions; }
        }

        /// <summary>
        /// Gets or sets the answered region's name (only one answered region can exist)
        /// </summary>
        public string SelectedRegionName
        {
            get
            {
                foreach (TestAnswer answer in this._testTask.TestQuestions[0].TestAnswers)
                {
                    // this operation has to be executed only on the single answer that is answered
                    if (CommonObjectHelper.GetBooleanValue(answer.AnsweredValue))
                    {
                        return this.Regions.Find(r => r.Name == this._tmConvertor.RemoveBrTags(answer.Answer.AnswerText)).Name;
                    }
                }

                // in case of no answered answer return the null value
                return null;
            }
            set
            {
                foreach (TestAnswer answer in this._testTask.TestQuestions[0].TestAnswers)
                {
                    // remove the <br> tags as they are not used in evrything else except for the view
                    if (this._tmConvertor.RemoveBrTags(answer.Answer.AnswerText) == value)
                    {
                        answer.AnsweredValue = true;
                    }
                    else
                    {
                        answer.AnsweredValue = false;
                    }
                }
                
            }
        }

        /// <summary>
        /// Gets the question text.
        /// </summary>
        public string QuestionText
        {
            get
            {
                return this._tmConvertor.ConvertTextForView(this._testTask.TestQuestions[0].Question.NameText, "the picture map question text");
            }
        }
        #endregion
    }
}

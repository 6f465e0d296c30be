using System;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    /// <summary>
    /// For representing a unique resource object for display within the VariousComponentsDisplayer.
    /// </summary>
    public class UniqueResourceIdentification : IEquatable<UniqueResourceIdentification>
    {
        /// <summary>
        /// Represents whether the resource is a post-resource, pre-resource or parent-less.
        /// </summary>
        public enum ParentTypeEnum
        {
            Answer
            ,PreResource
            ,PostResource
            ,Gadget
        }

        /// <summary>
        /// Determines the parent type of the resource displayed.
        /// </summary>
        public ParentTypeEnum ParentType { get;  set;}

        /// <summary>
        /// Stores the unique Id of the resource.
        /// </summary>
        public long ResourceId {
            get;
            set;
        }

        /// <summary>
        /// May store the unique Id of the parent (if there is one). For eg. the ansswer Id for the post-resource, and the task id for the pre-resource. May be null if no parent exists.
        /// </summary>
        public long? ParentId
        {
            get;
            set;
        }

        #region Constructors

        /// <summary>
        /// For creating a UniqueResourceIdnetification object for Task screen scenarios.
        /// </summary>
        public static UniqueResourceIdentification CreateIdentificationForTaskResource(Resource resource, long taskId, bool isPreResource)
        {
            if (resource == null)
                return null;
            UniqueResourceIdentification uri = new UniqueResourceIdentification();
            uri.ParentType = isPreResource ? ParentTypeEnum.PreResource : ParentTypeEnum.PostResource;
            uri.ResourceId = resource.Id;
            uri.ParentId = taskId;
            return uri;
        }


        /// <summary>
        /// For creating a UniqueResourceIdnetification object for answer scenarios.
        /// </summary>
        public static UniqueResourceIdentification CreateIdentificationForAnswerResource(Resource resource)
        {
            if (resource == null)
                return null;
            UniqueResourceIdentification uri = new UniqueResourceIdentification();
            uri.ParentType = ParentTypeEnum.Answer;
            uri.ResourceId = resource.Id;
            uri.ParentId = null;
            return uri;
        }


        /// <summary>
        /// For creating a UniqueResourceIdnetification object for gadget scenarios.
        /// </summary>
        public static UniqueResourceIdentification CreateIdentificationForGadgetResource(Resource resource)
        {
            if (resource == null)
                return null;
            UniqueResourceIdentification uri = new UniqueResourceIdentification();
            uri.ParentType = ParentTypeEnum.Gadget;
            uri.ResourceId = resource.Id;
            uri.ParentId = null;
            return uri;
        }

        private UniqueResourceIdentification() { }

        #endregion

        #region Equality implementation



        public override bool Equals(object obj)
        {
            UniqueResourceIdentification uri = obj as UniqueResourceIdentification;
            return uri == null ? false : this.Equals(uri);
        }

        public override int GetHashCode()
        {
            return this.ResourceId.GetHashCode();
        }

        public bool Equals(UniqueResourceIdentification other)
        {
            if (this.ParentType == ParentTypeEnum.Answer) throw new InvalidOperationException("Equality check not defined for resources without parents.");

            return this.ParentType == other.ParentType
                && this.ResourceId == other.ResourceId
                && this.ParentId == other.ParentId;
        }

        #endregion
    }
}

using System.Xml.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Represents the base class for all persisted objects.
    /// </summary>
    public abstract class PersistentObject
    {

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentObject"/> class.
        /// </summary>
        public PersistentObject()
        {
            IsAlreadyEncrypted = false;
        }

        #endregion ctor

        #region properties

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is already encrypted.
        /// </summary>
        /// <value><c>true</c> if this instance is already encrypted; otherwise, <c>false</c>.</value>
        public bool IsAlreadyEncrypted { get; set; }

        #endregion properties
    }
}

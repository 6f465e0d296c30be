namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Represents the base class for persisted objects that carry a name or text.
    /// </summary>
    public abstract class PersistentNamedObject : PersistentObject
    {
        /// <summary>
        /// Gets or sets the name, or the text, of the object.
        /// </summary>
        public string NameText { get; set; }
    }
}

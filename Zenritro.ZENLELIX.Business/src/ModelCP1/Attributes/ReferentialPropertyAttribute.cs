/*
 * Attaches one property name to a class, given at construction and kept in Name.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP1.Attributes
{
    /// <summary>
    /// A class can carry this attribute at most once.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public class ReferentialPropertyAttribute : System.Attribute
    {
        public ReferentialPropertyAttribute(string propertyName)
        {
            this.Name = propertyName;
        }

        public string Name { get; set; }
    }
}

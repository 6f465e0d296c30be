using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// A button of the test form that shows one of the test's resources.
    /// </summary>
    class ResourceButton : System.Windows.Forms.Button
    {
        public Resource Resource { get; set; }

        public ResourceButton(Resource resource)
        {
            Resource = resource;
        }
    }
}

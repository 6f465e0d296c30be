using System.Resources;

namespace Zenritro.ZENLELIX.Business
{
    /// <summary>
    /// Reads the library's string resources by name.
    /// </summary>
    public static class ResReader
    {
        public static ResourceManager Reader
        {
            get { return Strings.ResourceManager; }
        }
    }
}

using System;

namespace Zenritro.ZENLELIX.Business
{
    /// <summary>
    /// Array helper
    /// </summary>
    public static class ArrayHelper
    {

        /// <summary>
        /// Convert array to string used for serialization
        /// </summary>
        /// <param name="array">array to convert</param>
        public static string ToString(string[] array)
        {
            if (array == null)
            {
                return String.Empty;
            }
            return String.Join("|", array);
        }
    }
}

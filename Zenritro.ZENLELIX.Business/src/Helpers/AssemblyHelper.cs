using System;
using System.Reflection;

namespace Zenritro.ZENLELIX.Business.Helpers
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// Version of the program that runs, or null when no program assembly is known.
        /// </summary>
        public static Version GetEntryAssemblyVersion()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            return entryAssembly == null ? null : entryAssembly.GetName().Version;
        }
    }
}
